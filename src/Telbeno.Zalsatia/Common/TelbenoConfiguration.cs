using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The add-in's settings: its folders and the values of TelbenoConfiguration.xml (general settings,
    /// brand settings, brand name and adaptation).
    /// </summary>
    public sealed class TelbenoConfiguration
    {
        /// <summary>
        /// Name of the settings file, kept in the user folder.
        /// </summary>
        private const string ConfigurationFileName = "TelbenoConfiguration.xml";

        private static readonly TelbenoConfiguration m_instance = new TelbenoConfiguration();

        private readonly object m_lock = new object();
        private XDocument m_document;
        private string m_loadedPath;
        private DateTime m_loadedTime;

        private TelbenoConfiguration()
        {
        }

        /// <summary>
        /// Gets the single configuration instance.
        /// </summary>
        public static TelbenoConfiguration TelbenoConfigurationInstance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Gets the installation folder (env var TELBENO_FOLDER_PATH, else the add-in assembly's folder),
        /// ending with a directory separator.
        /// </summary>
        public string TelbenoFolderPath
        {
            get { return GetFolder("TELBENO_FOLDER_PATH"); }
        }

        /// <summary>
        /// Gets the user folder holding the configuration files (env var TELBENO_USER_FOLDER_PATH, else the
        /// add-in assembly's folder), ending with a directory separator.
        /// </summary>
        public string TelbenoUserFolderPath
        {
            get { return GetFolder("TELBENO_USER_FOLDER_PATH"); }
        }

        /// <summary>
        /// Gets the folder shared by the users of the machine; the configuration files live in the user folder.
        /// </summary>
        public string TelbenoCommonUserFolderPath
        {
            get { return TelbenoUserFolderPath; }
        }

        /// <summary>
        /// Gets the name of the brand the add-in runs under (Name attribute of the Brand element).
        /// </summary>
        public string BrandName
        {
            get
            {
                XElement brand = GetBrandElement();
                if (brand == null || brand.Attribute("Name") == null)
                {
                    return string.Empty;
                }
                return brand.Attribute("Name").Value;
            }
        }

        /// <summary>
        /// Gets the product adaptation configured by the Adaptation element (Telbeno when absent or unknown).
        /// </summary>
        public TelbenoAdaptation Adaptation
        {
            get
            {
                XDocument document = GetDocument();
                XElement element = document == null ? null : document.Descendants("Adaptation").FirstOrDefault();
                TelbenoAdaptation adaptation;
                if (element != null && Enum.TryParse(element.Value.Trim(), true, out adaptation))
                {
                    return adaptation;
                }
                return TelbenoAdaptation.Telbeno;
            }
        }

        /// <summary>
        /// Gets a general setting (an add element of the Settings section).
        /// </summary>
        /// <param name="key">The setting name.</param>
        /// <returns>The value, or an empty string when the setting is not defined.</returns>
        public string GetSingleValue(string key)
        {
            XDocument document = GetDocument();
            XElement settings = document == null ? null : document.Root.Element("Settings");
            return FindValue(settings, key) ?? string.Empty;
        }

        /// <summary>
        /// Gets a brand setting (an add element of the Brand section); falls back to the general settings.
        /// </summary>
        /// <param name="key">The setting name.</param>
        /// <returns>The value, or an empty string when the setting is not defined.</returns>
        public string GetSingleBrandValue(string key)
        {
            string value = FindValue(GetBrandElement(), key);
            return value ?? GetSingleValue(key);
        }

        /// <summary>
        /// Finds the value of the add element with the given key below a section.
        /// </summary>
        private static string FindValue(XElement section, string key)
        {
            if (section == null || string.IsNullOrEmpty(key))
            {
                return null;
            }

            XElement setting = section.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
            if (setting == null || setting.Attribute("value") == null)
            {
                return null;
            }
            return setting.Attribute("value").Value;
        }

        /// <summary>
        /// Gets the Brand section of the configuration.
        /// </summary>
        private XElement GetBrandElement()
        {
            XDocument document = GetDocument();
            return document == null ? null : document.Root.Element("Brand");
        }

        /// <summary>
        /// Loads TelbenoConfiguration.xml from the user folder; reloads it when the file or folder changed.
        /// </summary>
        private XDocument GetDocument()
        {
            string path = TelbenoUserFolderPath + ConfigurationFileName;
            lock (m_lock)
            {
                if (!File.Exists(path))
                {
                    m_document = null;
                    m_loadedPath = null;
                    return null;
                }

                DateTime writeTime = File.GetLastWriteTimeUtc(path);
                if (m_document == null || m_loadedPath != path || m_loadedTime != writeTime)
                {
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        m_document = XDocument.Load(stream);
                    }
                    m_loadedPath = path;
                    m_loadedTime = writeTime;
                }
                return m_document;
            }
        }

        /// <summary>
        /// Gets a folder from an environment variable or the add-in assembly's folder, with a trailing separator.
        /// </summary>
        private static string GetFolder(string variable)
        {
            string folder = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrWhiteSpace(folder))
            {
                folder = Path.GetDirectoryName(typeof(TelbenoConfiguration).Assembly.Location);
            }

            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                && !folder.EndsWith("\\", StringComparison.Ordinal))
            {
                folder += Path.DirectorySeparatorChar;
            }
            return folder;
        }
    }
}
