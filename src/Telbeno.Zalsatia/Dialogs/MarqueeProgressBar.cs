using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// A modal window with a marquee progress bar that runs a job in the background, BackgroundWorker style: the job
    /// is the <see cref="DoWork"/> event (run on a worker thread with <see cref="Argument"/>), and
    /// <see cref="WorkCompleted"/> is raised on the window's thread when it ends. The Cancel button asks the job to stop.
    /// </summary>
    public class MarqueeProgressBar : Form
    {
        /// <summary>
        /// The background worker that runs the job; handed to the job so that it can check for cancellation.
        /// </summary>
        public BackgroundWorker worker;

        private readonly CancellationTokenSource m_cancelSource = new CancellationTokenSource();
        private readonly Label m_statusLabel;
        private readonly Button m_cancelButton;
        private bool m_started;

        /// <summary>
        /// Creates the progress window.
        /// </summary>
        public MarqueeProgressBar()
        {
            Text = "Telbeno";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);

            m_statusLabel = new Label { Text = "Analyzing the document, please wait...", Location = new Point(12, 12), Size = new Size(336, 20) };
            var bar = new ProgressBar { Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30, Location = new Point(12, 38), Size = new Size(336, 20) };
            m_cancelButton = new Button { Text = "Cancel", Location = new Point(273, 72), Size = new Size(75, 26) };
            m_cancelButton.Click += (sender, e) => Cancel();
            Controls.Add(m_statusLabel);
            Controls.Add(bar);
            Controls.Add(m_cancelButton);

            worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) => OnDoWork(e);
            worker.RunWorkerCompleted += (sender, e) => OnWorkCompleted(e);
        }

        /// <summary>
        /// The signature of the <see cref="DoWork"/> handlers.
        /// </summary>
        public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);

        /// <summary>
        /// The signature of the <see cref="WorkCompleted"/> handlers.
        /// </summary>
        public delegate void RunWorkerCompletedEventHandler(object sender, RunWorkerCompletedEventArgs e);

        /// <summary>
        /// The job: raised on a worker thread with <see cref="Argument"/>; the sender is this window.
        /// </summary>
        public event DoWorkEventHandler DoWork;

        /// <summary>
        /// Raised on the window's thread when the job has ended (with its result, error or cancellation).
        /// </summary>
        public event RunWorkerCompletedEventHandler WorkCompleted;

        /// <summary>
        /// Gets or sets the argument handed to the job.
        /// </summary>
        public object Argument { get; set; }

        /// <summary>
        /// Gets the token that tells whether the user cancelled the job.
        /// </summary>
        public CancellationToken CancelToken
        {
            get { return m_cancelSource.Token; }
        }

        /// <summary>
        /// Shows the window through <see cref="DialogService.ShowModal"/> and runs the job; returns when the job has
        /// ended. If the host answers the dialog without showing it, the job runs on the calling thread.
        /// </summary>
        /// <returns>The result of the dialog.</returns>
        public new DialogResult ShowDialog()
        {
            ProgressBarStatus.IsShowing = true;
            try
            {
                DialogResult result = DialogService.ShowModal(this);
                if (!m_started)
                {
                    RunWorkOnThisThread();
                }

                return result;
            }
            finally
            {
                ProgressBarStatus.IsShowing = false;
            }
        }

        /// <summary>
        /// Starts the job once the window shows.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (!m_started)
            {
                m_started = true;
                worker.RunWorkerAsync(Argument);
            }
        }

        /// <summary>
        /// Cancels the job and stops the worker.
        /// </summary>
        private void Cancel()
        {
            m_cancelButton.Enabled = false;
            m_statusLabel.Text = "Cancelling...";
            m_cancelSource.Cancel();
            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }
        }

        /// <summary>
        /// Runs the job on the calling thread and raises <see cref="WorkCompleted"/>, as the worker would.
        /// </summary>
        private void RunWorkOnThisThread()
        {
            m_started = true;
            var doWorkArgs = new DoWorkEventArgs(Argument);
            Exception error = null;
            try
            {
                OnDoWork(doWorkArgs);
            }
            catch (Exception exception)
            {
                error = exception;
            }

            OnWorkCompleted(new RunWorkerCompletedEventArgs(error == null ? doWorkArgs.Result : null, error, doWorkArgs.Cancel));
        }

        /// <summary>
        /// Raises <see cref="DoWork"/> with this window as the sender.
        /// </summary>
        private void OnDoWork(DoWorkEventArgs e)
        {
            DoWorkEventHandler handler = DoWork;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises <see cref="WorkCompleted"/> with this window as the sender.
        /// </summary>
        private void OnWorkCompleted(RunWorkerCompletedEventArgs e)
        {
            RunWorkerCompletedEventHandler handler = WorkCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Releases the worker. (The cancellation source stays usable: callers read CancelToken after Close.)
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                worker.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
