namespace Telbeno.ResearchService
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web;
    using System.Xml.Linq;

    /// <summary>
    /// The stand-in of the research service: `ResearchService.exe [port]` listens on http://127.0.0.1:port/ (8765 by
    /// default) and answers the add-in from <see cref="Library"/>:
    /// POST citations/find (text: the citations in it), POST citations/analyze (citations, one a line: names, signals,
    /// documents), GET citations/lookup?vol=&amp;reporter=&amp;page=, POST entities/find (text), GET search?q=&amp;source=,
    /// POST suggest (text), GET document?cite= (full text), GET delivery?cite=, GET delivery/refresh?cite=&amp;ticket=,
    /// GET download?cite=&amp;fileName=.
    /// </summary>
    public static class Program
    {
        /// <summary>The base address the service answers on.</summary>
        private static string m_baseUrl;

        /// <summary>
        /// Runs the service until the process is stopped.
        /// </summary>
        /// <param name="args">The port, optional.</param>
        /// <returns>1 when the service cannot start.</returns>
        public static int Main(string[] args)
        {
            int port = 8765;
            if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("usage: ResearchService.exe [port]");
                return 1;
            }

            m_baseUrl = "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(m_baseUrl);
            try
            {
                listener.Start();
            }
            catch (HttpListenerException exception)
            {
                Console.Error.WriteLine("cannot listen on " + m_baseUrl + ": " + exception.Message);
                return 1;
            }

            Console.WriteLine("ResearchService listening on " + m_baseUrl);
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(state => Handle((HttpListenerContext)state), context);
            }

            return 0;
        }

        /// <summary>
        /// Answers one request.
        /// </summary>
        /// <param name="context">The request and its response.</param>
        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
            string body = string.Empty;
            if (request.HasEntityBody)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
            }

            try
            {
                bool post = request.HttpMethod == "POST";
                switch (path)
                {
                    case "citations/find" when post:
                        WriteXml(context, FindCitations(body));
                        break;
                    case "citations/analyze" when post:
                        WriteXml(context, AnalyzeCitations(body));
                        break;
                    case "citations/lookup":
                        WriteXml(context, Lookup(query["vol"], query["reporter"], query["page"]));
                        break;
                    case "entities/find" when post:
                        WriteXml(context, new XElement("entities", Library.FindEntities(body).Select(e => new XElement(
                            "entity", new XAttribute("text", e.Item3), new XAttribute("type", e.Item4), new XAttribute("start", e.Item1), new XAttribute("length", e.Item2)))));
                        break;
                    case "search":
                        WriteXml(context, Citations(Library.Search(query["q"], query["source"])));
                        break;
                    case "suggest" when post:
                        WriteXml(context, Citations(Library.Suggest(body)));
                        break;
                    case "document":
                        WriteDocument(context, query["cite"], null);
                        break;
                    case "delivery":
                        WriteDelivery(context, query["cite"], "refreshURL", "delivery/refresh?cite=" + Uri.EscapeDataString(query["cite"] ?? string.Empty) + "&ticket=" + Guid.NewGuid().ToString("N"));
                        break;
                    case "delivery/refresh":
                        ResearchDocument document = Library.FindCase(query["cite"]);
                        WriteDelivery(context, query["cite"], "downloadURL", "download?cite=" + Uri.EscapeDataString(query["cite"] ?? string.Empty)
                            + "&fileName=" + Uri.EscapeDataString((document == null ? "document" : document.Name) + ".htm"));
                        break;
                    case "download":
                        WriteDocument(context, query["cite"], query["fileName"]);
                        break;
                    default:
                        Write(context, 404, "text/plain", "not found: " + request.HttpMethod + " /" + path);
                        break;
                }
            }
            catch (Exception exception)
            {
                Write(context, 500, "text/plain", exception.Message);
            }

            Console.WriteLine(request.HttpMethod + " /" + path + " -> " + context.Response.StatusCode);
        }

        /// <summary>
        /// Finds the citations written in a text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>A citation element for each, with position and length.</returns>
        private static XElement FindCitations(string text)
        {
            return new XElement("citations", Library.CitationPattern.Matches(text).Cast<Match>().Select(m => new XElement(
                "citation",
                new XAttribute("cite", m.Value),
                new XAttribute("normalized", Library.Normalize(m.Groups["vol"].Value, m.Groups["rep"].Value, m.Groups["page"].Value)),
                new XAttribute("start", m.Index),
                new XAttribute("length", m.Length))));
        }

        /// <summary>
        /// Tells what the service knows of citations.
        /// </summary>
        /// <param name="lines">The citations, one a line.</param>
        /// <returns>A citation element for each line.</returns>
        private static XElement AnalyzeCitations(string lines)
        {
            var answer = new XElement("citations");
            foreach (string line in lines.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Distinct())
            {
                ResearchDocument document = Library.FindCase(line);
                var citation = new XElement("citation", new XAttribute("cite", line), new XAttribute("normalized", Library.Normalize(line)));
                if (document != null)
                {
                    AddDocument(citation, document);
                }
                else
                {
                    citation.Add(new XAttribute("signal", 0), new XAttribute("signalName", Library.SignalNames[0]));
                }

                answer.Add(citation);
            }

            return answer;
        }

        /// <summary>
        /// Looks a case up by volume, reporter and page.
        /// </summary>
        /// <param name="volume">The volume.</param>
        /// <param name="reporter">The reporter.</param>
        /// <param name="page">The page.</param>
        /// <returns>The citation element of the case, or no element.</returns>
        private static XElement Lookup(string volume, string reporter, string page)
        {
            var answer = new XElement("citations");
            if (string.IsNullOrEmpty(volume) || string.IsNullOrEmpty(reporter) || string.IsNullOrEmpty(page))
            {
                return answer;
            }

            ResearchDocument document = Library.FindCase(Library.Normalize(volume, reporter, page));
            if (document != null)
            {
                var citation = new XElement("citation", new XAttribute("cite", document.Cite), new XAttribute("normalized", document.Cite));
                AddDocument(citation, document);
                answer.Add(citation);
            }

            return answer;
        }

        /// <summary>
        /// Lists documents as citation elements.
        /// </summary>
        /// <param name="documents">The documents.</param>
        /// <returns>The citations element.</returns>
        private static XElement Citations(IEnumerable<ResearchDocument> documents)
        {
            return new XElement("citations", documents.Select(d =>
            {
                var citation = new XElement("citation", new XAttribute("cite", d.Cite), new XAttribute("normalized", d.Cite));
                AddDocument(citation, d);
                return citation;
            }));
        }

        /// <summary>
        /// Adds the name, signal and address of a document to a citation element.
        /// </summary>
        /// <param name="citation">The element.</param>
        /// <param name="document">The document.</param>
        private static void AddDocument(XElement citation, ResearchDocument document)
        {
            citation.Add(
                new XAttribute("name", document.Name),
                new XAttribute("signal", document.Signal),
                new XAttribute("signalName", document.SignalName),
                new XAttribute("url", m_baseUrl + "document?cite=" + Uri.EscapeDataString(document.Cite)));
        }

        /// <summary>
        /// Writes the full text of a document, as a page or as a file to download.
        /// </summary>
        /// <param name="context">The request.</param>
        /// <param name="cite">The citation or id of the document.</param>
        /// <param name="fileName">The file name of a download; null for a page.</param>
        private static void WriteDocument(HttpListenerContext context, string cite, string fileName)
        {
            ResearchDocument document = Library.FindCase(cite) ?? Library.Documents.FirstOrDefault(d => d.Cite == cite);
            if (document == null)
            {
                Write(context, 404, "text/plain", "unknown document: " + cite);
                return;
            }

            string html = "<html><head><title>" + HttpUtility.HtmlEncode(document.Name) + "</title></head><body><h1>"
                + HttpUtility.HtmlEncode(document.Name) + "</h1><p>" + HttpUtility.HtmlEncode(document.Text) + "</p></body></html>";
            if (fileName != null)
            {
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
                Write(context, 200, "application/octet-stream", html);
            }
            else
            {
                Write(context, 200, "text/html; charset=utf-8", html);
            }
        }

        /// <summary>
        /// Writes a delivery step: an element naming the address of the next step.
        /// </summary>
        /// <param name="context">The request.</param>
        /// <param name="cite">The citation of the document delivered.</param>
        /// <param name="element">The name of the element.</param>
        /// <param name="next">The relative address of the next step.</param>
        private static void WriteDelivery(HttpListenerContext context, string cite, string element, string next)
        {
            if (Library.FindCase(cite) == null)
            {
                Write(context, 404, "text/plain", "unknown document: " + cite);
                return;
            }

            WriteXml(context, new XElement(element, m_baseUrl + next));
        }

        /// <summary>
        /// Writes an XML answer.
        /// </summary>
        /// <param name="context">The request.</param>
        /// <param name="answer">The answer.</param>
        private static void WriteXml(HttpListenerContext context, XElement answer)
        {
            Write(context, 200, "text/xml; charset=utf-8", answer.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Writes an answer and closes the response.
        /// </summary>
        /// <param name="context">The request.</param>
        /// <param name="status">The status code.</param>
        /// <param name="contentType">The content type.</param>
        /// <param name="text">The body.</param>
        private static void Write(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
    }
}
