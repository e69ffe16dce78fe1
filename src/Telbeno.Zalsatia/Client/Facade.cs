namespace Telbeno.Zalsatia.Client
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Dialogs;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Ribbon;

    /// <summary>
    /// The add-in's door to the client services: the sign-in session (a plain stand-in: signed in once the user signs in
    /// through the sign-in form or a host calls <see cref="SignIn"/>), the client forms and the research service.
    /// </summary>
    public static class Facade
    {
        /// <summary>
        /// Guards the session.
        /// </summary>
        private static readonly object m_lock = new object();

        /// <summary>
        /// The user of the session, null when signed out.
        /// </summary>
        private static string m_userId;

        /// <summary>
        /// The ids of the add-in instances registered with the task pane service.
        /// </summary>
        private static readonly List<string> m_registeredIds = new List<string>();

        /// <summary>
        /// Gets a value indicating whether a session is signed in.
        /// </summary>
        public static bool IsSignedIn
        {
            get
            {
                lock (m_lock)
                {
                    return m_userId != null;
                }
            }
        }

        /// <summary>
        /// Gets the id of the session, sent with every request to the research service; empty when signed out.
        /// </summary>
        public static string SessionId
        {
            get { return Preferences.Current.LNSessionId; }
        }

        /// <summary>
        /// Signs a user in (what the sign-in form does; a host or a test may call it directly).
        /// </summary>
        /// <param name="userId">The user.</param>
        public static void SignIn(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("A user id is required.", "userId");
            }

            lock (m_lock)
            {
                m_userId = userId.Trim();
            }

            Preferences.Current.LNSessionId = Guid.NewGuid().ToString("N");
            AddInTrace.WriteLine("Signed in as " + userId.Trim());
            InvalidateRibbon();
        }

        /// <summary>
        /// Signs the session out, e.g. after the research service refused it.
        /// </summary>
        public static void SignOutFromLmo()
        {
            lock (m_lock)
            {
                m_userId = null;
            }

            Preferences.Current.LNSessionId = string.Empty;
            AddInTrace.WriteLine("Signed out");
            InvalidateRibbon();
        }

        /// <summary>
        /// Signs the session out (the name the newer ribbon uses).
        /// </summary>
        public static void SignOutFromZalsatia()
        {
            SignOutFromLmo();
        }

        /// <summary>
        /// Tells whether the ribbon buttons are enabled: only while a session is signed in.
        /// </summary>
        /// <returns>True when signed in.</returns>
        public static bool GetRibbonStatus()
        {
            return IsSignedIn;
        }

        /// <summary>
        /// Checks that a session is signed in, opening the sign-in form when it is not.
        /// </summary>
        /// <param name="openForms">Whether to open the sign-in form when signed out.</param>
        /// <returns>True when a session is signed in afterwards.</returns>
        public static bool ValidateAndOpenForms(bool openForms = true)
        {
            if (IsSignedIn)
            {
                return true;
            }

            if (!openForms)
            {
                return false;
            }

            using (var signInForm = new SessionSignInForm())
            {
                if (signInForm.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(signInForm.UserId))
                {
                    SignIn(signInForm.UserId);
                }
            }

            return IsSignedIn;
        }

        /// <summary>
        /// Shows the preferences form and applies what the user chose.
        /// </summary>
        /// <param name="callerType">The place the form was opened from.</param>
        public static void ShowPreferenceForm(PreferenceCallerType callerType)
        {
            using (var form = new PreferencesForm(callerType.ToString()))
            {
                if (DialogService.ShowModal(form) == DialogResult.OK)
                {
                    UserPreferenceDataResponse preferences = form.Preferences;
                    IRibbon ribbon = OfficeWindowManager.Current.Ribbon;
                    if (ribbon != null)
                    {
                        ribbon.UpdatePreferences(preferences);
                    }
                    else
                    {
                        Preferences.Current.ApplyPreferences(preferences);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the preferences form opened from the suggestion dialog.
        /// </summary>
        public static void ShowPreferenceFormFromSuggestionDialog()
        {
            ShowPreferenceForm(PreferenceCallerType.Ribbon);
        }

        /// <summary>
        /// Shows the client id form and sends the chosen client id to the ribbon.
        /// </summary>
        public static void ShowClientIdForm()
        {
            IRibbon ribbon = OfficeWindowManager.Current.Ribbon;
            AbstractRibbon abstractRibbon = ribbon as AbstractRibbon;
            using (var form = new ClientIdForm(abstractRibbon == null ? string.Empty : abstractRibbon.ClientIdValue))
            {
                if (DialogService.ShowModal(form) == DialogResult.OK && ribbon != null)
                {
                    ribbon.UpdateClientIdValue(form.ClientId);
                }
            }
        }

        /// <summary>
        /// Brings the research of the active window forward: shows its task pane.
        /// </summary>
        public static void ExecuteShowResearchBrowser()
        {
            IOfficeWindow window = OfficeWindowManager.Current.GetOfficeWindow(null, true);
            if (window != null)
            {
                window.ShowCustomTaskPane();
            }
        }

        /// <summary>
        /// Registers an add-in instance with the task pane service.
        /// </summary>
        /// <param name="id">The id of the add-in instance.</param>
        public static void RegisterMe(string id)
        {
            lock (m_lock)
            {
                if (!string.IsNullOrEmpty(id) && !m_registeredIds.Contains(id))
                {
                    m_registeredIds.Add(id);
                }
            }
        }

        /// <summary>
        /// Unregisters an add-in instance from the task pane service when the add-in shuts down.
        /// </summary>
        /// <param name="id">The id of the add-in instance.</param>
        public static void UnregisterMe(string id)
        {
            lock (m_lock)
            {
                m_registeredIds.Remove(id);
            }

            AddInTrace.WriteLine("Add-in instance " + id + " unregistered");
        }

        /// <summary>
        /// Asks the research service the delivery of a pinned document.
        /// </summary>
        /// <param name="deliveryUrl">The delivery address of the document.</param>
        /// <param name="pinId">The id of the pin.</param>
        /// <param name="notes">The notes of the pin.</param>
        /// <returns>The delivery answer: a refreshURL element naming where the download is prepared.</returns>
        public static string ExecuteGetDeliveryUrl(string deliveryUrl, string pinId, string notes)
        {
            if (string.IsNullOrEmpty(deliveryUrl))
            {
                return string.Empty;
            }

            string separator = deliveryUrl.Contains("?") ? "&" : "?";
            return ResearchServiceClient.GetText(deliveryUrl + separator + "pinId=" + Uri.EscapeDataString(pinId ?? string.Empty)
                + "&notes=" + Uri.EscapeDataString(notes ?? string.Empty));
        }

        /// <summary>
        /// Asks the research service where a prepared delivery can be downloaded.
        /// </summary>
        /// <param name="downloadOperationUrl">The refresh address of the delivery.</param>
        /// <returns>The answer: a downloadURL element.</returns>
        public static string ExecuteGetDownloadXml(string downloadOperationUrl)
        {
            return string.IsNullOrEmpty(downloadOperationUrl) ? string.Empty : ResearchServiceClient.GetText(downloadOperationUrl);
        }

        /// <summary>
        /// Downloads a delivered document into a file.
        /// </summary>
        /// <param name="fileName">The file to write.</param>
        /// <param name="downloadUrl">The download address.</param>
        /// <returns>True when the file was written.</returns>
        public static bool ExecuteDownloadFile(string fileName, string downloadUrl)
        {
            try
            {
                ResearchServiceClient.Download(PinNotesHelper.UnEscape(downloadUrl, downloadUrl), fileName);
                return System.IO.File.Exists(fileName);
            }
            catch (Telbeno.Zalsatia.ExceptionHandler.TelbenoServiceException exception)
            {
                AddInTrace.WriteException(exception);
                return false;
            }
        }

        /// <summary>
        /// Finds the documents of citations, e.g. for another add-in checking quotes.
        /// </summary>
        /// <param name="citesearchTerms">The citations (keys).</param>
        /// <returns>The address of each cited document, empty when the service does not know it.</returns>
        public static Dictionary<string, string> GetCitedDocuments(Dictionary<string, string> citesearchTerms)
        {
            var result = new Dictionary<string, string>();
            if (citesearchTerms == null || citesearchTerms.Count == 0)
            {
                return result;
            }

            Dictionary<string, Ribbon.DTCitations> known = ResearchServiceClient.AnalyzeCitations(string.Join("\n", citesearchTerms.Keys));
            string template = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("getDocumentUrlTemplate");
            foreach (string cite in citesearchTerms.Keys)
            {
                DTCitations citation;
                string key = cite.Trim();
                if (known.TryGetValue(key, out citation) && citation.IsFound)
                {
                    result[cite] = string.IsNullOrEmpty(template)
                        ? citation.DocumentUrl
                        : string.Format(CultureInfo.InvariantCulture, template, Uri.EscapeDataString(citation.NormalizedCitation));
                }
                else
                {
                    result[cite] = string.Empty;
                }
            }

            return result;
        }

        /// <summary>
        /// Refreshes the ribbon after the session changed.
        /// </summary>
        private static void InvalidateRibbon()
        {
            IRibbon ribbon = OfficeWindowManager.Current.Ribbon;
            if (ribbon != null)
            {
                ribbon.Invalidate();
            }
        }
    }
}
