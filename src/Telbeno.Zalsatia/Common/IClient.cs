namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// The Office add-in as the client framework (OfficeWindowManager, Notifier) sees it: what it asks of the
    /// host add-in and what it tells it.
    /// </summary>
    public interface IClient
    {
        /// <summary>
        /// Gets the Office application the add-in runs in.
        /// </summary>
        OfficeAppType AppType { get; }

        /// <summary>
        /// Gets the full version of the host application.
        /// </summary>
        string OfficeVersion { get; }

        /// <summary>
        /// Gets the host's active window (explorer or inspector), null when there is none.
        /// </summary>
        object ActiveWindow { get; }

        /// <summary>
        /// Tells the add-in the task pane was shown or hidden.
        /// </summary>
        /// <param name="isVisible">True when the pane is visible.</param>
        void PaneVisibilityChanged(bool isVisible);

        /// <summary>
        /// Tells the add-in the number of open task pane tabs changed.
        /// </summary>
        /// <param name="tabCount">The number of open tabs.</param>
        void OnTabCountChange(int tabCount);

        /// <summary>
        /// Tells the add-in the number of pinned items changed.
        /// </summary>
        void OnPinnedItemCountChange();

        /// <summary>
        /// Asks the add-in to embed the pinned items in the mail of a window.
        /// </summary>
        /// <param name="window">The inspector of the mail.</param>
        /// <param name="sendOption">The send option the user chose.</param>
        void EmbedPinnedItems(object window, string sendOption);
    }
}
