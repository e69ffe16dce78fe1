namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// The document tool operations a ribbon button can start on the mail body.
    /// </summary>
    public enum DocumentOperation
    {
        /// <summary>No operation chosen.</summary>
        UNDEFINED,

        /// <summary>Background analysis of the whole document (citations and entities).</summary>
        ANALYZE,

        /// <summary>Find all citations and entities.</summary>
        FIND_ALL,

        /// <summary>Find all citations and entities in the selection only.</summary>
        FIND_ALL_SELECTION,

        /// <summary>Highlight companies.</summary>
        COMPANIES,

        /// <summary>Highlight lawyers.</summary>
        LAWYERS,

        /// <summary>Highlight legal terms.</summary>
        LEGALTERMS,

        /// <summary>Link citations with their Shepard's signals.</summary>
        LINK_SHEPS_SIGNALS,

        /// <summary>Highlight defined terms.</summary>
        DEFINED_TERMS,

        /// <summary>Highlight precedents.</summary>
        PRECEDENTS,

        /// <summary>Highlight clauses.</summary>
        CLAUSES,

        /// <summary>Highlight law firms.</summary>
        LAWFIRMS,

        /// <summary>Highlight judges.</summary>
        JUDGES,

        /// <summary>Highlight organizations.</summary>
        ORGANIZATIONS,

        /// <summary>Highlight attorneys.</summary>
        ATTORNEYS,

        /// <summary>Highlight legislation titles.</summary>
        LEGISLATION_TITLES,

        /// <summary>Highlight generic forms.</summary>
        GENERIC_FORMS,

        /// <summary>Shepardize the document.</summary>
        Cite,

        /// <summary>Shepardize the selection.</summary>
        Selection_Cite,

        /// <summary>Get the cited documents of the document.</summary>
        CitedCases,

        /// <summary>Get the cited documents of the selection.</summary>
        CitedCasesAnalyze,

        /// <summary>Pull the citations of the document without links and signals.</summary>
        BasicPullCite,

        /// <summary>Pull the citations of the selection without links and signals.</summary>
        BasicPullCiteAnalyze,

        /// <summary>WordRake editing of the document.</summary>
        WordRake
    }
}
