using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// A modal window with a marquee progress bar that runs a job in the background, BackgroundWorker style: the job
    /// is the <see cref="DoWork"/> event (run on a worker thread with <see cref="Argument"/>), and
    /// <see cref="WorkCompleted"/> is raised on the window's thread when it ends. The Cancel button asks the job to stop.
    /// </summary>
    public class MarqueeProgressBar : ProgressWindow
    {
        /// <summary>
        /// The background worker that runs the job; handed to the job so that it can check for cancellation.
        /// </summary>
        public BackgroundWorker worker;

        private bool m_started;

        /// <summary>
        /// Creates the progress window.
        /// </summary>
        public MarqueeProgressBar()
            : base("Telbeno", "Analyzing the document, please wait...")
        {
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
        /// Runs the job on the calling thread when the host answered the window without showing it.
        /// </summary>
        protected override void RunWorkIfNotRun()
        {
            if (!m_started)
            {
                RunWorkOnThisThread();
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
        protected override void Cancel()
        {
            base.Cancel();
            StatusLabel.Text = "Cancelling...";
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
