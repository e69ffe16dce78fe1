namespace Telbeno.Zalsatia.Ribbon
{
    using System;

    /// <summary>
    /// A citation that the document tools found in the text of a document, with what the research service knows of it.
    /// </summary>
    [Serializable]
    public class DTCitations
    {
        /// <summary>
        /// Gets or sets the citation as it is written in the document (e.g. "347 U.S. 483").
        /// </summary>
        public string CitationText { get; set; }

        /// <summary>
        /// Gets or sets the normalized citation the research service uses as its key.
        /// </summary>
        public string NormalizedCitation { get; set; }

        /// <summary>
        /// Gets or sets the character position of the citation in the document.
        /// </summary>
        public int Start { get; set; }

        /// <summary>
        /// Gets or sets the number of characters of the citation.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Gets the character position just after the citation.
        /// </summary>
        public int End
        {
            get { return Start + Length; }
        }

        /// <summary>
        /// Gets or sets the name of the cited case, empty when the service does not know the citation.
        /// </summary>
        public string CaseName { get; set; }

        /// <summary>
        /// Gets or sets the Shepard's signal code (0 none, 1 positive, 2 neutral, 3 caution, 4 questioned, 5 warning).
        /// </summary>
        public int Signal { get; set; }

        /// <summary>
        /// Gets or sets the Shepard's signal name.
        /// </summary>
        public string SignalName { get; set; }

        /// <summary>
        /// Gets or sets the address of the full text of the cited document.
        /// </summary>
        public string DocumentUrl { get; set; }

        /// <summary>
        /// Gets a value indicating whether the research service knows the cited document.
        /// </summary>
        public bool IsFound
        {
            get { return !string.IsNullOrEmpty(DocumentUrl); }
        }

        /// <summary>
        /// Returns the citation and its case name.
        /// </summary>
        /// <returns>A readable form of the citation.</returns>
        public override string ToString()
        {
            return string.IsNullOrEmpty(CaseName) ? CitationText : CaseName + ", " + CitationText;
        }
    }
}
