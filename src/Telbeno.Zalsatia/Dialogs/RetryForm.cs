using System.Drawing;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// Tells the user that a pinned document could not be attached to the mail and offers to retry:
    /// Retry answers OK, Cancel answers Cancel.
    /// </summary>
    public class RetryForm : Form
    {
        private readonly Label m_messageLabel;

        /// <summary>
        /// Creates the retry dialog.
        /// </summary>
        public RetryForm()
        {
            Text = "Telbeno";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 120);

            m_messageLabel = new Label { Location = new Point(12, 12), Size = new Size(356, 60) };
            var retryButton = new Button { Text = "Retry", DialogResult = DialogResult.OK, Location = new Point(212, 84), Size = new Size(75, 26) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 84), Size = new Size(75, 26) };
            Controls.Add(m_messageLabel);
            Controls.Add(retryButton);
            Controls.Add(cancelButton);
            AcceptButton = retryButton;
            CancelButton = cancelButton;
            SetDocumentName(string.Empty);
        }

        /// <summary>
        /// Gets the message the dialog shows.
        /// </summary>
        public string Message
        {
            get { return m_messageLabel.Text; }
        }

        /// <summary>
        /// Names the document that could not be attached.
        /// </summary>
        /// <param name="documentName">The document's file name.</param>
        public void SetDocumentName(string documentName)
        {
            m_messageLabel.Text = string.Format("The document \"{0}\" could not be downloaded and attached to this message. Click Retry to try again, or Cancel to skip it.", documentName);
        }

        /// <summary>
        /// Shows the dialog through <see cref="DialogService.ShowModal"/>.
        /// </summary>
        /// <returns>OK to retry, Cancel to skip the document.</returns>
        public new DialogResult ShowDialog()
        {
            return DialogService.ShowModal(this);
        }
    }
}
