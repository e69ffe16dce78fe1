namespace Telbeno.Zalsatia.Client
{
    using System.ComponentModel;

    /// <summary>
    /// Creates and clears the background workers of the ribbon.
    /// </summary>
    public static class AsyncUtilities
    {
        /// <summary>
        /// Creates a worker that reports progress and can be cancelled, clearing the one given first.
        /// </summary>
        /// <param name="worker">The worker variable.</param>
        public static void CreateNewBackgroundWorker(ref BackgroundWorker worker)
        {
            ClearBackgroundWorker(ref worker);
            worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        }

        /// <summary>
        /// Cancels and disposes a worker and clears the variable.
        /// </summary>
        /// <param name="worker">The worker variable.</param>
        public static void ClearBackgroundWorker(ref BackgroundWorker worker)
        {
            if (worker == null)
            {
                return;
            }

            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }

            worker.Dispose();
            worker = null;
        }
    }
}
