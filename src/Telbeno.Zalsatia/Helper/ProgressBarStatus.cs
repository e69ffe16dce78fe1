namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The state of the progress bar shared by a job and its progress form: whether a progress form is
    /// showing, and the error message a job leaves to be shown once the form has closed.
    /// </summary>
    public static class ProgressBarStatus
    {
        private static volatile bool m_isShowing;
        private static string m_progressMessageText = string.Empty;

        /// <summary>
        /// Gets or sets whether a progress form is showing.
        /// </summary>
        public static bool IsShowing
        {
            get { return m_isShowing; }
            set { m_isShowing = value; }
        }

        /// <summary>
        /// Gets or sets the message to show when the progress form has closed (never null).
        /// </summary>
        public static string ProgressMessageText
        {
            get { return m_progressMessageText; }
            set { m_progressMessageText = value ?? string.Empty; }
        }
    }
}
