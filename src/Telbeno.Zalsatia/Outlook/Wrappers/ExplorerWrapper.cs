using OutlookInterop = Microsoft.Office.Interop.Outlook;

namespace Telbeno.Zalsatia.Outlook.Wrappers
{
    /// <summary>
    /// The add-in's state of an Outlook explorer (main window): whether its Background and WordRake buttons are
    /// pressed for the mail shown in its reading pane.
    /// </summary>
    public class ExplorerWrapper
    {
        /// <summary>
        /// Wraps an explorer.
        /// </summary>
        /// <param name="explorer">The Outlook explorer.</param>
        public ExplorerWrapper(OutlookInterop.Explorer explorer)
        {
            // Only the reference is kept, and no explorer events are hooked. Both flags start
            // false and change only when other code sets them.
            Explorer = explorer;
        }

        /// <summary>
        /// Gets the wrapped explorer.
        /// </summary>
        public OutlookInterop.Explorer Explorer { get; private set; }

        /// <summary>
        /// Gets or sets whether the Background (analyze) button is pressed in the explorer.
        /// </summary>
        public bool IsBackgroundPressed { get; set; }

        /// <summary>
        /// Gets or sets whether the WordRake button is pressed in the explorer.
        /// </summary>
        public bool IsWordRakePressed { get; set; }
    }
}
