using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// The modal progress window of a document job (analysis, cited documents, Shepard's signals). The job is queued
    /// on the UI thread's dispatcher before the window is shown; the window runs it once it shows, displays the steps
    /// the job reports through <see cref="ViewModel"/>, and closes when the job closes it or ends. Cancel asks the job
    /// to stop.
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly CancellationTokenSource m_cancelSource = new CancellationTokenSource();
        private readonly Label m_statusLabel;
        private readonly Button m_cancelButton;
        private bool m_workRun;

        /// <summary>
        /// Creates the progress window of a document operation.
        /// </summary>
        /// <param name="operation">The operation the job performs.</param>
        /// <param name="isUndo">Whether the job removes what the operation added.</param>
        public ProgressForm(DocumentOperation operation, bool isUndo)
        {
            Operation = operation;
            ViewModel = new ProgressFormViewModel();
            ViewModel.ProgressChanged += (sender, e) => ShowStep(ViewModel.ProgressText);

            string operationName = Regex.Replace(operation.ToString().Replace('_', ' '), "([a-z])([A-Z])", "$1 $2");
            Text = (isUndo ? "Undo " : string.Empty) + operationName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);

            m_statusLabel = new Label { Text = (isUndo ? "Undoing " : "Running ") + operationName + "...", Location = new Point(12, 12), Size = new Size(336, 20) };
            var bar = new ProgressBar { Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30, Location = new Point(12, 38), Size = new Size(336, 20) };
            m_cancelButton = new Button { Text = "Cancel", Location = new Point(273, 72), Size = new Size(75, 26) };
            m_cancelButton.Click += (sender, e) => Cancel();
            Controls.Add(m_statusLabel);
            Controls.Add(bar);
            Controls.Add(m_cancelButton);
        }

        /// <summary>
        /// Gets the operation the job performs.
        /// </summary>
        public DocumentOperation Operation { get; private set; }

        /// <summary>
        /// Gets the view model the job reports its steps to.
        /// </summary>
        public ProgressFormViewModel ViewModel { get; private set; }

        /// <summary>
        /// Gets the token that tells whether the user cancelled the job.
        /// </summary>
        public CancellationToken CancelToken
        {
            get { return m_cancelSource.Token; }
        }

        /// <summary>
        /// Gets or sets whether the job completed with a result (set by the job; false when cancelled or failed).
        /// </summary>
        public bool ScreenResult { get; set; }

        /// <summary>
        /// Gets the text of the step shown.
        /// </summary>
        public string StatusText
        {
            get { return m_statusLabel.Text; }
        }

        /// <summary>
        /// Shows the window through <see cref="DialogService.ShowModal"/> and runs the queued job; returns when the job
        /// has closed the window. If the host answers the dialog without showing it, the job runs after it.
        /// </summary>
        /// <returns>The result of the dialog.</returns>
        public new DialogResult ShowDialog()
        {
            ProgressBarStatus.IsShowing = true;
            try
            {
                DialogResult result = DialogService.ShowModal(this);
                RunQueuedWork();
                return result;
            }
            finally
            {
                ProgressBarStatus.IsShowing = false;
            }
        }

        /// <summary>
        /// Runs the queued job once the window shows, and closes the window when the job has ended without closing it.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BeginInvoke(new Action(() =>
            {
                RunQueuedWork();
                if (!IsDisposed && Visible)
                {
                    Close();
                }
            }));
        }

        /// <summary>
        /// Runs the operations queued on this thread's dispatcher (the job), once.
        /// </summary>
        private void RunQueuedWork()
        {
            if (m_workRun)
            {
                return;
            }

            m_workRun = true;
            Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (dispatcher != null)
            {
                var frame = new DispatcherFrame();
                dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
                Dispatcher.PushFrame(frame);
            }
        }

        /// <summary>
        /// Shows the step the job reached.
        /// </summary>
        private void ShowStep(string step)
        {
            if (!string.IsNullOrEmpty(step))
            {
                m_statusLabel.Text = step;
                m_statusLabel.Refresh();
            }
        }

        /// <summary>
        /// Cancels the job and closes the window without a result.
        /// </summary>
        private void Cancel()
        {
            m_cancelButton.Enabled = false;
            m_cancelSource.Cancel();
            ScreenResult = false;
            Close();
        }
    }
}
