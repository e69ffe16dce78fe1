namespace Telbeno.Zalsatia.Ribbon
{
    using System.Threading;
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

        /// <summary>
        /// Runs what is queued on this thread's dispatcher, as the host's message loop does (nothing without a dispatcher).
        /// </summary>
        public static void RunQueued()
        {
            Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (dispatcher != null)
            {
                var frame = new DispatcherFrame();
                dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f => { ((DispatcherFrame)f).Continue = false; return null; }), frame);
                Dispatcher.PushFrame(frame);
            }
        }
    }
}
