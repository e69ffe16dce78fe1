/*
 * Exposes document-tools operations to Office through COM: checking whether the tools are enabled,
 * removing analysis results from a Word document, writing a trace log, fetching cited documents
 * and citations, and recording instrumentation. Instrumentation calls are only queued on the
 * calling thread's dispatcher, and private handlers do the work later, so callers return at once.
 * Most methods catch exceptions and write them to AddInTrace instead of throwing. UndoAnalysis
 * finds the window through OfficeWindowManager.Current, but IsBackgroundToggledOn uses the Manager
 * property, which has to be assigned before that call.
 */
using System.Globalization;
using System.Text;

namespace Telbeno.Zalsatia.Outlook
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Telbeno.Zalsatia.Client;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Diagnostics;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Microsoft.Office.Interop.Word;

    /// <summary>
    /// Class which exposes the methods available to office COM infrastructure to call from.
    /// </summary>
    [ComVisible(true)]
    public class LmoAPI : ILmoAPI
    {
        //Delegate variable to call the task method asynchronously.
        private delegate void InstrumentLogDelegate(string functionality, string category, string moreInfo);
        private delegate void InstrumentErrorDelegate(string functionality, string errormessage, string stacktrace);
        /// <summary>
        /// Only IsBackgroundToggledOn reads this; if it is unassigned, that call hits a
        /// NullReferenceException, which its catch turns into false.
        /// </summary>
        public OfficeWindowManager Manager { get; set;}

        #region ILmoAPI Members

        /// <summary>
        /// Method to check whether the document tools feature of the plugin is enabled
        /// </summary>
        /// <returns>true if document tools are enabled, false otherwise</returns>
        public bool IsDocumentToolEnabled()
        {
            // Starts false, so a failed check or a caught exception both report the tools as
            // disabled.
            bool toolsEnabled = false;
            try
            {
                // Both conditions must hold, and because && short-circuits, the entitlement value
                // is read only after ValidateAndOpenForms succeeds.
                if (Facade.ValidateAndOpenForms() &&
                    Preferences.Current.TelbenoUserEntitlementValue.Contains("doctools"))
                {
                    toolsEnabled = true;
                }
            }
            catch (SystemException ex)
            {
                // Only SystemException is caught here; any other exception type propagates to the
                // COM caller.
                AddInTrace.WriteException(ex);
            }

            return toolsEnabled;
        }

        /// <summary>
        /// Removes the analysis results from the current document.
        /// </summary>
        /// <param name="document">Current Word document.</param>
        public void UndoAnalysis(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            // The user's selection is saved before the undo calls so that it can be put back
            // afterwards by offsets.
            Range previousSelection = null;
            if (document.Application.Selection != null)
            {
                previousSelection = document.Application.Selection.Range;
            }

            IOfficeWindow officeWindow = OfficeWindowManager.Current.GetOfficeWindow(document.ActiveWindow);
            if (officeWindow != null)
            {
                //Starting WaitCursor to inform user about the processing
                officeWindow.ShowWaitCursor();
                // The four notifier undo calls run in this order, and each clears one kind of
                // result from the window.
                officeWindow.Notifier.UndoAnalyze();
                officeWindow.Notifier.UndoShowCitedCases();
                officeWindow.Notifier.UndoShepardize();
                officeWindow.Notifier.UndoAnalyzeEntities();

                // If background analysis was on, it is switched off and the analyze button is
                // invalidated so the ribbon asks for its state again.
                if (officeWindow.IsBackgroundClicked)
                {
                    officeWindow.IsBackgroundClicked = false;
                    Globals.OutlookAddIn.Ribbon.Invalidate("btnAnalyze");
                }

            }

            if (previousSelection != null)
            {
                // The selection is restored from the saved Start and End character offsets, not by
                // reusing the Range object.
                document.Application.Selection.SetRange(previousSelection.Start, previousSelection.End);
            }

            if (officeWindow != null)
            {
                // The normal cursor is restored only when a window was found, which matches the
                // case where the wait cursor was shown.
                officeWindow.ShowNormalCursor();
            }
        }

        /// <summary>
        /// Writes a small amount of trace to the document tools log file when tracing is enabled.
        /// </summary>
        public void LogDocumentToolsException(int logId, string category, string message)
        {
            try
            {
                // Convert.ToBoolean gives false for null and throws FormatException for text other
                // than "True" or "False"; that exception is a SystemException, so it is caught
                // below and nothing is logged.
                bool traceDTLog = Convert.ToBoolean(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnableTrace"), CultureInfo.CurrentCulture);
                if (traceDTLog)
                {
                    // Each entry is one line, for example "LogId:7 |<time> |Category: Save
                    // |Message: text", with the time in dd-MMM-yy:h:mm tt form.
                    StringBuilder logBuilder = new StringBuilder();
                    logBuilder.Append("LogId:" + logId);
                    logBuilder.Append(" |" + DateTime.Now.ToString("dd-MMM-yy:h:mm tt", CultureInfo.CurrentCulture));
                    logBuilder.Append(" |Category: " + category);
                    logBuilder.AppendLine(" |Message: " + message);
                    // The second argument true opens the file in append mode; the path is plain
                    // concatenation, so the user folder path must already end with a separator.
                    using (StreamWriter file = new StreamWriter(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "LMODTLog.txt", true))
                    {
                        file.Write(logBuilder.ToString());
                        file.Flush();
                    }
                }
            }

            catch (SystemException ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public Dictionary<string, string> GetCitedDocuments(Dictionary<string, string> citesearchTerms)
        {
            // A null input returns null, whereas an empty input returns an empty dictionary.
            if (citesearchTerms == null)
            {
                AddInTrace.WriteLine("CHECKQUOTES :GetCitedDocuments Called with searchterms as null");
                return null;
            }
            
            AddInTrace.WriteLine("CHECKQUOTES :GetCitedDocuments Called and searchterms passed =" + citesearchTerms.Count.ToString(CultureInfo.CurrentCulture));
            Dictionary<string, string> citesOutput = new Dictionary<string, string>();
            if (citesearchTerms.Count == 0)
            {
                return citesOutput;
            }

            // This is read outside the try block, so an exception from the configuration lookup
            // reaches the caller.
            string getdocumentUrlTemplate = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("getDocumentUrlTemplate").Trim();

            try
            {
                // If validation fails, the empty dictionary created above is returned.
                if (Facade.ValidateAndOpenForms())
                {
                    if (!String.IsNullOrEmpty(getdocumentUrlTemplate))
                    {
                        citesOutput = Facade.GetCitedDocuments(citesearchTerms);
                    }
                    else
                    {
                        // With no URL template, no service call is made and each search term key
                        // is mapped to an empty string.
                        AddInTrace.WriteLine("CHECKQUOTES :VCM RETURNED EMPTY URI");

                        foreach (var item in citesearchTerms)
                        {
                            if (String.IsNullOrEmpty(getdocumentUrlTemplate))
                            {
                                citesOutput.Add(item.Key, "");
                            }
                        }
                    }

                    // A null result from the service is replaced with every input key mapped to an
                    // empty string, so callers get one entry per term.
                    if (citesOutput == null)
                    {
                        AddInTrace.WriteLine("CHECKQUOTES : Service returned null");
                        citesOutput = citesearchTerms.ToDictionary(key => key.Key, value => "");
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception, citesOutput keeps whatever it held before, usually the empty
                // dictionary.
                AddInTrace.WriteException(ex);
            }

            if (citesOutput != null)
            {
                AddInTrace.WriteLine("CHECKQUOTES :GetCitedDocuments returning and documents returned =" + citesOutput.Count.ToString(CultureInfo.CurrentCulture));
            }

            return citesOutput;
        }

        public Dictionary<string, string> GetCitations(Dictionary<string, string> searchTerms)
        {
            // Unlike GetCitedDocuments, a null input here gives an empty dictionary rather than
            // null, and the service is skipped.
            if (searchTerms == null || searchTerms.Keys.Count == 0)
            {
                return new Dictionary<string, string>();
            }
            
            return Services.CitationServiceClient.Instance.GetCitations(searchTerms);
        }

        public void InstrumentLog(string functionality, string category, string details)
        {
            try
            {
                var instrumentLogWorker = new InstrumentLogDelegate(InstrumentLogHandler);
                // BeginInvoke queues the handler on the dispatcher of the calling thread and
                // returns immediately, so the handler runs only when that dispatcher processes its
                // queue.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, instrumentLogWorker, functionality, category, details);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void InstrumentError(string functionality, string errorMessage, string stackTrace)
        {
            try
            {
                var instrumentErrorWorker = new InstrumentErrorDelegate(InstrumentErrorHandler);
                // This queues work the same way as InstrumentLog; the catch covers only failures
                // while queuing, and InstrumentErrorHandler catches its own failures.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, instrumentErrorWorker, functionality, errorMessage, stackTrace);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Task method which is called asynchronosuly to log error instrumentation.
        /// </summary>
        /// <param name="functionality">Current LMO Functioanlity</param>
        /// <param name="errorMessage">Exception error message</param>
        /// <param name="stackTrace">Excpetion stack Trace</param>
        private void InstrumentErrorHandler(string functionality, string errorMessage, string stackTrace)
        {
            try
            {
                // Use the singleton instrumentation instance to call the internal InstrumentError method.
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(functionality, errorMessage, stackTrace, Enum.GetName(typeof(OfficeAppType), OfficeAppType.OutlookApp)));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #endregion

	    public bool IsBackgroundToggledOn(Document document)
	    {
		    var isBackgroundToggledOn = false;
		    // A null document gives false before the window manager is consulted.
		    if (document == null) return false;

		    try
            {
                // This uses the instance Manager, not OfficeWindowManager.Current, and passes true
                // as the second argument.
                var officeWindow = Manager.GetOfficeWindow(document.ActiveWindow, true);
                if (officeWindow != null) isBackgroundToggledOn = officeWindow.IsBackgroundClicked;
            }
            catch (Exception)
            {
                // Only a fixed message is traced here and the exception details are dropped; the
                // caller sees false.
                AddInTrace.WriteLine("Exception occured while extracting IsBackgroundClicked");
                return false;
            }
		    return isBackgroundToggledOn;
		}

        /// <summary>
        /// Task method which is called asynchronosuly to log instrumentation.
        /// </summary>
        /// <param name="functionality">Current functionality</param>
        /// <param name="category">Current category</param>
        /// <param name="details">more Info</param>
        private void InstrumentLogHandler(string functionality, string category, string details)
        {
            try
            {
                // Use the singleton instrumentation instance to call the internal InstrumentLog method.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(functionality, category, Enum.GetName(typeof(OfficeAppType), OfficeAppType.OutlookApp), details));
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
