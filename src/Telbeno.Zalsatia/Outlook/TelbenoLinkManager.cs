using System;
using System.Collections.Generic;
using System.Linq;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using Word = Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Outlook
{
    /// <summary>
    /// Finds the Telbeno links of a mail's Word document: links into the research service of the ResearchServiceUrl
    /// setting. A broken Telbeno link is a link to the research service's host at another address than the
    /// configured one (made by an earlier service address): it no longer resolves, and can be removed (its text stays).
    /// </summary>
    public static class TelbenoLinkManager
    {
        /// <summary>
        /// Gets whether a document holds a Telbeno link (as a hyperlink, or as the text of a plain text mail).
        /// </summary>
        /// <param name="document">The mail's Word document.</param>
        /// <returns>True if a link into the research service is found.</returns>
        public static bool ContainsTelbenoLink(Word.Document document)
        {
            Uri service = ServiceUri();
            if (document == null || service == null)
            {
                return false;
            }

            if (Hyperlinks(document).Any(h => IsTelbenoAddress(h.Address, service)))
            {
                return true;
            }

            string text = document.Content.Text;
            return !string.IsNullOrEmpty(text) && text.IndexOf(service.AbsoluteUri, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Gets whether a document holds a broken Telbeno link.
        /// </summary>
        /// <param name="document">The mail's Word document.</param>
        /// <returns>True if a hyperlink points to the research service's host at another address.</returns>
        public static bool ContainsBrokenLink(Word.Document document)
        {
            Uri service = ServiceUri();
            return document != null && service != null && Hyperlinks(document).Any(h => IsBrokenAddress(h.Address, service));
        }

        /// <summary>
        /// Removes the broken Telbeno links of a document; their text stays.
        /// </summary>
        /// <param name="document">The mail's Word document.</param>
        public static void RemoveBrokenTelbenoLinks(Word.Document document)
        {
            Uri service = ServiceUri();
            if (document == null || service == null)
            {
                return;
            }

            List<Word.Hyperlink> broken = Hyperlinks(document).Where(h => IsBrokenAddress(h.Address, service)).ToList();
            foreach (Word.Hyperlink hyperlink in broken)
            {
                hyperlink.Delete();
            }

            AddInTrace.WriteLine("Removed " + broken.Count + " broken Telbeno link(s)");
        }

        /// <summary>
        /// Gets the address of the research service, or null if it is not configured.
        /// </summary>
        private static Uri ServiceUri()
        {
            Uri service;
            string url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchServiceUrl");
            return Uri.TryCreate(url, UriKind.Absolute, out service) ? service : null;
        }

        /// <summary>
        /// Gets the hyperlinks of a document.
        /// </summary>
        private static List<Word.Hyperlink> Hyperlinks(Word.Document document)
        {
            var hyperlinks = new List<Word.Hyperlink>();
            foreach (Word.Hyperlink hyperlink in document.Hyperlinks)
            {
                hyperlinks.Add(hyperlink);
            }

            return hyperlinks;
        }

        /// <summary>
        /// Gets whether an address points into the research service.
        /// </summary>
        private static bool IsTelbenoAddress(string address, Uri service)
        {
            return !string.IsNullOrWhiteSpace(address) && address.Trim().StartsWith(service.AbsoluteUri, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets whether an address points to the research service's host, but not into the configured service.
        /// </summary>
        private static bool IsBrokenAddress(string address, Uri service)
        {
            Uri uri;
            return !IsTelbenoAddress(address, service)
                && Uri.TryCreate((address ?? string.Empty).Trim(), UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && string.Equals(uri.Host, service.Host, StringComparison.OrdinalIgnoreCase);
        }
    }
}
