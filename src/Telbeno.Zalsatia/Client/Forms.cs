namespace Telbeno.Zalsatia.Client
{
    using System.Drawing;
    using System.Windows.Forms;
    using Telbeno.Zalsatia.Helper;

    /// <summary>
    /// The preferences form: how Get Cited Documents shows its results.
    /// </summary>
    public class PreferencesForm : Form
    {
        /// <summary>Only show negative signals.</summary>
        private readonly CheckBox m_onlyNegative;

        /// <summary>Do not show signals.</summary>
        private readonly CheckBox m_noSignals;

        /// <summary>Link the citations.</summary>
        private readonly CheckBox m_hyperlinks;

        /// <summary>
        /// Initializes a new instance of the <see cref="PreferencesForm"/> class with the current preferences.
        /// </summary>
        /// <param name="caller">The place the form was opened from, shown in the title.</param>
        public PreferencesForm(string caller)
        {
            Text = "Preferences (" + caller + ")";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 150);

            m_onlyNegative = new CheckBox { Text = "Only show negative Shepard's signals", Location = new Point(12, 12), Size = new Size(330, 22), Checked = Helper.Preferences.Current.OnlyShowNegativeSignalsGCD };
            m_noSignals = new CheckBox { Text = "Do not show Shepard's signals", Location = new Point(12, 40), Size = new Size(330, 22), Checked = Helper.Preferences.Current.DoNotShowSignalsGCD };
            m_hyperlinks = new CheckBox { Text = "Include hyperlinks in Get Cited Documents", Location = new Point(12, 68), Size = new Size(330, 22), Checked = Helper.Preferences.Current.IncludeHyperlinkinGCD };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 110), Size = new Size(75, 26) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 110), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { m_onlyNegative, m_noSignals, m_hyperlinks, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Gets or sets the preferences shown by the form.
        /// </summary>
        public UserPreferenceDataResponse Preferences
        {
            get
            {
                return new UserPreferenceDataResponse
                {
                    OnlyShowNegativeSignalsGCD = m_onlyNegative.Checked,
                    DoNotShowSignalsGCD = m_noSignals.Checked,
                    IncludeHyperlinkinGCD = m_hyperlinks.Checked
                };
            }

            set
            {
                m_onlyNegative.Checked = value.OnlyShowNegativeSignalsGCD;
                m_noSignals.Checked = value.DoNotShowSignalsGCD;
                m_hyperlinks.Checked = value.IncludeHyperlinkinGCD;
            }
        }
    }

    /// <summary>
    /// The client id form: the client (matter) the research is billed to.
    /// </summary>
    public class ClientIdForm : Form
    {
        /// <summary>The client id box.</summary>
        private readonly TextBox m_clientIdBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientIdForm"/> class.
        /// </summary>
        /// <param name="clientId">The current client id.</param>
        public ClientIdForm(string clientId)
        {
            Text = "Client ID";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(320, 100);

            Controls.Add(new Label { Text = "Client ID:", Location = new Point(12, 16), Size = new Size(80, 20) });
            m_clientIdBox = new TextBox { Location = new Point(100, 12), Size = new Size(208, 22), Text = clientId ?? string.Empty };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, 60), Size = new Size(75, 26) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 60), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { m_clientIdBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Gets or sets the client id shown by the form.
        /// </summary>
        public string ClientId
        {
            get { return m_clientIdBox.Text.Trim(); }
            set { m_clientIdBox.Text = value ?? string.Empty; }
        }
    }
}
