// Stand-in for the Office host (Outlook, Word, Office core, VSTO): plain in-memory managed objects,
// not the real Office interop assemblies. This file holds the small helpers the stand-in shares.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office
{
    /// <summary>A link over the text from Start to End.</summary>
    internal sealed class LinkSpan
    {
        public int Start, End;
        public string Address;
    }

    internal static class StandIn
    {
        /// <summary>True when an optional COM argument was given (not null, not Type.Missing).</summary>
        internal static bool Given(object value) => value != null && !(value is Missing);

        internal static int ToInt(object value, int fallback) => Given(value) ? Convert.ToInt32(value) : fallback;

        internal static bool ToBool(object value, bool fallback) => Given(value) ? Convert.ToBoolean(value) : fallback;

        internal static string NewEntryId() => Guid.NewGuid().ToString("N").ToUpperInvariant();

        private static readonly Regex Tag = new Regex(@"<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>", RegexOptions.Compiled);
        private static readonly Regex Href = new Regex(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>The text an HTML page shows (block ends become line breaks) and the spans of its links.</summary>
        internal static string HtmlToText(string html, List<LinkSpan> links = null)
        {
            // Unlike Word, which keeps formatting, images and tables when it reads an HTML file,
            // this keeps only the shown text and the link spans.
            html = Regex.Replace(html ?? string.Empty, @"<(head|style|script)\b.*?</\1\s*>|<!--.*?-->", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var text = new StringBuilder();
            LinkSpan open = null;
            int at = 0;
            foreach (Match tag in Tag.Matches(html))
            {
                text.Append(WebUtility.HtmlDecode(html.Substring(at, tag.Index - at)));
                at = tag.Index + tag.Length;
                var name = tag.Groups[2].Value.ToLowerInvariant();
                var closing = tag.Groups[1].Value == "/";
                if (name == "br" || (closing && Regex.IsMatch(name, "^(p|div|tr|li|h[1-6])$"))) text.Append("\r\n");
                else if (name == "a" && !closing)
                {
                    var href = Href.Match(tag.Groups[3].Value);
                    if (href.Success) open = new LinkSpan { Start = text.Length, Address = WebUtility.HtmlDecode(href.Groups[1].Value + href.Groups[2].Value + href.Groups[3].Value) };
                }
                else if (name == "a" && open != null)
                {
                    open.End = text.Length;
                    links?.Add(open);
                    open = null;
                }
            }
            text.Append(WebUtility.HtmlDecode(html.Substring(at)));

            var all = text.ToString();
            var lead = all.Length - all.TrimStart().Length;
            var result = all.Trim();
            if (links != null)
            {
                foreach (var link in links)
                {
                    link.Start = Math.Max(0, Math.Min(result.Length, link.Start - lead));
                    link.End = Math.Max(link.Start, Math.Min(result.Length, link.End - lead));
                }
                links.RemoveAll(l => l.End == l.Start);
            }
            return result;
        }

        /// <summary>A simple HTML page of the text, with its links.</summary>
        internal static string TextToHtml(string text, IEnumerable<LinkSpan> links = null)
        {
            text = text ?? string.Empty;
            var html = new StringBuilder("<html><body>");
            int at = 0;
            foreach (var link in links ?? new LinkSpan[0])
            {
                html.Append(Encode(text.Substring(at, link.Start - at)));
                html.Append("<a href=\"").Append(WebUtility.HtmlEncode(link.Address)).Append("\">")
                    .Append(Encode(text.Substring(link.Start, link.End - link.Start))).Append("</a>");
                at = link.End;
            }
            // Word's HTML save writes styled markup with the document's formatting and pictures;
            // this page holds only the encoded text, line breaks as br tags, and the links.
            return html.Append(Encode(text.Substring(at))).Append("</body></html>").ToString();
        }

        private static string Encode(string text) =>
            WebUtility.HtmlEncode(text).Replace("\r\n", "<br>").Replace("\r", "<br>").Replace("\n", "<br>");

        /// <summary>The file name of a Windows or Unix path.</summary>
        internal static string FileNameOf(string path) => path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);

        internal static bool IsHtmlFile(string path)
        {
            var ext = System.IO.Path.GetExtension(path ?? string.Empty).ToLowerInvariant();
            return ext == ".htm" || ext == ".html";
        }
    }
}
