/*
 * Runs the cited-cases analysis for a researcher window and converts a mail item's attachments
 * from PDF to Word. ShowCitedCases collects citations and builds a query string in the static
 * DakotaServiceClient.CitationsAndEntities. It then analyzes that query, runs the background
 * shepardize step, and either opens the first citation in the task pane or resets the ribbon and
 * warns that nothing was found. Exception flags set in its catch blocks are read in its finally
 * block to decide the outcome. Messages stored in ProgressBarStatus.ProgressMessageText while a
 * progress bar is showing are displayed at the end of each handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.LMO.Manager.Client;
using Telbeno.Zalsatia.ClientProxy;
using Office = Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Outlook
{
    /// <summary>
    /// Represents the outlook ribbon.
    /// </summary>
    public partial class OutlookRibbon : AbstractRibbon, Office.IRibbonExtensibility
    {
        /// <summary>
        /// Steps run in a fixed order: gather citations, fill the shared query string, analyze,
        /// shepardize, then show results. The progress screen is updated along the way and closed
        /// on every failure path. selectedRange is passed through to GetDTCitations unchanged, with
        /// null as its default.
        /// </summary>
        private void ShowCitedCases(IOfficeWindow researcher, DocumentOperation docOperation,
                                    ProgressForm progressScreen, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {
            // Declared outside the try so the finally block can test it; it stays null if anything
            // before its construction throws, which skips the whole result check in finally.
            BackgroundFunction background = null;
            // These two flags are cleared so the checks in finally reflect only this run;
            // AuthenticationExceptionThrown is not reset here.
            JobExceptionThrown = false;
            ExceptionThrown = false;

            try
            {
                AnalyzeManager analyzeManager = new AnalyzeManager();

                background = new BackgroundFunction(DocumentWindowManager.GetDocumentWindow(researcher.Document));

                progressScreen.ViewModel.UpdateProgress("PreparingDoc");
                // Lets the progress form repaint before the long synchronous work that follows on
                // the UI thread.
                System.Windows.Forms.Application.DoEvents();

                TelbenoDocument doc = researcher.TelbenoDocument;
                // Cleared before GetDTCitations and GetCitationQueryString run, so the value read
                // back below comes only from this document's citations.
                DakotaServiceClient.CitationsAndEntities = string.Empty;
                List<DTCitations> dtCitationsList = GetDTCitations(researcher.Document, doc, docOperation, progressScreen.ViewModel, selectedRange);

                Context context = researcher.Context;
                // The context's citation offsets come from the document before Analyze receives
                // the context.
                context.InitCitationRangeOffsets(doc.RangeOffsets);
                
                // Query string is internally added in citation and enitiy in DakotaServiceClient class
                BackgroundFunction.GetCitationQueryString(dtCitationsList);

                string querystring = DakotaServiceClient.CitationsAndEntities;

                // Analyze runs even when the query string is empty; in that case its returned
                // context is discarded by the check below, so args carry a null Context.
                context = analyzeManager.Analyze(querystring, context, doc, dtCitationsList);

                if (string.IsNullOrEmpty(querystring))
                {
                    context = null;
                }

                // IsDTCitation is true whenever a list was returned, even an empty one.
                AnalyzeEventArgs args = new AnalyzeEventArgs() { Context = context, IsDTCitation = dtCitationsList != null };

                // The three preferences are read fresh on each run, so a changed setting applies
                // to the next analysis.
                bool onlySignalsQualifyingAdverse = Preferences.Current.OnlyShowNegativeSignalsGCD;

                bool dontShowSignalGCD = Preferences.Current.DoNotShowSignalsGCD;

                bool includeHyperlinkInGCD = Preferences.Current.IncludeHyperlinkinGCD;

                // The third argument is true only under the Syteza adaptation.
                background.ExecuteShepardize(args, progressScreen.ViewModel,
                                    TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.TelbenoSytezaAdaptation,
                                    onlySignalsQualifyingAdverse, dontShowSignalGCD, includeHyperlinkInGCD);

                // With zero citations nothing is shown here; the no-citations warning is left to
                // finally.
                if (background.CitationsCount != 0)
                {
                    // Sorting comes before FirstCitation is read, so the pane opens on the first
                    // citation after sorting.
                    background.SortAllCitations();

                    researcher.Notifier.ContextChanged(background.Context);

                    ICitation citation = background.FirstCitation;

                    if (citation != null)
                    {
                        int count = background.Context.CitationCount;
                        // The citation is shown as position 1 together with the context's total
                        // citation count.
                        researcher.Notifier.ShowCitedCases(citation, 1, background.Context, count);
                        researcher.ShowCustomTaskPane();
                    }
                }

                System.Windows.Forms.Application.DoEvents();
                // The success path passes true; every failure path below passes false and clears
                // both labels.
                SetControlClicked(true, docOperation, researcher);
                ToggleControls(m_ribbon);
                //Analyze & Track Authorities relates to the Researcher
                researcher.IsProcessing = false;
            }
            catch(TelbenoAuthenticationException)
            {
                // No message box is shown for an authentication failure, unlike the other two
                // catch blocks.
                AuthenticationExceptionThrown = true;
                if(null!=progressScreen)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);
            }
            catch (JobSubmissionServerException jssEx)
            {

                // The user sees the server's own message text, not a resource string.
                JobExceptionThrown = true;
                if (null != progressScreen)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);
                MessageBox.Show(jssEx.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // Any other failure shows the generic BackgroundError resource and writes the
                // exception to the trace.
                ExceptionThrown = true;
                if (null != progressScreen)
                {
                    researcher.ProgressBar = null;
                    progressScreen.Close();
                }
                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);
                MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(ex);
            }
            finally
            {
                if (null != researcher)
                {
                    // The normal cursor is restored on every outcome, including failures.
                    researcher.ShowNormalCursor();
                }

                // Whitespace-only text is treated as empty, so only a real queued message is
                // shown.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                                             MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // background is null here if the failure came before its construction, and then no
                // result handling runs.
                if (null != researcher && null != background)
                {
                    // ScreenResult is set only when none of the three flags is set and at least
                    // one citation was found.
                    if ((null != progressScreen) && (!AuthenticationExceptionThrown) && (!JobExceptionThrown) &&
                        (!ExceptionThrown) && background.CitationsCount > 0)
                    {
                        progressScreen.ScreenResult = true;
                    }

                    // This branch needs a run that was not cancelled and had zero citations. For a
                    // researcher already analyzed, it also needs zero entities. Example:
                    // IsAnalyzed true, 0 citations, 3 entities skips this branch entirely.
                    if (!progressScreen.CancelToken.IsCancellationRequested && (!researcher.IsAnalyzed && background.CitationsCount == 0 || (researcher.IsAnalyzed && background.CitationsCount == 0 && background.EntitiesCount == 0)))
                    {
                        if (null != progressScreen)
                        {
                            researcher.ProgressBar = null;
                            progressScreen.Close();
                        }

                        SetControlClicked(false, docOperation, researcher);
                        researcher.AnalyzeLabel = string.Empty;
                        researcher.LinktoCiteLabel = string.Empty;
                        ToggleControls(m_ribbon);

                        // The warning is skipped after any exception, so an error run never also
                        // reports that no citations were found.
                        if (!AuthenticationExceptionThrown && !JobExceptionThrown && !ExceptionThrown)
                        {
                            DisplayWarningMessage(CommonFunctions.GetFromResource("NoCitations"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The active explorer is used as the owner window. If it does not implement IWin32Window,
        /// the as-cast gives null and the box has no owner. Both COM references are released after
        /// the modal box closes.
        /// </summary>
        private void DisplayWarningMessage(string message)
        {
            Microsoft.Office.Interop.Outlook.Explorer expl = m_OutlookApp.ActiveExplorer();
            Microsoft.Office.Interop.Outlook.Inspector inspct = m_OutlookApp.ActiveInspector();
            MessageBox.Show(expl as IWin32Window, message,
                            CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
            if (expl != null && Marshal.IsComObject(expl)) Marshal.ReleaseComObject(expl);
            if (inspct != null && Marshal.IsComObject(inspct)) Marshal.ReleaseComObject(inspct);
        }

        /// <summary>
        /// Returns true only when the active inspector's mail item carries a non-empty Outlook ID
        /// other than the excluded value. The direct cast throws InvalidCastException when the
        /// current item is not a MailItem, instead of returning false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]      
        private static bool GuidExists(Microsoft.Office.Interop.Outlook.Application outlookApp)
        {
            var activeInspector = outlookApp.ActiveInspector();
            var mailItem = (Microsoft.Office.Interop.Outlook.MailItem)activeInspector.CurrentItem;
            bool guidExists = false;

                if (mailItem != null)
                {
                    // The GUID is removed from the user properties before the ID is read through
                    // the PropertyAccessor.
                    AbstractRibbon.removeGUIDfromUserProperties(mailItem);
                    Microsoft.Office.Interop.Outlook.PropertyAccessor accessor = mailItem.PropertyAccessor;

                    string lnoutlookid = AbstractRibbon.CheckForLNOutlookID(accessor);

                    // An empty or null ID leaves guidExists false.
                    if (!string.IsNullOrEmpty(lnoutlookid))
                    {
                        if (lnoutlookid != "-2147221233") // corrupt guid
                        {
                            guidExists = true;
                        }
                    }

                    // The accessor is released inside the null check because it exists only when a
                    // mail item was found.
                    if (accessor != null && Marshal.IsComObject(accessor)) Marshal.ReleaseComObject(accessor);
                }

                // The mail item is released before its inspector, and the local is cleared so it
                // is not used after release.
                if (mailItem != null && Marshal.IsComObject(mailItem)) Marshal.ReleaseComObject(mailItem);
                mailItem = null;
                if (activeInspector != null && Marshal.IsComObject(activeInspector)) Marshal.ReleaseComObject(activeInspector);
            return guidExists;
        }

        
        /// <summary>
        /// Ribbon callback that saves the current item's attachments to a temp folder and opens the
        /// PDF-to-Word dialog on them. Every failure is logged to instrumentation and the trace,
        /// then shown or queued for the progress bar.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "path")]
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public void OnPdfConvertAttachmentsClick(Office.IRibbonControl ctrl)
        {
            // A null control returns at once, with no message and no logging.
            if (ctrl == null)
            {
                return;
            }

            try
            {
                if (!Telbeno.Zalsatia.Client.Facade.ValidateAndOpenForms())
                {
                    return;
                }

                // The OpenFormat event is logged before the converter check, so it is recorded
                // even when the converter is missing.
                Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.OpenFormat.ToString(),
                        null,
                        OfficeAppType.outlook.ToString(),
                        null,
                        null,
                        null,
                        null,
                        null));

                if (PDFManager.IsPdfConverterInstalled() == false)
                {
                    MessageBox.Show(CommonFunctions.GetFromResource("PdfConverterNotInstalledMsg"),
                                    CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    return;
                }

                PDFManager.Activate();
                // A null result returns silently; an empty array reaches the count check below and
                // shows the warning instead.
                string[] paths = SaveAttachmentsToTempFolder(ctrl);
                if (paths == null)
                {
                    return;
                }
                // The paths are copied into the list that the dialog's constructor takes.
                List<string> listofPdfs = new List<string>();
                
                foreach(string path in paths)
                {
                    listofPdfs.Add(path);
                }
                
                if (listofPdfs.Count <= 0)
                {
                    MessageBox.Show(Telbeno.Zalsatia.Ribbon.Resources.NoPdfSelected, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    return;
                }

                ConvertPdfsToMSWord convertPdfsToWord = new ConvertPdfsToMSWord(listofPdfs);
                // FileNames is set after construction and before ShowDialog, which blocks the
                // handler until the dialog closes.
                convertPdfsToWord.FileNames = Globals.OutlookAddIn.AttachedFileNames;
                convertPdfsToWord.ShowDialog();
            }
            catch (TelbenoServiceException serviceException)
            {
                // Each catch block logs a DocumentQA error whose data joins the message and
                // session ID with pipes. For example, message "X" and session "abc" give
                // "wa_ErrorMessage:X|abc||".
                Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.DocumentQA.ToString(),
                        InstrumentationCategory.DocQAError.ToString(),
                        CurAppType.ToString(),
                        null,
                        null,
                        null,
                        null,
                        "wa_ErrorMessage:" + serviceException.Message.ToString() + "|" 
                        + Preferences.Current.LNSessionId.ToString() + "||"));

                // When no progress bar is showing, the message box appears at once; otherwise the
                // text is stored and shown by the finally block.
                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(serviceException.Message, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = serviceException.Message;
                }

                AddInTrace.WriteException(serviceException);
            }
            catch (NullReferenceException nullRefEx)
            {
                // Null-reference failures are handled like service failures but use the Warning
                // icon, as do the two blocks below.
                Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.DocumentQA.ToString(),
                        InstrumentationCategory.DocQAError.ToString(),
                        CurAppType.ToString(),
                        null,
                        null,
                        null,
                        null,
                        "wa_ErrorMessage:" + nullRefEx.Message.ToString() + "|"
                        + Preferences.Current.LNSessionId.ToString() + "||"));

                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(nullRefEx.Message, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = nullRefEx.Message;
                }
                AddInTrace.WriteException(nullRefEx);
            }
            catch (ArgumentNullException argNullEx)
            {
                // ArgumentNullException does not derive from NullReferenceException, so it gets
                // its own block before the general one.
                Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.DocumentQA.ToString(),
                        InstrumentationCategory.DocQAError.ToString(),
                        CurAppType.ToString(),
                        null,
                        null,
                        null,
                        null,
                        "wa_ErrorMessage:" + argNullEx.Message.ToString() + "|"
                        + Preferences.Current.LNSessionId.ToString() + "||"));

                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(argNullEx.Message, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = argNullEx.Message;
                }
                AddInTrace.WriteException(argNullEx);
            }
            catch (Exception ex)
            {
                // The general handler catches anything the three blocks above did not, using the
                // same logging and display steps.
                Instrumentation.Current.InstrumentLog(
                    InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.DocumentQA.ToString(),
                        InstrumentationCategory.DocQAError.ToString(),
                        CurAppType.ToString(),
                        null,
                        null,
                        null,
                        null,
                        "wa_ErrorMessage:" + ex.Message.ToString() + "|"
                        + Preferences.Current.LNSessionId.ToString() + "||"));

                if (ProgressBarStatus.IsShowing == false)
                {
                    MessageBox.Show(ex.Message, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = ex.Message;
                }
                AddInTrace.WriteException(ex);
            }
            finally
            {
                // Any queued message is shown with the Error icon, whatever icon its catch block
                // would have used.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    MessageBox.Show(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Clearing the shared text stops the same message from being shown again by a
                // later handler that checks it.
                ProgressBarStatus.ProgressMessageText = string.Empty;
            }
        } 
        
    }

}
