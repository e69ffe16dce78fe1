using System;

namespace Telbeno.Zalsatia.ExceptionHandler
{
    /// <summary>
    /// A failure of the research service (or of the client talking to it), with a message fit for the user.
    /// </summary>
    [Serializable]
    public class TelbenoServiceException : Exception
    {
        /// <summary>
        /// Creates the exception with a message.
        /// </summary>
        /// <param name="message">The message for the user.</param>
        public TelbenoServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates the exception with a message and the failure that caused it.
        /// </summary>
        /// <param name="message">The message for the user.</param>
        /// <param name="innerException">The cause.</param>
        public TelbenoServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
