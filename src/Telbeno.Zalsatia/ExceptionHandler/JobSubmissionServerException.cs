using System;

namespace Telbeno.Zalsatia.ExceptionHandler
{
    /// <summary>
    /// The research service refused or failed a submitted job (analysis, Shepardize, cited documents).
    /// </summary>
    [Serializable]
    public class JobSubmissionServerException : TelbenoServiceException
    {
        /// <summary>
        /// Creates the exception with the message the server gave and the failure that caused it.
        /// </summary>
        /// <param name="message">The message for the user.</param>
        /// <param name="innerException">The cause.</param>
        public JobSubmissionServerException(string message, Exception innerException)
            : base(message, innerException)
        {
            JobSubmissionServerExceptionMessage = message;
        }

        /// <summary>
        /// Gets the message of the server, shown to the user.
        /// </summary>
        public string JobSubmissionServerExceptionMessage { get; private set; }
    }
}
