using System.Drawing;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// A message with an accepting button (answers OK) and Cancel (answers Cancel), shown through
    /// <see cref="DialogService.ShowModal"/>.
    /// </summary>
    public class ConfirmationForm : Form
    {
        private readonly Label m_messageLabel;

        /// <summary>
        /// Creates the dialog.
        /// </summary>
        /// <param name="acceptText">The text of the accepting button.</param>
        /// <param name="message">The message.</param>
        protected ConfirmationForm(string acceptText, string message)
        {
            Text = "Telbeno";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 120);

            m_messageLabel = new Label { Text = message, Location = new Point(12, 12), Size = new Size(356, 60) };
            var acceptButton = new Button { Text = acceptText, DialogResult = DialogResult.OK, Location = new Point(212, 84), Size = new Size(75, 26) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 84), Size = new Size(75, 26) };
            Controls.Add(m_messageLabel);
            Controls.Add(acceptButton);
            Controls.Add(cancelButton);
            AcceptButton = acceptButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Gets or sets the message shown.
        /// </summary>
        public string Message
        {
            get { return m_messageLabel.Text; }
            protected set { m_messageLabel.Text = value; }
        }

        /// <summary>
        /// Shows the dialog through <see cref="DialogService.ShowModal"/>.
        /// </summary>
        /// <returns>OK for the accepting button, Cancel otherwise.</returns>
        public new DialogResult ShowDialog()
        {
            return DialogService.ShowModal(this);
        }
    }
}
