namespace Telbeno.Zalsatia.Ribbon.Helpers
{
    using Microsoft.Office.Core;

    /// <summary>
    /// Invalidates groups of ribbon controls so that Office asks their state again.
    /// </summary>
    public static class InvalidateRibbonButtons
    {
        /// <summary>
        /// The document tool buttons whose pressed state and label follow the analysis.
        /// </summary>
        private static readonly string[] m_backgroundButtons =
        {
            "btnAnalyze", "btnShepardize", "btnShowCitedCases", "btnShowCitedCasesForNonDT", "btnSuggest",
            "btnFindAll", "btnCompanies", "btnLawyers", "btnLegalTerms", "btnLinkShepSignals", "btnLawfirms",
            "btnJudges", "btnOrganizations", "btnAttorneys", "btnLegislationtitles", "btnUndoMarkup"
        };

        /// <summary>
        /// Invalidates the background (document tools) buttons.
        /// </summary>
        /// <param name="ribbon">The ribbon UI; nothing happens when it is not loaded yet.</param>
        public static void InvalidateBackgroundButtons(IRibbonUI ribbon)
        {
            if (ribbon == null)
            {
                return;
            }

            foreach (string controlId in m_backgroundButtons)
            {
                ribbon.InvalidateControl(controlId);
            }
        }
    }
}
