namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// A document the user pinned to a mail: embedded as a link or attached when the mail is sent.
    /// </summary>
    public class PinnedItem
    {
        /// <summary>
        /// Gets or sets the pin's id (a Guid in text form).
        /// </summary>
        public string PinId { get; set; }

        /// <summary>
        /// Gets or sets the title of the pinned document.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of the pinned document.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the start of the user's note (the whole note is kept in the user storage area).
        /// </summary>
        public string NotesPreview { get; set; }

        /// <summary>
        /// Gets or sets the citation of the pinned document.
        /// </summary>
        public ICitation Citation { get; set; }
    }
}
