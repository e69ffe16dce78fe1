using System;
using Telbeno.Zalsatia.Common;

namespace Telbeno.Zalsatia.Helper.ViewModels
{
    /// <summary>
    /// The state a progress form shows: the text of the step the running job is at.
    /// The job calls UpdateProgress; the form listens to ProgressChanged.
    /// </summary>
    public class ProgressFormViewModel
    {
        private string m_progressText = string.Empty;

        /// <summary>
        /// Raised when the job reaches a new step.
        /// </summary>
        public event EventHandler ProgressChanged;

        /// <summary>
        /// Gets the text of the current step.
        /// </summary>
        public string ProgressText
        {
            get { return m_progressText; }
        }

        /// <summary>
        /// Moves the progress to a step.
        /// </summary>
        /// <param name="resourceName">The resource name of the step's text, e.g. "PreparingDoc".</param>
        public void UpdateProgress(string resourceName)
        {
            m_progressText = CommonFunctions.GetFromResource(resourceName);
            EventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
