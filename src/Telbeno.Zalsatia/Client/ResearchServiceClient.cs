namespace Telbeno.Zalsatia.Client
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Xml.Linq;
    using Telbeno.Zalsatia.ClientProxy;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.ExceptionHandler;
    using Telbeno.Zalsatia.Ribbon;

    /// <summary>
    /// Talks HTTP to the research service named by the ResearchServiceUrl setting: citations, Shepard's signals,
    /// entities, search and document delivery. Every answer is XML.
    /// </summary>
    internal static class ResearchServiceClient
    {
        /// <summary>
        /// Gets the base address of the research service, ending with a slash.
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                string url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchServiceUrl");
                if (string.IsNullOrWhiteSpace(url))
                {
                    throw new TelbenoServiceException("The research service address (ResearchServiceUrl) is not configured.");
                }

                url = url.Trim();
                return url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/";
            }
        }

        /// <summary>
        /// Finds the citations written in a text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The citations with their positions in the text.</returns>
        public static List<DTCitations> FindCitations(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new List<DTCitations>();
            }

            XElement answer = Post("citations/find", text);
            return answer.Elements("citation").Select(ReadCitation).ToList();
        }

        /// <summary>
        /// Asks the names, Shepard's signals and documents of citations.
        /// </summary>
        /// <param name="citations">The citations, one normalized citation a line.</param>
        /// <returns>What the service knows of each citation, by the citation as it was asked.</returns>
        public static Dictionary<string, DTCitations> AnalyzeCitations(string citations)
        {
            var result = new Dictionary<string, DTCitations>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrWhiteSpace(citations))
            {
                return result;
            }

            XElement answer = Post("citations/analyze", citations);
            foreach (DTCitations citation in answer.Elements("citation").Select(ReadCitation))
            {
                result[citation.CitationText.Trim()] = citation;
            }

            return result;
        }

        /// <summary>
        /// Finds the entities (courts, judges, companies, legal terms ...) named in a text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The entities with their positions in the text.</returns>
        public static List<DocumentEntity> FindEntities(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new List<DocumentEntity>();
            }

            XElement answer = Post("entities/find", text);
            return answer.Elements("entity").Select(e => new DocumentEntity
            {
                Text = (string)e.Attribute("text"),
                Kind = (string)e.Attribute("type"),
                Start = (int?)e.Attribute("start") ?? 0,
                Length = (int?)e.Attribute("length") ?? 0
            }).ToList();
        }

        /// <summary>
        /// Searches the documents of a source.
        /// </summary>
        /// <param name="query">The search words.</param>
        /// <param name="source">The source (search page) to search, or empty for all.</param>
        /// <returns>The documents found.</returns>
        public static List<DTCitations> Search(string query, string source)
        {
            XElement answer = Get("search?q=" + Uri.EscapeDataString(query ?? string.Empty) + "&source=" + Uri.EscapeDataString(source ?? string.Empty));
            return answer.Elements("citation").Select(ReadCitation).ToList();
        }

        /// <summary>
        /// Asks the documents that deal with a passage of text.
        /// </summary>
        /// <param name="text">The passage.</param>
        /// <returns>The suggested documents.</returns>
        public static List<DTCitations> Suggest(string text)
        {
            XElement answer = Post("suggest", text ?? string.Empty);
            return answer.Elements("citation").Select(ReadCitation).ToList();
        }

        /// <summary>
        /// Reads a text answer of the service.
        /// </summary>
        /// <param name="url">The absolute address.</param>
        /// <returns>The answer.</returns>
        public static string GetText(string url)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(url);
                }
            }
            catch (WebException exception)
            {
                throw Translate(exception, url);
            }
        }

        /// <summary>
        /// Downloads a document of the service into a file.
        /// </summary>
        /// <param name="url">The absolute address.</param>
        /// <param name="fileName">The file to write.</param>
        public static void Download(string url, string fileName)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, fileName);
                }
            }
            catch (WebException exception)
            {
                throw Translate(exception, url);
            }
        }

        /// <summary>
        /// Makes a relative address of the service absolute.
        /// </summary>
        /// <param name="relative">The relative address.</param>
        /// <returns>The absolute address.</returns>
        public static string Absolute(string relative)
        {
            return new Uri(new Uri(BaseUrl), relative).AbsoluteUri;
        }

        /// <summary>
        /// Sends a text to the service and reads its XML answer.
        /// </summary>
        /// <param name="relative">The relative address.</param>
        /// <param name="body">The text sent.</param>
        /// <returns>The root of the answer.</returns>
        private static XElement Post(string relative, string body)
        {
            string url = Absolute(relative);
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "text/plain; charset=utf-8";
                    AddSession(client);
                    return XElement.Parse(client.UploadString(url, "POST", body));
                }
            }
            catch (WebException exception)
            {
                throw Translate(exception, url);
            }
        }

        /// <summary>
        /// Reads an XML answer of the service.
        /// </summary>
        /// <param name="relative">The relative address.</param>
        /// <returns>The root of the answer.</returns>
        private static XElement Get(string relative)
        {
            string url = Absolute(relative);
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    AddSession(client);
                    return XElement.Parse(client.DownloadString(url));
                }
            }
            catch (WebException exception)
            {
                throw Translate(exception, url);
            }
        }

        /// <summary>
        /// Sends the session of the signed-in user with a request.
        /// </summary>
        /// <param name="client">The web client.</param>
        private static void AddSession(WebClient client)
        {
            if (!string.IsNullOrEmpty(Facade.SessionId))
            {
                client.Headers["X-Telbeno-Session"] = Facade.SessionId;
            }
        }

        /// <summary>
        /// Turns a failed request into the exception the callers handle.
        /// </summary>
        /// <param name="exception">The failure.</param>
        /// <param name="url">The address asked.</param>
        /// <returns>The exception to throw.</returns>
        private static Exception Translate(WebException exception, string url)
        {
            var response = exception.Response as HttpWebResponse;
            if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new TelbenoAuthenticationException("The session is no longer valid.", exception);
            }

            if (response != null && response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                return new JobSubmissionServerException("The research service is busy; please try again later.", exception);
            }

            return new TelbenoServiceException("The research service could not answer " + url + ": " + exception.Message, exception);
        }

        /// <summary>
        /// Reads a citation element of an answer.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The citation.</returns>
        private static DTCitations ReadCitation(XElement element)
        {
            return new DTCitations
            {
                CitationText = (string)element.Attribute("cite") ?? string.Empty,
                NormalizedCitation = (string)element.Attribute("normalized") ?? (string)element.Attribute("cite") ?? string.Empty,
                Start = (int?)element.Attribute("start") ?? 0,
                Length = (int?)element.Attribute("length") ?? 0,
                CaseName = (string)element.Attribute("name") ?? string.Empty,
                Signal = (int?)element.Attribute("signal") ?? 0,
                SignalName = (string)element.Attribute("signalName") ?? string.Empty,
                DocumentUrl = (string)element.Attribute("url") ?? string.Empty
            };
        }
    }
}
