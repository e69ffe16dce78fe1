using System.Drawing;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// The window that shows, while pinned items are attached to a mail, how many are attached, and lets the user
    /// cancel the attaching (<see cref="CancelOperation"/>).
    /// </summary>
    public class MailAttachmentProgressWindow : Form
    {
        private readonly Label m_statusLabel;
        private readonly ProgressBar m_progressBar;
        private readonly Button m_cancelButton;

        /// <summary>
        /// Creates the window (it shows with the first <see cref="UpdateFilesAttached"/>).
        /// </summary>
        public MailAttachmentProgressWindow()
        {
            Text = "Attaching pinned items";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 110);

            m_statusLabel = new Label { Location = new Point(12, 12), Size = new Size(336, 20) };
            m_progressBar = new ProgressBar { Location = new Point(12, 38), Size = new Size(336, 20), Minimum = 0 };
            m_cancelButton = new Button { Text = "Cancel", Location = new Point(273, 72), Size = new Size(75, 26) };
            m_cancelButton.Click += (sender, e) => CancelTask();
            Controls.Add(m_statusLabel);
            Controls.Add(m_progressBar);
            Controls.Add(m_cancelButton);
        }

        /// <summary>
        /// Gets or sets whether the attaching was cancelled (by the user, or because the mail was sent or closed).
        /// </summary>
        public bool CancelOperation { get; set; }

        /// <summary>
        /// Shows which pinned item is being attached, and shows the window if it is not showing.
        /// </summary>
        /// <param name="current">The number of the item being attached (from 1).</param>
        /// <param name="total">The number of items to attach.</param>
        public void UpdateFilesAttached(int current, int total)
        {
            m_progressBar.Maximum = total > 0 ? total : 1;
            m_progressBar.Value = current < 0 ? 0 : (current > m_progressBar.Maximum ? m_progressBar.Maximum : current);
            m_statusLabel.Text = string.Format("Attaching pinned item {0} of {1}...", current, total);
            if (!Visible && !IsDisposed && !CancelOperation)
            {
                Show();
            }

            Application.DoEvents();
        }

        /// <summary>
        /// Stops the attaching: marks it cancelled and disables the Cancel button.
        /// </summary>
        public void CancelTask()
        {
            CancelOperation = true;
            m_cancelButton.Enabled = false;
            m_statusLabel.Text = "Cancelling the attaching of pinned items...";
        }
    }
}
