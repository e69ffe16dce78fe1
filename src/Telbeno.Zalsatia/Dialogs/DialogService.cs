using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// Shows the framework's dialogs. Every dialog the framework shows modally goes through <see cref="ShowModal"/>,
    /// so that a host or a test can answer it instead of a user.
    /// </summary>
    public static class DialogService
    {
        /// <summary>
        /// Shows a form modally and returns its result. Default: the form's own ShowDialog.
        /// </summary>
        public static Func<Form, DialogResult> ShowModal = f => f.ShowDialog();

        /// <summary>
        /// Shows a message with the given buttons and icon, like MessageBox.Show, through <see cref="ShowModal"/>.
        /// </summary>
        /// <param name="text">The message.</param>
        /// <param name="caption">The caption of the window.</param>
        /// <param name="buttons">The buttons to offer.</param>
        /// <param name="icon">The icon to show.</param>
        /// <returns>The button the user chose.</returns>
        public static DialogResult ShowDialog(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (var box = new CustomMessageBox(text, caption, ButtonsOf(buttons), IconOf(icon)))
            {
                return ShowModal(box);
            }
        }

        /// <summary>
        /// Gets the dialog results of the buttons of a MessageBoxButtons value, in their order on screen.
        /// </summary>
        private static DialogResult[] ButtonsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                default:
                    return new[] { DialogResult.OK };
            }
        }

        /// <summary>
        /// Gets the system icon of a MessageBoxIcon value (null for none).
        /// </summary>
        private static Icon IconOf(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    return SystemIcons.Error;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                case MessageBoxIcon.Exclamation:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Asterisk:
                    return SystemIcons.Information;
                default:
                    return null;
            }
        }
    }
}
