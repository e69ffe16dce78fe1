namespace Telbeno.Zalsatia.Client
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Interop.Word;

    /// <summary>
    /// The automation interface the add-in gives other add-ins (COM add-in Object): document tools state, undo,
    /// cited documents, citations and instrumentation.
    /// </summary>
    [ComVisible(true)]
    public interface ILmoAPI
    {
        /// <summary>Tells whether the document tools are enabled for the signed-in user.</summary>
        /// <returns>True when enabled.</returns>
        bool IsDocumentToolEnabled();

        /// <summary>Removes the analysis results from a document.</summary>
        /// <param name="document">The Word document.</param>
        void UndoAnalysis(Document document);

        /// <summary>Writes a document tools log entry when tracing is on.</summary>
        /// <param name="logId">The id of the entry.</param>
        /// <param name="category">The category.</param>
        /// <param name="message">The message.</param>
        void LogDocumentToolsException(int logId, string category, string message);

        /// <summary>Finds the documents of citations.</summary>
        /// <param name="citesearchTerms">The citations (keys).</param>
        /// <returns>The address of each cited document.</returns>
        Dictionary<string, string> GetCitedDocuments(Dictionary<string, string> citesearchTerms);

        /// <summary>Looks citations up by volume, reporter and page.</summary>
        /// <param name="searchTerms">The requests (keys).</param>
        /// <returns>The citation found for each request.</returns>
        Dictionary<string, string> GetCitations(Dictionary<string, string> searchTerms);

        /// <summary>Logs the use of a feature.</summary>
        /// <param name="functionality">The feature.</param>
        /// <param name="category">The category.</param>
        /// <param name="details">More information.</param>
        void InstrumentLog(string functionality, string category, string details);

        /// <summary>Logs an error.</summary>
        /// <param name="functionality">The feature.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="stackTrace">The stack trace.</param>
        void InstrumentError(string functionality, string errorMessage, string stackTrace);

        /// <summary>Tells whether the background analysis is on for a document.</summary>
        /// <param name="document">The Word document.</param>
        /// <returns>True when on.</returns>
        bool IsBackgroundToggledOn(Document document);
    }
}
