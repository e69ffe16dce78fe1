using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Helper.ViewModels;

namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// The modal progress window of a document job (analysis, cited documents, Shepard's signals). The job is queued
    /// on the UI thread's dispatcher before the window is shown; the window runs it once it shows, displays the steps
    /// the job reports through <see cref="ViewModel"/>, and closes when the job closes it or ends. Cancel asks the job
    /// to stop.
    /// </summary>
    public class ProgressForm : ProgressWindow
    {
        private bool m_workRun;

        /// <summary>
        /// Creates the progress window of a document operation.
        /// </summary>
        /// <param name="operation">The operation the job performs.</param>
        /// <param name="isUndo">Whether the job removes what the operation added.</param>
        public ProgressForm(DocumentOperation operation, bool isUndo)
            : base((isUndo ? "Undo " : string.Empty) + OperationName(operation), (isUndo ? "Undoing " : "Running ") + OperationName(operation) + "...")
        {
            Operation = operation;
            ViewModel = new ProgressFormViewModel();
            ViewModel.ProgressChanged += (sender, e) => ShowStep(ViewModel.ProgressText);
        }

        /// <summary>
        /// Gets the operation the job performs.
        /// </summary>
        public DocumentOperation Operation { get; private set; }

        /// <summary>
        /// Gets the view model the job reports its steps to.
        /// </summary>
        public ProgressFormViewModel ViewModel { get; private set; }

        /// <summary>
        /// Gets or sets whether the job completed with a result (set by the job; false when cancelled or failed).
        /// </summary>
        public bool ScreenResult { get; set; }

        /// <summary>
        /// Runs the queued job once the window shows, and closes the window when the job has ended without closing it.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BeginInvoke(new Action(() =>
            {
                RunQueuedWork();
                if (!IsDisposed && Visible)
                {
                    Close();
                }
            }));
        }

        /// <summary>
        /// Runs the job queued on the dispatcher when the host answered the window without showing it.
        /// </summary>
        protected override void RunWorkIfNotRun()
        {
            RunQueuedWork();
        }

        /// <summary>
        /// Runs the operations queued on this thread's dispatcher (the job), once.
        /// </summary>
        private void RunQueuedWork()
        {
            if (m_workRun)
            {
                return;
            }

            m_workRun = true;
            UIThreadSynchronization.RunQueued();
        }

        /// <summary>
        /// Shows the step the job reached.
        /// </summary>
        private void ShowStep(string step)
        {
            if (!string.IsNullOrEmpty(step))
            {
                StatusLabel.Text = step;
                StatusLabel.Refresh();
            }
        }

        /// <summary>
        /// Cancels the job and closes the window without a result.
        /// </summary>
        protected override void Cancel()
        {
            base.Cancel();
            ScreenResult = false;
            Close();
        }

        /// <summary>
        /// Gets the name an operation is shown with ("CitedCases" -> "Cited Cases").
        /// </summary>
        private static string OperationName(DocumentOperation operation)
        {
            return Regex.Replace(operation.ToString().Replace('_', ' '), "([a-z])([A-Z])", "$1 $2");
        }
    }
}
