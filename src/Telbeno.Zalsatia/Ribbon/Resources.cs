namespace Telbeno.Zalsatia.Ribbon
{
    /// <summary>
    /// The user messages and captions of the ribbon.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Gets the message shown when no PDF attachment was chosen.
        /// </summary>
        public static string NoPdfSelected
        {
            // These are fixed English literals, not read from a resource file, so every culture
            // sees the same text.
            get { return "Please select at least one PDF attachment to convert."; }
        }

        /// <summary>
        /// Gets the message shown when the mail has no pinned items.
        /// </summary>
        public static string NoPinnedItemsFoundMsg
        {
            get { return "There are no pinned items for this message."; }
        }

        /// <summary>
        /// Gets the caption of the add-in's message boxes.
        /// </summary>
        public static string ZalsaRenCaption
        {
            get { return "Telbeno Zalsatia"; }
        }

        /// <summary>
        /// Gets the caption of the add-in's message boxes (older brand).
        /// </summary>
        public static string TelbenoNexisCaption
        {
            get { return "Telbeno Nexis"; }
        }
    }
}
