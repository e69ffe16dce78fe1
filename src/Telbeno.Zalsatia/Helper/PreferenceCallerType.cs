namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// Where the preference form was opened from; decides the page it opens on.
    /// </summary>
    public enum PreferenceCallerType
    {
        /// <summary>The ribbon (or the Outlook 2007 toolbar).</summary>
        Ribbon,
        /// <summary>The cite template preferences of the research pane.</summary>
        RHP_CiteTemplatePreference,
        /// <summary>The practice advice preferences of the research pane.</summary>
        RHP_LPAPreference
    }
}
