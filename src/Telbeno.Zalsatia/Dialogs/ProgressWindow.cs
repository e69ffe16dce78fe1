using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Telbeno.Zalsatia.Helper;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// A modal window with a status line, a marquee progress bar and Cancel, for a job that runs while it shows.
    /// It is shown through <see cref="DialogService.ShowModal"/>; if the host answers without showing it, the job runs
    /// once the answer comes.
    /// </summary>
    public abstract class ProgressWindow : Form
    {
        private readonly CancellationTokenSource m_cancelSource = new CancellationTokenSource();
        private readonly Button m_cancelButton;

        /// <summary>
        /// Creates the window.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="status">The status shown first.</param>
        protected ProgressWindow(string title, string status)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);

            StatusLabel = new Label { Text = status, Location = new Point(12, 12), Size = new Size(336, 20) };
            var bar = new ProgressBar { Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 30, Location = new Point(12, 38), Size = new Size(336, 20) };
            m_cancelButton = new Button { Text = "Cancel", Location = new Point(273, 72), Size = new Size(75, 26) };
            m_cancelButton.Click += (sender, e) => Cancel();
            Controls.Add(StatusLabel);
            Controls.Add(bar);
            Controls.Add(m_cancelButton);
        }

        /// <summary>
        /// Gets the token that tells whether the user cancelled the job.
        /// </summary>
        public CancellationToken CancelToken
        {
            get { return m_cancelSource.Token; }
        }

        /// <summary>
        /// Gets the status line.
        /// </summary>
        protected Label StatusLabel { get; private set; }

        /// <summary>
        /// Shows the window and runs the job; returns when the job has ended.
        /// </summary>
        /// <returns>The result of the dialog.</returns>
        public new DialogResult ShowDialog()
        {
            ProgressBarStatus.IsShowing = true;
            try
            {
                DialogResult result = DialogService.ShowModal(this);
                RunWorkIfNotRun();
                return result;
            }
            finally
            {
                ProgressBarStatus.IsShowing = false;
            }
        }

        /// <summary>
        /// Runs the job on the calling thread if showing the window did not run it.
        /// </summary>
        protected abstract void RunWorkIfNotRun();

        /// <summary>
        /// Asks the job to stop (the Cancel button).
        /// </summary>
        protected virtual void Cancel()
        {
            m_cancelButton.Enabled = false;
            m_cancelSource.Cancel();
        }
    }
}
