namespace Telbeno.Zalsatia.ClientProxy
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Telbeno.Zalsatia.Client;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Ribbon;

    /// <summary>
    /// The research results of one window: the citations (with names, signals and documents) and entities the
    /// document tools found, and where the analysis marked the document.
    /// </summary>
    public class Context
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Context"/> class.
        /// </summary>
        public Context()
        {
            RangeOffsets = new List<int>();
            Citations = new List<DTCitations>();
            Entities = new List<DocumentEntity>();
            SignalPositions = new List<int>();
            Hyperlinks = new List<Microsoft.Office.Interop.Word.Hyperlink>();
        }

        /// <summary>Gets the document positions the analysed ranges start at.</summary>
        public List<int> RangeOffsets { get; private set; }

        /// <summary>Gets the citations found, in document order.</summary>
        public List<DTCitations> Citations { get; private set; }

        /// <summary>Gets the entities found, in document order.</summary>
        public List<DocumentEntity> Entities { get; private set; }

        /// <summary>Gets the document positions of the Shepard's signals the analysis inserted.</summary>
        public List<int> SignalPositions { get; private set; }

        /// <summary>Gets the links to the cited documents the analysis added.</summary>
        public List<Microsoft.Office.Interop.Word.Hyperlink> Hyperlinks { get; private set; }

        /// <summary>Gets the number of citations whose document the research service knows.</summary>
        public int CitationCount
        {
            // Only citations with IsFound are counted, not every citation found.
            get { return Citations.Count(c => c.IsFound); }
        }

        /// <summary>
        /// Makes the citation of a pinned item or a list from a found citation.
        /// </summary>
        /// <param name="citation">The found citation.</param>
        /// <returns>The citation with its addresses.</returns>
        public static ICitation ToCitation(DTCitations citation)
        {
            if (citation == null)
            {
                return null;
            }

            // new Uri accepts only an absolute URL; anything else throws UriFormatException.
            Uri documentUrl = string.IsNullOrEmpty(citation.DocumentUrl) ? null : new Uri(citation.DocumentUrl);
            // The cite is escaped so it can sit in the query string. It prefers the normalized
            // form, then the raw text, then empty.
            string cite = Uri.EscapeDataString(citation.NormalizedCitation ?? citation.CitationText ?? string.Empty);
            // Name falls back to the citation text. The perma and public URLs are the same, and
            // the delivery URL exists only when there is a document URL.
            return new Citation
            {
                CitationText = citation.CitationText,
                Name = string.IsNullOrEmpty(citation.CaseName) ? citation.CitationText : citation.CaseName,
                Signal = (ShepardSignal)citation.Signal,
                NewSignal = citation.Signal,
                CitationPermaUrl = documentUrl,
                CitationPublicUrl = documentUrl,
                CitationDeliveryUrl = documentUrl == null ? null : new Uri(ResearchServiceClient.Absolute("delivery?cite=" + cite))
            };
        }

        /// <summary>
        /// Starts a new analysis of the ranges given: forgets the citations and entities of the last one.
        /// </summary>
        /// <param name="rangeOffsets">The document positions the analysed ranges start at.</param>
        public void InitCitationRangeOffsets(IEnumerable<int> rangeOffsets)
        {
            // ToList copies the offsets, so later changes to the caller's sequence don't reach
            // this one. Signals and links are not cleared here.
            RangeOffsets = rangeOffsets == null ? new List<int>() : rangeOffsets.ToList();
            Citations.Clear();
            Entities.Clear();
        }

        /// <summary>
        /// Sets the citations found, in document order.
        /// </summary>
        /// <param name="citations">The citations.</param>
        public void SetCitations(IEnumerable<DTCitations> citations)
        {
            // OrderBy is stable: citations with the same Start keep their given order.
            Citations = citations == null ? new List<DTCitations>() : citations.OrderBy(c => c.Start).ToList();
        }

        /// <summary>
        /// Forgets the citations and their signals (after they were taken off the document).
        /// </summary>
        public void ClearCitations()
        {
            // Only the lists are emptied; the signals and links must already be off the document.
            Citations.Clear();
            SignalPositions.Clear();
            Hyperlinks.Clear();
        }

        /// <summary>
        /// Gets the citation at a position of the list of known cited documents.
        /// </summary>
        /// <param name="index">The 0-based position.</param>
        /// <returns>The citation, or null.</returns>
        public ICitation GetCitation(int index)
        {
            // The index counts known citations only. A negative or too-large index gives null.
            return ToCitation(Citations.Where(c => c.IsFound).ElementAtOrDefault(index));
        }

        /// <summary>
        /// Summarizes the results.
        /// </summary>
        /// <returns>The numbers of citations and entities.</returns>
        public override string ToString()
        {
            // Invariant culture keeps the trace text the same on every locale.
            return string.Format(CultureInfo.InvariantCulture, "{0} citations ({1} known), {2} entities", Citations.Count, CitationCount, Entities.Count);
        }
    }

    /// <summary>
    /// An entity (court, judge, company, legal term ...) named in a document.
    /// </summary>
    public class DocumentEntity
    {
        /// <summary>Gets or sets the entity as written.</summary>
        public string Text { get; set; }

        /// <summary>Gets or sets the kind of entity.</summary>
        public string Kind { get; set; }

        /// <summary>Gets or sets the document position of the entity.</summary>
        public int Start { get; set; }

        /// <summary>Gets or sets the number of characters of the entity.</summary>
        public int Length { get; set; }
    }

    /// <summary>
    /// A range of the document the analysis coloured, with its colour before.
    /// </summary>
    public class AnalyzedRange
    {
        /// <summary>Gets or sets the start of the range.</summary>
        public int Start { get; set; }

        /// <summary>Gets or sets the end of the range.</summary>
        public int End { get; set; }

        /// <summary>Gets or sets the font colour before the analysis.</summary>
        public Microsoft.Office.Interop.Word.WdColor OriginalColor { get; set; }
    }

    /// <summary>
    /// The arguments of an analysis: its results and whether the document tools found the citations.
    /// </summary>
    public class AnalyzeEventArgs : EventArgs
    {
        /// <summary>Gets or sets the results; null when there was nothing to analyse.</summary>
        public Context Context { get; set; }

        /// <summary>Gets or sets a value indicating whether the citations came from the document tools.</summary>
        public bool IsDTCitation { get; set; }
    }

    /// <summary>
    /// Holds the query of the running analysis: the citations and entities it asks the research service about.
    /// </summary>
    public static class DakotaServiceClient
    {
        /// <summary>
        /// Gets or sets the query: one normalized citation a line.
        /// </summary>
        public static string CitationsAndEntities { get; set; }
    }
}
