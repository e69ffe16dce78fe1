using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net;
using System.Text;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Ribbon;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// Builds the HTML that embeds the pinned items (with their signals and notes) in a mail.
    /// </summary>
    public static class PinNotesHelper
    {
        /// <summary>
        /// Gets the start of the HTML page of the pinned items.
        /// </summary>
        /// <returns>The HTML header.</returns>
        public static string GetHeader()
        {
            return "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=windows-1252\"></head><body>";
        }

        /// <summary>
        /// Gets the end of the HTML page of the pinned items.
        /// </summary>
        /// <returns>The HTML footer.</returns>
        public static string GetFooter()
        {
            return "</body></html>";
        }

        /// <summary>
        /// Builds the HTML of the pinned items: number, signal image, linked title, description and note.
        /// </summary>
        /// <param name="htmlNamedColorValue">The text color of the mail, an HTML color.</param>
        /// <param name="fontFamily">The font of the mail.</param>
        /// <param name="pinnedItems">The pinned items.</param>
        /// <param name="storageArea">The user storage area holding the pins' notes.</param>
        /// <returns>The HTML body.</returns>
        public static string GetBody(string htmlNamedColorValue, string fontFamily, Collection<PinnedItem> pinnedItems, UserStorageArea storageArea)
        {
            var body = new StringBuilder();
            if (pinnedItems == null)
            {
                return string.Empty;
            }

            string folder = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;
            string notePicture = folder + @"PushPin\editNote1.png";
            int count = 0;
            foreach (PinnedItem pinnedItem in pinnedItems)
            {
                count++;
                body.Append("<table cellspacing=\"2\" cellpadding=\"0%\" width=\"100%\" margin=\"0\"><tr height=15><font face=\"verdana\" size=\"2\">");
                body.Append(count.ToString(CultureInfo.CurrentCulture)).Append(".&nbsp;</font>");

                ICitation citation = pinnedItem.Citation;
                if (citation != null)
                {
                    int signal = citation.HasChanged ? citation.NewSignal : (int)citation.Signal;
                    string image = SignalList.GetImageLocation(signal);
                    if (!string.IsNullOrEmpty(image))
                    {
                        body.Append("<img src='").Append(folder).Append(image).Append("' height=15 width=15>&nbsp;");
                    }
                }

                Uri link = citation == null ? null : (citation.CitationPublicUrl ?? citation.CitationPermaUrl);
                string title = WebUtility.HtmlEncode(pinnedItem.Title ?? string.Empty);
                if (link != null)
                {
                    body.Append("<A HREF=\"").Append(link.AbsoluteUri).Append("\"><font face=\"verdana\" size=\"2\">").Append(title).Append("</font></A>");
                }
                else
                {
                    body.Append("<font face=\"verdana\" size=\"2\">").Append(title).Append("</font>");
                }
                body.Append("</tr>");

                body.Append("<tr height=15><font face=\"verdana\" size=\"2\">&nbsp;&nbsp;&nbsp;&nbsp;")
                    .Append(WebUtility.HtmlEncode(pinnedItem.Description ?? string.Empty)).Append("</font></tr>");

                string note = GetNote(pinnedItem, storageArea);
                if (!string.IsNullOrEmpty(note))
                {
                    body.Append("<tr height=25>&nbsp;&nbsp;&nbsp;&nbsp;<img src='").Append(notePicture).Append("' height=15 width=15>");
                    body.Append("<font face=\"").Append(fontFamily).Append("\" color=\"").Append(htmlNamedColorValue).Append("\" size=\"2\">&nbsp;&nbsp;<b>Note:</b>&nbsp;")
                        .Append(WebUtility.HtmlEncode(note)).Append("</font></tr>");
                }
                body.Append("</table>");
            }
            return body.ToString();
        }

        /// <summary>
        /// Turns the XML/HTML escapes of a text (e.g. "&amp;amp;" in a link read from XML) back into characters.
        /// </summary>
        /// <param name="value">The escaped text.</param>
        /// <param name="defaultValue">The text to return when value is null or empty.</param>
        /// <returns>The unescaped text.</returns>
        public static string UnEscape(string value, string defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return WebUtility.HtmlDecode(value);
        }

        /// <summary>
        /// Gets the whole note of a pin from the storage area, its preview when the area has none.
        /// </summary>
        private static string GetNote(PinnedItem pinnedItem, UserStorageArea storageArea)
        {
            Guid pinId;
            if (storageArea != null && Guid.TryParse(pinnedItem.PinId, out pinId))
            {
                string note = storageArea.GetNote(pinId);
                if (!string.IsNullOrEmpty(note))
                {
                    return note;
                }
            }
            return pinnedItem.NotesPreview;
        }
    }
}
