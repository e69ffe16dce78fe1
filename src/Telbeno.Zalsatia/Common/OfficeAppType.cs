namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The Office application (and the name the instrumentation records for it) a job runs in.
    /// The several Outlook spellings are the names the different instrumentation streams use.
    /// </summary>
    public enum OfficeAppType
    {
        /// <summary>Outlook.</summary>
        Outlook,
        /// <summary>Outlook, lower-case instrumentation name.</summary>
        outlook,
        /// <summary>Outlook, upper-case instrumentation name.</summary>
        OUTLOOK,
        /// <summary>Outlook seen through the automation object (LmoAPI).</summary>
        OutlookApp,
        /// <summary>An Outlook message (mail body editor).</summary>
        OutlookMessage,
        /// <summary>Word.</summary>
        Word
    }
}
