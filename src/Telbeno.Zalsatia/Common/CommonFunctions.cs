using System;
using System.Collections.Generic;
using Word = Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// Functions shared by the add-in: user-facing texts and document checks.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// The user-facing texts of the add-in, by resource name.
        /// </summary>
        private static readonly Dictionary<string, string> m_resources = new Dictionary<string, string>(StringComparer.Ordinal)
        {
            { "TelbenoNexisCaption", "Telbeno Zalsatia" },
            { "ZalsaRenCaption", "Telbeno Zalsatia" },
            { "AnalyzeError", "Error occurred while analyzing the current document." },
            { "BackgroundError", "Error occurred while running the background analysis." },
            { "GenericUserMessageOnFinalException", "An unexpected error occurred. Please try again." },
            { "NoCitations", "No citations were identified." },
            { "NoEntitiesOrCitations", "No citations, people, terms of art, companies, or firms were identified." },
            { "NoTextFoundMessage", "The current document does not contain any text." },
            { "PdfConverterNotInstalledMsg", "Pdf converter is not installed on your system." },
            { "PreferenceControlNullMsg", "The preferences could not be opened for this window." },
            { "PreferencesError", "Error occurred while trying to show Preferences dialog." },
            { "WordRakeContinueMessage", "The WordRake suggestions will be removed from the document. Do you want to continue?" },
            { "WordRakeErrorMessage", "Error occurred while processing the Rake suggestions." },
            { "PreparingDoc", "Preparing document..." }
        };

        /// <summary>
        /// Gets a user-facing text by its resource name.
        /// </summary>
        /// <param name="resourceName">The resource name.</param>
        /// <returns>The text; the resource name itself when no text is defined for it.</returns>
        public static string GetFromResource(string resourceName)
        {
            // An empty or null name gives empty text, not the name itself.
            if (string.IsNullOrEmpty(resourceName))
            {
                return string.Empty;
            }

            string text;
            // The lookup is ordinal, so case matters. An unknown name is returned as it stands, so
            // a missing text shows its name instead of nothing.
            return m_resources.TryGetValue(resourceName, out text) ? text : resourceName;
        }

        /// <summary>
        /// Checks whether a Word document holds no text besides white space.
        /// </summary>
        /// <param name="document">The document (the mail body's Word editor).</param>
        /// <returns>True when the document is missing or holds no text.</returns>
        public static bool IsDocumentEmpty(Word.Document document)
        {
            // A missing document or content counts as empty.
            if (document == null || document.Content == null)
            {
                return true;
            }

            string text = document.Content.Text;
            // White space alone counts as empty, so a body of only paragraph marks is empty.
            return string.IsNullOrWhiteSpace(text);
        }
    }
}
