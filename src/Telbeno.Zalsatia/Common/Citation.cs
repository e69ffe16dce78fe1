using System;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The Shepard's signal of a citation (the treatment the cited document received).
    /// </summary>
    public enum ShepardSignal
    {
        /// <summary>No signal.</summary>
        None = 0,
        /// <summary>Warning: negative treatment.</summary>
        Warning = 1,
        /// <summary>Questioned validity.</summary>
        Questioned = 2,
        /// <summary>Caution: possible negative treatment.</summary>
        Caution = 3,
        /// <summary>Positive treatment.</summary>
        Positive = 4,
        /// <summary>Neutral analysis.</summary>
        Neutral = 5,
        /// <summary>Citing references only.</summary>
        CitingReferences = 6
    }

    /// <summary>
    /// A citation found in a document or pinned by the user: its text, the cited document and its signal.
    /// </summary>
    public interface ICitation
    {
        /// <summary>
        /// Gets the citation as written, e.g. "347 U.S. 483".
        /// </summary>
        string CitationText { get; }

        /// <summary>
        /// Gets the name of the cited document, e.g. "Brown v. Board of Education".
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the Shepard's signal the citation had when it was found or pinned.
        /// </summary>
        ShepardSignal Signal { get; }

        /// <summary>
        /// Gets the current signal (as a ShepardSignal number) when it changed since.
        /// </summary>
        int NewSignal { get; }

        /// <summary>
        /// Gets whether the signal changed since the citation was found or pinned.
        /// </summary>
        bool HasChanged { get; }

        /// <summary>
        /// Gets the permanent link of the cited document.
        /// </summary>
        Uri CitationPermaUrl { get; }

        /// <summary>
        /// Gets the public link of the cited document, null when it has none.
        /// </summary>
        Uri CitationPublicUrl { get; }

        /// <summary>
        /// Gets the link that delivers the cited document's full text.
        /// </summary>
        Uri CitationDeliveryUrl { get; }
    }

    /// <summary>
    /// A citation as the research service returns it.
    /// </summary>
    public class Citation : ICitation
    {
        /// <summary>
        /// Gets or sets the citation as written.
        /// </summary>
        public string CitationText { get; set; }

        /// <summary>
        /// Gets or sets the name of the cited document.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the signal the citation had when it was found or pinned.
        /// </summary>
        public ShepardSignal Signal { get; set; }

        /// <summary>
        /// Gets or sets the current signal number when it changed since.
        /// </summary>
        public int NewSignal { get; set; }

        /// <summary>
        /// Gets whether the current signal differs from the one the citation had.
        /// </summary>
        public bool HasChanged
        {
            get { return NewSignal != (int)ShepardSignal.None && NewSignal != (int)Signal; }
        }

        /// <summary>
        /// Gets or sets the permanent link of the cited document.
        /// </summary>
        public Uri CitationPermaUrl { get; set; }

        /// <summary>
        /// Gets or sets the public link of the cited document.
        /// </summary>
        public Uri CitationPublicUrl { get; set; }

        /// <summary>
        /// Gets or sets the link that delivers the cited document's full text.
        /// </summary>
        public Uri CitationDeliveryUrl { get; set; }
    }
}
