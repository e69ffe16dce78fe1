namespace Telbeno.Zalsatia.Ribbon
{
    using System.Windows.Threading;

    /// <summary>
    /// The dispatcher of the Office UI thread, on which the document tool jobs queue their work.
    /// </summary>
    public static class UIThreadSynchronization
    {
        /// <summary>
        /// Gets or sets the dispatcher of the UI thread; set by the first job that runs.
        /// </summary>
        public static Dispatcher Dispatcher { get; set; }
    }
}
