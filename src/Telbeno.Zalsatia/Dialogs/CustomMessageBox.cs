using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// The buttons a <see cref="CustomMessageBox"/> offers.
    /// </summary>
    public enum CustomMessageButtons
    {
        /// <summary>OK and Cancel.</summary>
        OKCANCEL,

        /// <summary>Yes and No.</summary>
        YESNO,

        /// <summary>Yes and No (the same as YESNO).</summary>
        YesNo = YESNO
    }

    /// <summary>
    /// The icon a <see cref="CustomMessageBox"/> shows.
    /// </summary>
    public enum CustomMessageIcons
    {
        /// <summary>Information.</summary>
        Info,

        /// <summary>Warning.</summary>
        Alert,

        /// <summary>Question.</summary>
        Question
    }

    /// <summary>
    /// The answer of a <see cref="CustomMessageBox"/>: the affirmative button (OK or Yes: one answer under three
    /// names) or the negative one.
    /// </summary>
    public enum CustomMessageReturn
    {
        /// <summary>The affirmative button was chosen.</summary>
        OK = 1,

        /// <summary>The affirmative button was chosen (the same as OK).</summary>
        YES = OK,

        /// <summary>The affirmative button was chosen (the same as OK).</summary>
        Yes = OK,

        /// <summary>Cancel was chosen, or the box was closed.</summary>
        Cancel = 2,

        /// <summary>No was chosen.</summary>
        No = 3
    }

    /// <summary>
    /// The add-in's message box: a WinForms form with a message, an icon and a row of buttons, shown through
    /// <see cref="DialogService.ShowModal"/>.
    /// </summary>
    public class CustomMessageBox : Form
    {
        /// <summary>
        /// Creates a message box.
        /// </summary>
        /// <param name="text">The message.</param>
        /// <param name="caption">The caption of the window.</param>
        /// <param name="buttons">The results of the buttons, in their order on screen (the first is the default).</param>
        /// <param name="icon">The icon, or null for none.</param>
        internal CustomMessageBox(string text, string caption, DialogResult[] buttons, Icon icon)
        {
            Text = caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;

            int textLeft = 12;
            if (icon != null)
            {
                Controls.Add(new PictureBox { Image = icon.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32) });
                textLeft = 56;
            }

            Size textSize = TextRenderer.MeasureText(text ?? string.Empty, Font, new Size(400, 0), TextFormatFlags.WordBreak);
            MessageLabel = new Label { Text = text ?? string.Empty, Location = new Point(textLeft, 12), Size = new Size(textSize.Width + 8, textSize.Height + 4) };
            Controls.Add(MessageLabel);

            const int buttonWidth = 80;
            int buttonTop = Math.Max(MessageLabel.Bottom, 44) + 16;
            int width = Math.Max(MessageLabel.Right + 12, (buttons.Length * (buttonWidth + 6)) + 18);
            int left = width - 12 - (buttons.Length * (buttonWidth + 6)) + 6;
            foreach (DialogResult result in buttons)
            {
                var button = new Button { Text = result.ToString(), DialogResult = result, Location = new Point(left, buttonTop), Size = new Size(buttonWidth, 26) };
                Controls.Add(button);
                left += buttonWidth + 6;
                if (AcceptButton == null)
                {
                    AcceptButton = button;
                }

                CancelButton = button;
            }

            ClientSize = new Size(width, buttonTop + 26 + 12);
        }

        /// <summary>
        /// Gets the label that shows the message.
        /// </summary>
        private Label MessageLabel { get; set; }

        /// <summary>
        /// Shows a message box and returns the user's answer.
        /// </summary>
        /// <param name="text">The message.</param>
        /// <param name="caption">The caption of the window.</param>
        /// <param name="buttons">The buttons to offer.</param>
        /// <param name="icon">The icon to show.</param>
        /// <returns>OK (= YES) for the affirmative button, Cancel or No otherwise.</returns>
        public static CustomMessageReturn Show(string text, string caption, CustomMessageButtons buttons, CustomMessageIcons icon)
        {
            DialogResult[] results = buttons == CustomMessageButtons.YESNO
                ? new[] { DialogResult.Yes, DialogResult.No }
                : new[] { DialogResult.OK, DialogResult.Cancel };
            Icon shownIcon = icon == CustomMessageIcons.Alert ? SystemIcons.Warning
                : icon == CustomMessageIcons.Question ? SystemIcons.Question
                : SystemIcons.Information;

            using (var box = new CustomMessageBox(text, caption, results, shownIcon))
            {
                switch (DialogService.ShowModal(box))
                {
                    case DialogResult.OK:
                    case DialogResult.Yes:
                        return CustomMessageReturn.OK;
                    case DialogResult.No:
                        return CustomMessageReturn.No;
                    default:
                        return CustomMessageReturn.Cancel;
                }
            }
        }
    }
}
