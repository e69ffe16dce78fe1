using System.Drawing;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// Asks, when the user sends a mail while its pinned items are still being attached, whether to send it now
    /// without the remaining items (OK) or to go back to the mail (Cancel).
    /// </summary>
    public class SendForm : Form
    {
        /// <summary>
        /// Creates the send confirmation dialog.
        /// </summary>
        public SendForm()
        {
            Text = "Telbeno";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(380, 120);

            var messageLabel = new Label
            {
                Text = "Pinned items are still being attached to this message. Send it now without the items not attached yet?",
                Location = new Point(12, 12),
                Size = new Size(356, 60)
            };
            var sendButton = new Button { Text = "Send", DialogResult = DialogResult.OK, Location = new Point(212, 84), Size = new Size(75, 26) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, 84), Size = new Size(75, 26) };
            Controls.Add(messageLabel);
            Controls.Add(sendButton);
            Controls.Add(cancelButton);
            AcceptButton = sendButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Shows the dialog through <see cref="DialogService.ShowModal"/>.
        /// </summary>
        /// <returns>OK to send now, Cancel to keep the mail open.</returns>
        public new DialogResult ShowDialog()
        {
            return DialogService.ShowModal(this);
        }
    }
}
