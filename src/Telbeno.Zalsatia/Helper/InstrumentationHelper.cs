using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// Builds the records the instrumentation writes, and measures how long a job takes.
    /// </summary>
    public static class InstrumentationHelper
    {
        private static readonly Stopwatch m_performanceWatch = new Stopwatch();

        /// <summary>
        /// Builds a usage record.
        /// </summary>
        /// <param name="functionality">The functionality used.</param>
        /// <param name="category">The category of the use, may be null.</param>
        /// <param name="officeApplication">The Office application.</param>
        /// <param name="details">More information, may be null.</param>
        /// <returns>The record: "Name:value" parts separated by '|'.</returns>
        public static string PrepareInstrumentationData(string functionality, string category, string officeApplication, string details)
        {
            return PrepareInstrumentationData(functionality, category, officeApplication, details, null, null, null, null);
        }

        /// <summary>
        /// Builds a usage record with the document figures and additional information of the job.
        /// </summary>
        /// <param name="functionality">The functionality used.</param>
        /// <param name="category">The category of the use, may be null.</param>
        /// <param name="officeApplication">The Office application.</param>
        /// <param name="details">More information, may be null.</param>
        /// <param name="documentLength">Length of the document worked on, may be null.</param>
        /// <param name="citationCount">Number of citations found, may be null.</param>
        /// <param name="elapsedTime">Time the job took, may be null.</param>
        /// <param name="additionalInformation">Additional information, e.g. an error message and session id, may be null.</param>
        /// <returns>The record: "Name:value" parts separated by '|'.</returns>
        public static string PrepareInstrumentationData(string functionality, string category, string officeApplication, string details,
                                                        string documentLength, string citationCount, string elapsedTime, string additionalInformation)
        {
            var parts = new List<string>();
            AddPart(parts, "Time", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            AddPart(parts, "Functionality", functionality);
            AddPart(parts, "Category", category);
            AddPart(parts, "Application", officeApplication);
            AddPart(parts, "Details", details);
            AddPart(parts, "DocumentLength", documentLength);
            AddPart(parts, "CitationCount", citationCount);
            AddPart(parts, "ElapsedTime", elapsedTime);
            AddPart(parts, "Info", additionalInformation);
            return string.Join("|", parts);
        }

        /// <summary>
        /// Builds an error record.
        /// </summary>
        /// <param name="errorCategory">The category of the error (or the functionality that failed).</param>
        /// <param name="errorMessage">The error message.</param>
        /// <param name="stackTrace">The stack trace, may be empty.</param>
        /// <param name="officeApplication">The Office application.</param>
        /// <returns>The record: "Name:value" parts separated by '|'.</returns>
        public static string PrepareFunctionalityErrorData(string errorCategory, string errorMessage, string stackTrace, string officeApplication)
        {
            var parts = new List<string>();
            AddPart(parts, "Time", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            AddPart(parts, "ErrorCategory", errorCategory);
            AddPart(parts, "Message", errorMessage);
            AddPart(parts, "Application", officeApplication);
            AddPart(parts, "StackTrace", stackTrace);
            return string.Join("|", parts);
        }

        /// <summary>
        /// Starts measuring the time of the job that begins.
        /// </summary>
        public static void SetPerformanceParameters()
        {
            m_performanceWatch.Reset();
            m_performanceWatch.Start();
        }

        /// <summary>
        /// Ends the measure started by SetPerformanceParameters: traces the time the job took and, when the
        /// ShowPerformanceDialog setting is true, shows it to the user.
        /// </summary>
        /// <param name="operation">The name of the job.</param>
        public static void ShowPerformanceMessage(string operation)
        {
            if (!m_performanceWatch.IsRunning)
            {
                return;
            }

            m_performanceWatch.Stop();
            string message = string.Format(CultureInfo.CurrentCulture, "{0} took {1:0.000} seconds.", operation, m_performanceWatch.Elapsed.TotalSeconds);
            AddInTrace.WriteLine("Performance: " + message);

            string showDialog = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ShowPerformanceDialog");
            if (string.Equals(showDialog, "true", StringComparison.OrdinalIgnoreCase))
            {
                DialogService.ShowDialog(message, CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Adds a "Name:value" part when the value is given; '|' in the value is escaped.
        /// </summary>
        private static void AddPart(List<string> parts, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                parts.Add(name + ":" + value.Replace("|", "/"));
            }
        }
    }
}
