using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// Shows the add-in's help for an Office application: the text of Help\&lt;application&gt;Help.txt in the
    /// installation folder.
    /// </summary>
    public class HelpForm : Form
    {
        private readonly TextBox m_helpText;

        /// <summary>
        /// Creates the help window.
        /// </summary>
        public HelpForm()
        {
            Text = "Telbeno Help";
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(520, 420);

            m_helpText = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            var closeButton = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(m_helpText);
            Controls.Add(closeButton);
            CancelButton = closeButton;
        }

        /// <summary>
        /// Gets or sets the Office application whose help is shown.
        /// </summary>
        public OfficeAppType OfficeAppType { get; set; }

        /// <summary>
        /// Loads the help of <see cref="OfficeAppType"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">The help of the application is not installed.</exception>
        public void InitHelpForm()
        {
            string helpFile = Path.Combine(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath, "Help", OfficeAppType + "Help.txt");
            if (!File.Exists(helpFile))
            {
                throw new InvalidOperationException("The help of " + OfficeAppType + " is not available: " + helpFile + " is missing.");
            }

            string brand = TelbenoConfiguration.TelbenoConfigurationInstance.BrandName;
            Text = (string.IsNullOrEmpty(brand) ? "Telbeno" : brand) + " Help - " + OfficeAppType;
            m_helpText.Text = File.ReadAllText(helpFile).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
            m_helpText.Select(0, 0);
        }

        /// <summary>
        /// Shows the help window through <see cref="DialogService.ShowModal"/>.
        /// </summary>
        /// <returns>The result of the dialog.</returns>
        public new DialogResult ShowDialog()
        {
            return DialogService.ShowModal(this);
        }
    }
}
