namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The category of a usage record written through Instrumentation.
    /// </summary>
    public enum InstrumentationCategory
    {
        /// <summary>WordRake accept and go to next.</summary>
        AcceptGotoNext,
        /// <summary>Document QA error.</summary>
        DocQAError,
        /// <summary>A suggestion was selected.</summary>
        IsSelected,
        /// <summary>PDF conversion.</summary>
        PDFconversion,
        /// <summary>WordRake reject all.</summary>
        RejectAll,
        /// <summary>WordRake reject and go to next.</summary>
        RejectGotoNext,
        /// <summary>Show cited cases job.</summary>
        ShowCitedCasesJob,
        /// <summary>Search and open (research pane).</summary>
        SO,
        /// <summary>General usage.</summary>
        Usage,
        /// <summary>WordRake run.</summary>
        WORD_RAKE,
        /// <summary>WordRake reject.</summary>
        WORD_REJECT,
        /// <summary>WordRake accept dialog.</summary>
        WordRakeAcceptDialog
    }

    /// <summary>
    /// The functionality a usage record is about.
    /// </summary>
    public enum InstrumentationFunctionality
    {
        /// <summary>WordRake accept all.</summary>
        AcceptAllClick,
        /// <summary>WordRake accept and go to next.</summary>
        AcceptGotoNextClick,
        /// <summary>Active matters.</summary>
        ActiveMatters,
        /// <summary>Background analysis.</summary>
        Analyze,
        /// <summary>Document metrics.</summary>
        Create_Document_Metrics,
        /// <summary>Document metrics.</summary>
        CreateDocumentMetrics,
        /// <summary>Cite template preferences opened.</summary>
        CTP_PREFERENCE_OPEN,
        /// <summary>Document QA.</summary>
        DocumentQA,
        /// <summary>Help.</summary>
        Help,
        /// <summary>PDF content inserted.</summary>
        InsertPdfContent,
        /// <summary>Work folders opened.</summary>
        LOGO_WORKFOLDERS,
        /// <summary>Practice advice.</summary>
        LPA,
        /// <summary>Practice advice preferences opened.</summary>
        LPA_PREFERENCE_OPEN,
        /// <summary>Open format (PDF convert).</summary>
        OpenFormat,
        /// <summary>Pinned items button.</summary>
        PinnedItemsButtonClick,
        /// <summary>Preferences.</summary>
        Preferences,
        /// <summary>WordRake reject all.</summary>
        RejectAllClick,
        /// <summary>WordRake reject.</summary>
        RejectClick,
        /// <summary>WordRake reject and go to next.</summary>
        RejectGotoNextClick,
        /// <summary>Research browser.</summary>
        ResearchBrowser,
        /// <summary>Research with Telbeno (context menu).</summary>
        ResearchwithTelbeno,
        /// <summary>Research pane opened.</summary>
        RHP_OPEN,
        /// <summary>Shepardize.</summary>
        Shepardize,
        /// <summary>Shepardize of a Word range.</summary>
        ShepardizeWord,
        /// <summary>Show cited cases job.</summary>
        ShowCitedCasesJob,
        /// <summary>Show pane.</summary>
        ShowPane,
        /// <summary>Suggest.</summary>
        Suggest
    }

    /// <summary>
    /// The category of an error record written through Instrumentation.
    /// </summary>
    public enum ErrorCategory
    {
        /// <summary>A caught exception.</summary>
        Caught,
        /// <summary>File input/output.</summary>
        FileIO,
        /// <summary>A functionality failed.</summary>
        Functionality,
        /// <summary>Internal error of the research service.</summary>
        LmoServiceInternalError,
        /// <summary>An operational error.</summary>
        Operational,
        /// <summary>Pinned items button.</summary>
        PinnedItemsButtonClick
    }
}
