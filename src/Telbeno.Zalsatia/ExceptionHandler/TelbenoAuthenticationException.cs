using System;

namespace Telbeno.Zalsatia.ExceptionHandler
{
    /// <summary>
    /// The user is not signed in, or the session expired: the add-in signs the user out.
    /// </summary>
    [Serializable]
    public class TelbenoAuthenticationException : TelbenoServiceException
    {
        /// <summary>
        /// Creates the exception with the default message.
        /// </summary>
        public TelbenoAuthenticationException()
            : base("Your session has expired. Please sign in again.")
        {
        }

        /// <summary>
        /// Creates the exception with a message and the failure that caused it.
        /// </summary>
        /// <param name="message">The message for the user.</param>
        /// <param name="innerException">The cause.</param>
        public TelbenoAuthenticationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
