using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// The session sign-in window (stand-in of the sign-in service's page). With a <see cref="NavigateUri"/> it
    /// loads that page (e.g. the sign-in settings page, hidden) and closes; without one it asks the user for a
    /// user ID and password.
    /// </summary>
    public class SessionSignInForm : Form
    {
        private readonly TextBox m_userIdBox;
        private readonly TextBox m_passwordBox;
        private readonly Button m_signInButton;

        /// <summary>
        /// Creates the sign-in window.
        /// </summary>
        public SessionSignInForm()
        {
            Text = "Sign In";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(320, 140);

            Controls.Add(new Label { Text = "User ID:", Location = new Point(12, 16), Size = new Size(80, 20) });
            m_userIdBox = new TextBox { Location = new Point(100, 12), Size = new Size(208, 22) };
            Controls.Add(m_userIdBox);
            Controls.Add(new Label { Text = "Password:", Location = new Point(12, 50), Size = new Size(80, 20) });
            m_passwordBox = new TextBox { Location = new Point(100, 46), Size = new Size(208, 22), UseSystemPasswordChar = true };
            Controls.Add(m_passwordBox);

            m_signInButton = new Button { Text = "Sign In", DialogResult = DialogResult.OK, Location = new Point(152, 100), Size = new Size(75, 26), Enabled = false };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 100), Size = new Size(75, 26) };
            Controls.Add(m_signInButton);
            Controls.Add(cancelButton);
            AcceptButton = m_signInButton;
            CancelButton = cancelButton;
            m_userIdBox.TextChanged += (sender, e) => m_signInButton.Enabled = UserId.Length > 0;
        }

        /// <summary>
        /// Gets or sets the page the window loads instead of asking for credentials.
        /// </summary>
        public Uri NavigateUri { get; set; }

        /// <summary>
        /// Gets or sets the user ID entered.
        /// </summary>
        public string UserId
        {
            get { return m_userIdBox.Text.Trim(); }
            set { m_userIdBox.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets the content of the page loaded from <see cref="NavigateUri"/> (null if none was loaded).
        /// </summary>
        public string PageContent { get; private set; }

        /// <summary>
        /// Loads <see cref="NavigateUri"/> if set (OK once loaded, Abort if it could not be); otherwise shows the
        /// sign-in window through <see cref="DialogService.ShowModal"/> (OK once the user signed in with a user ID).
        /// </summary>
        /// <returns>The result of the sign-in.</returns>
        public new DialogResult ShowDialog()
        {
            if (NavigateUri != null)
            {
                DialogResult = Navigate();
                return DialogResult;
            }

            DialogResult result = DialogService.ShowModal(this);
            return result == DialogResult.OK && UserId.Length > 0 ? DialogResult.OK : DialogResult.Cancel;
        }

        /// <summary>
        /// Loads the page of <see cref="NavigateUri"/> with the user's credentials.
        /// </summary>
        private DialogResult Navigate()
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.UseDefaultCredentials = true;
                    PageContent = client.DownloadString(NavigateUri);
                }

                return DialogResult.OK;
            }
            catch (WebException exception)
            {
                AddInTrace.WriteException(exception, "Sign-in page " + NavigateUri + " could not be loaded");
                return DialogResult.Abort;
            }
        }
    }
}
