namespace Telbeno.Zalsatia.Services
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Linq;
    using Telbeno.Zalsatia.Client;
    using Telbeno.Zalsatia.Logger;

    /// <summary>
    /// Looks citations up in the research service by volume, reporter and page.
    /// </summary>
    public sealed class CitationServiceClient
    {
        /// <summary>
        /// The client of the add-in.
        /// </summary>
        private static readonly CitationServiceClient m_instance = new CitationServiceClient();

        /// <summary>
        /// Prevents a default instance of the <see cref="CitationServiceClient"/> class from being created.
        /// </summary>
        private CitationServiceClient()
        {
        }

        /// <summary>
        /// Gets the client of the add-in.
        /// </summary>
        public static CitationServiceClient Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Looks citations up.
        /// </summary>
        /// <param name="searchTerms">The requests (keys): &lt;Request&gt;&lt;Vol/&gt;&lt;Reporter/&gt;&lt;PinPage/&gt;&lt;/Request&gt;.</param>
        /// <returns>For each request, the citation element the service answered, empty when it knows none.</returns>
        public Dictionary<string, string> GetCitations(Dictionary<string, string> searchTerms)
        {
            var result = new Dictionary<string, string>();
            if (searchTerms == null)
            {
                return result;
            }

            foreach (string request in searchTerms.Keys)
            {
                try
                {
                    XElement terms = XElement.Parse(request);
                    string query = "citations/lookup?vol=" + Uri.EscapeDataString((string)terms.Element("Vol") ?? string.Empty)
                        + "&reporter=" + Uri.EscapeDataString((string)terms.Element("Reporter") ?? string.Empty)
                        + "&page=" + Uri.EscapeDataString((string)terms.Element("PinPage") ?? string.Empty);
                    XElement answer = XElement.Parse(ResearchServiceClient.GetText(ResearchServiceClient.Absolute(query)));
                    XElement citation = answer.Element("citation");
                    result[request] = citation == null ? string.Empty : citation.ToString(SaveOptions.DisableFormatting);
                }
                catch (XmlException exception)
                {
                    AddInTrace.WriteException(exception);
                    result[request] = string.Empty;
                }
            }

            return result;
        }
    }
}
