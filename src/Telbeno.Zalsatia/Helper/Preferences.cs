using System;
using System.IO;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The signed-in user's session, entitlement and preferences. Nothing is entitled until the client sets
    /// the entitlement after sign-in (SetUserEntitlement). The preferences are kept in UserPreferences.xml in
    /// the user folder.
    /// </summary>
    public sealed class Preferences
    {
        /// <summary>
        /// Name of the file holding the user's preferences, in the user folder.
        /// </summary>
        private const string PreferencesFileName = "UserPreferences.xml";

        private static readonly Preferences m_current = new Preferences();

        private readonly object m_lock = new object();
        private UserEntitlement m_entitlement = new UserEntitlement(null);
        private UserPreferenceDataResponse m_preferences;
        private string m_sessionId = string.Empty;

        private Preferences()
        {
        }

        /// <summary>
        /// Gets the single preferences instance.
        /// </summary>
        public static Preferences Current
        {
            get { return m_current; }
        }

        /// <summary>
        /// Gets or sets the id of the user's session (empty when not signed in).
        /// </summary>
        public string LNSessionId
        {
            get { return m_sessionId; }
            set { m_sessionId = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets the features the user is entitled to (none when not signed in).
        /// </summary>
        public UserEntitlement TelbenoUserEntitlement
        {
            get { return m_entitlement; }
        }

        /// <summary>
        /// Gets the entitlement value as the sign-in returned it (empty when not signed in).
        /// </summary>
        public string TelbenoUserEntitlementValue
        {
            get { return m_entitlement.Value; }
        }

        /// <summary>
        /// Gets whether the cited documents list shows only negative signals.
        /// </summary>
        public bool OnlyShowNegativeSignalsGCD
        {
            get { return GetPreferences().OnlyShowNegativeSignalsGCD; }
        }

        /// <summary>
        /// Gets whether the cited documents list shows no signals.
        /// </summary>
        public bool DoNotShowSignalsGCD
        {
            get { return GetPreferences().DoNotShowSignalsGCD; }
        }

        /// <summary>
        /// Gets whether the cited documents list links each document.
        /// </summary>
        public bool IncludeHyperlinkinGCD
        {
            get { return GetPreferences().IncludeHyperlinkinGCD; }
        }

        /// <summary>
        /// Sets the user's entitlement after sign-in; null or empty removes every entitlement (sign-out).
        /// </summary>
        /// <param name="entitlementValue">The entitlement value the sign-in returned.</param>
        public void SetUserEntitlement(string entitlementValue)
        {
            m_entitlement = new UserEntitlement(entitlementValue);
        }

        /// <summary>
        /// Applies and stores the user's preferences.
        /// </summary>
        /// <param name="preferences">The preferences the service or the preference form returned.</param>
        public void ApplyPreferences(UserPreferenceDataResponse preferences)
        {
            if (preferences == null)
            {
                throw new ArgumentNullException("preferences");
            }

            lock (m_lock)
            {
                m_preferences = preferences;
                var document = new XDocument(
                    new XElement("UserPreferences",
                        new XElement("OnlyShowNegativeSignalsGCD", preferences.OnlyShowNegativeSignalsGCD),
                        new XElement("DoNotShowSignalsGCD", preferences.DoNotShowSignalsGCD),
                        new XElement("IncludeHyperlinkinGCD", preferences.IncludeHyperlinkinGCD)));
                try
                {
                    document.Save(PreferencesFilePath);
                }
                catch (IOException exception)
                {
                    AddInTrace.WriteException(exception, "The preferences could not be stored.");
                }
                catch (UnauthorizedAccessException exception)
                {
                    AddInTrace.WriteException(exception, "The preferences could not be stored.");
                }
            }
        }

        /// <summary>
        /// Drops the preferences held in memory, so they are read again from the stored preferences
        /// (after the preference form changed them).
        /// </summary>
        public void ResetPreferences()
        {
            lock (m_lock)
            {
                m_preferences = null;
            }
        }

        /// <summary>
        /// Gets the path of the stored preferences.
        /// </summary>
        private static string PreferencesFilePath
        {
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + PreferencesFileName; }
        }

        /// <summary>
        /// Gets the preferences, reading the stored ones (or the defaults) when none are held in memory.
        /// </summary>
        private UserPreferenceDataResponse GetPreferences()
        {
            lock (m_lock)
            {
                if (m_preferences == null)
                {
                    m_preferences = LoadPreferences();
                }
                return m_preferences;
            }
        }

        /// <summary>
        /// Reads the stored preferences; the defaults when there are none or they cannot be read.
        /// </summary>
        private static UserPreferenceDataResponse LoadPreferences()
        {
            var preferences = new UserPreferenceDataResponse();
            string path = PreferencesFilePath;
            if (!File.Exists(path))
            {
                return preferences;
            }

            try
            {
                XElement root = XDocument.Load(path).Root;
                preferences.OnlyShowNegativeSignalsGCD = ReadFlag(root, "OnlyShowNegativeSignalsGCD", preferences.OnlyShowNegativeSignalsGCD);
                preferences.DoNotShowSignalsGCD = ReadFlag(root, "DoNotShowSignalsGCD", preferences.DoNotShowSignalsGCD);
                preferences.IncludeHyperlinkinGCD = ReadFlag(root, "IncludeHyperlinkinGCD", preferences.IncludeHyperlinkinGCD);
            }
            catch (System.Xml.XmlException exception)
            {
                AddInTrace.WriteException(exception, "The stored preferences could not be read.");
            }
            catch (IOException exception)
            {
                AddInTrace.WriteException(exception, "The stored preferences could not be read.");
            }
            return preferences;
        }

        /// <summary>
        /// Reads a true/false element; the default value when it is missing or not a boolean.
        /// </summary>
        private static bool ReadFlag(XElement root, string name, bool defaultValue)
        {
            XElement element = root == null ? null : root.Element(name);
            bool value;
            return element != null && bool.TryParse(element.Value, out value) ? value : defaultValue;
        }
    }
}
