using System;
using System.Globalization;

namespace Telbeno.Zalsatia.Logger
{
    /// <summary>
    /// Writes the add-in's trace messages through System.Diagnostics.Trace, so every listener the add-in
    /// registers (e.g. the OutlookLog.txt listener of ThisAddIn.EnableTracing) receives them.
    /// </summary>
    public static class AddInTrace
    {
        /// <summary>
        /// Writes an informational line.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public static void WriteLine(string message)
        {
            Write("INFO", message);
        }

        /// <summary>
        /// Writes an informational message (same level as WriteLine).
        /// </summary>
        /// <param name="message">The message to write.</param>
        public static void WriteInfo(string message)
        {
            Write("INFO", message);
        }

        /// <summary>
        /// Writes an error message.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public static void WriteError(string message)
        {
            Write("ERROR", message);
        }

        /// <summary>
        /// Writes an exception: its type, message, stack trace and inner exceptions.
        /// </summary>
        /// <param name="exception">The exception to write.</param>
        public static void WriteException(Exception exception)
        {
            WriteException(exception, null);
        }

        /// <summary>
        /// Writes an exception preceded by a context message.
        /// </summary>
        /// <param name="exception">The exception to write.</param>
        /// <param name="message">Context of the exception, may be null or blank.</param>
        public static void WriteException(Exception exception, string message)
        {
            if (exception == null)
            {
                return;
            }

            string text = string.IsNullOrWhiteSpace(message) ? string.Empty : message.Trim() + " ";
            Exception current = exception;
            while (current != null)
            {
                text += current.GetType().FullName + ": " + current.Message + Environment.NewLine + current.StackTrace;
                current = current.InnerException;
                if (current != null)
                {
                    text += Environment.NewLine + "Inner exception: ";
                }
            }

            Write("EXCEPTION", text);
        }

        /// <summary>
        /// Writes one trace record with a time stamp and its level.
        /// </summary>
        private static void Write(string level, string message)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
            System.Diagnostics.Trace.WriteLine(line, "Telbeno");
        }
    }
}
