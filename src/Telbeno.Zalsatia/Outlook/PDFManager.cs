using System;
using System.IO;
using System.Xml.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Outlook
{
    /// <summary>
    /// The PDF converter of the add-in (the PDF text reader behind ConvertPdfsToMSWord): where it is installed,
    /// whether it is, and its settings (PdfConverter\PdfConverter.xml in the installation folder).
    /// </summary>
    public static class PDFManager
    {
        private const string SettingsFileName = "PdfConverter.xml";
        private static string m_outputExtension;

        /// <summary>
        /// Gets the folder the PDF converter is installed in, ending with a directory separator.
        /// </summary>
        public static string InstallLocation
        {
            get
            {
                return Path.Combine(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath, "PdfConverter") + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Gets the extension of the Word documents the converter writes (read by <see cref="Activate"/>).
        /// </summary>
        public static string OutputExtension
        {
            get
            {
                if (m_outputExtension == null)
                {
                    Activate();
                }

                return m_outputExtension;
            }
        }

        /// <summary>
        /// Gets whether the PDF converter is installed (its settings file is in <see cref="InstallLocation"/>).
        /// </summary>
        /// <returns>True if the converter is installed.</returns>
        public static bool IsPdfConverterInstalled()
        {
            return File.Exists(InstallLocation + SettingsFileName);
        }

        /// <summary>
        /// Makes the converter ready: loads its settings.
        /// </summary>
        /// <exception cref="FileNotFoundException">The converter is not installed.</exception>
        public static void Activate()
        {
            string settingsFile = InstallLocation + SettingsFileName;
            XDocument settings = XDocument.Load(settingsFile);
            string extension = (string)settings.Root.Element("OutputExtension");
            if (string.IsNullOrWhiteSpace(extension))
            {
                extension = ".doc";
            }

            m_outputExtension = extension.StartsWith(".", StringComparison.Ordinal) ? extension : "." + extension;
            AddInTrace.WriteLine("PDF converter activated from " + settingsFile + " (output " + m_outputExtension + ")");
        }
    }
}
