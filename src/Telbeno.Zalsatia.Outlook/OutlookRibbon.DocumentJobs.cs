/*
 * Runs the Outlook ribbon's citation check (Shepardize) and background analysis jobs against the
 * Word document behind an Outlook window. OnShepardJobClick checks the session and the document,
 * then picks either the user's selection or the whole document. It calls ShepardizeJob, which
 * queues Shepardize on the UI dispatcher and then blocks on a modal ProgressForm. Shepardize and
 * ExecuteBackground share one pipeline: collect citations, build a query in
 * DakotaServiceClient.CitationsAndEntities, analyze it, and hand the result to a
 * BackgroundFunction. The worker reports back through the progress form's ScreenResult and through
 * the AuthenticationExceptionThrown, JobExceptionThrown and ExceptionThrown flags, which callers
 * read after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Ribbon.Helpers;
using LM = Telbeno.LMO.Manager.Client;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Helper.ViewModels;
using Telbeno.Zalsatia.Client;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using Telbeno.Zalsatia.ExceptionHandler; 

namespace Telbeno.Zalsatia.Outlook
{
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Executes process in background
        /// </summary>
        /// <param name="researcher">Instance of the researcher</param>
        /// <param name="docOperation">operation on Document</param>
        /// <param name="progressScreen">Progress form window</param>
        /// <param name="selectedRange">selected range of text</param>
        private void ExecuteBackground(IOfficeWindow researcher, DocumentOperation docOperation, ProgressForm progressScreen, Microsoft.Office.Interop.Word.Range selectedRange)
        {
            // Stays null if the AnalyzeManager or BackgroundFunction construction throws, and the
            // finally block then skips the result and no-results handling entirely.
            BackgroundFunction background = null;
            // Only the job and general flags are reset here; AuthenticationExceptionThrown is
            // cleared in this file only by OnShepardJobClick's finally block, where it also
            // triggers sign-out.
            JobExceptionThrown = false;
            ExceptionThrown = false;
            try
            {
                LM.AnalyzeManager analyzeManager = new LM.AnalyzeManager();

                background = new BackgroundFunction(DocumentWindowManager.GetDocumentWindow(researcher.Document));

                ProgressFormViewModel progressScreenViewModel = progressScreen.ViewModel;
                // DoEvents pumps pending window messages so the new progress status can be drawn
                // before the long-running citation collection below blocks the thread.
                progressScreenViewModel.UpdateProgress("PreparingDoc");
                System.Windows.Forms.Application.DoEvents();

                var telbenoDocument = researcher.TelbenoDocument;

                // The query below is read back from this shared static after
                // GetCitationQueryString, so it is cleared first to keep a previous run's value
                // from lingering if nothing new is written.
                DakotaServiceClient.CitationsAndEntities = string.Empty;
                List<DTCitations> dtCitations = this.GetDTCitations(researcher.Document, telbenoDocument, docOperation, progressScreenViewModel, selectedRange);

                // The pressed state set here is undone by every catch block and by the no-results
                // branch in finally.
                SetControlClicked(true, docOperation, researcher);
                ToggleControls(m_ribbon);

                Context context = researcher.Context;
                // Seeds the window's context with the document's range offsets before that context
                // is passed to Analyze.
                context.InitCitationRangeOffsets(telbenoDocument.RangeOffsets);

                BackgroundFunction.GetCitationQueryString(dtCitations);

                string query = DakotaServiceClient.CitationsAndEntities;

                 // Analyze runs even for an empty query, but its returned context is then
                 // discarded by the check below, so the result step and listeners receive null.
                 context = analyzeManager.Analyze(query, context, telbenoDocument, dtCitations);

                if (string.IsNullOrEmpty(query))
                    context = null;

                // IsDTCitation is true whenever GetDTCitations returned a list, even an empty one.
                var eArgs = new AnalyzeEventArgs() { Context = context, IsDTCitation = dtCitations != null };
                // The last argument is true only when the configured adaptation is
                // PracticalGuidance.
                background.ExecuteAnalyze(eArgs, progressScreenViewModel, Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.PracticalGuidance));
                // Listeners are notified even when context is null, which is how an empty query
                // reaches them.
                researcher.Notifier.ContextChanged(context);

                ((OfficeWindow)researcher).AnalyzedRangeFonts = background.m_analyzedRangeFonts;
                // Because IsAnalyzed is set on success, the finally block's no-results test uses
                // its second form, where a run counts as empty only when both citations and
                // entities are zero.
                researcher.IsAnalyzed = true;
                researcher.IsProcessing = false;
            }
            catch (TelbenoAuthenticationException)
            {
                // No message is shown here; the flag is left set for the caller, and
                // OnShepardJobClick's finally block reads it and signs the user out.
                AuthenticationExceptionThrown = true;
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }

                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);
                return;
            }
            catch (JobSubmissionServerException ex)
            {
                // Unlike the other catches this one has no return, but nothing follows the try
                // statement, so control still runs finally and leaves; the message text comes from
                // the server exception, not a resource.
                JobExceptionThrown = true;
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }

                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);

                MessageBox.Show(ex.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
               
            }
            catch (System.Exception ex)
            {
                // Any other failure gets a generic resource message and a trace entry; the
                // exception is not rethrown, so callers learn of it only through ExceptionThrown.
                ExceptionThrown = true;

                if (progressScreen != null)
                {
                    progressScreen.Close();
                }

                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);

                MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand,
                        System.Windows.Forms.MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                Logger.AddInTrace.WriteException(ex);

                return;
            }
            finally
            {
                if (researcher != null)
                {
                    // Runs on every exit path, including the early returns in the catch blocks, so
                    // the wait cursor is always restored.
                    researcher.ShowNormalCursor();
                }

                // Any status text the job left in ProgressBarStatus is shown as a dialog, whether
                // or not the job succeeded.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource(@"ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }

                //To check and clear selected fonts on Analyze none case.
                if (researcher != null && background != null)
                {
                    if (progressScreen != null)
                    {
                        // ScreenResult is set only on a clean run that found at least one citation
                        // or entity, so 0 citations with 2 entities still counts as success;
                        // otherwise it stays false and the caller treats the run as failed or
                        // empty.
                        if (!this.AuthenticationExceptionThrown && !this.JobExceptionThrown && !this.ExceptionThrown &&
                        (background.CitationsCount > 0 || background.EntitiesCount > 0))
                        {
                            progressScreen.ScreenResult = true;
                        }
                        // Closing here also covers the success path; a catch block may already
                        // have closed the form.
                        progressScreen.Close();
                    }

                    // A cancelled run skips both the reset and the no-results warning.
                    if (!progressScreen.CancelToken.IsCancellationRequested)
                    {
                        // Example: with IsAnalyzed true, 0 citations and 3 entities is not empty
                        // but 0 and 0 is; with IsAnalyzed false, 0 citations alone is enough.
                        if ((!researcher.IsAnalyzed && background.CitationsCount == 0) ||
                            (researcher.IsAnalyzed && background.CitationsCount == 0 && background.EntitiesCount == 0))
                        {
                            SetControlClicked(false, docOperation, researcher);
                            researcher.AnalyzeLabel = string.Empty;
                            researcher.LinktoCiteLabel = string.Empty;
                            ToggleControls(m_ribbon);

                            // The warning is suppressed after any failure, because the catch
                            // blocks or the caller's sign-out already dealt with it.
                            if (!this.AuthenticationExceptionThrown && !this.JobExceptionThrown && !this.ExceptionThrown)
                                DisplayWarningMessage(CommonFunctions.GetFromResource(@"NoEntitiesOrCitations"));
                        }
                    }
                }
            }
        }

        #endregion

        #region Shepardize
        /// <summary>
        /// Toggle handler for the citation-check ribbon button. Pressing it runs the job on the
        /// current window's document, and releasing it undoes the previous result. Exceptions
        /// raised in this handler itself are shown, traced and sent to instrumentation; the queued
        /// worker handles its own.
        /// </summary>
        public void OnShepardJobClick(IRibbonControl ctrl, bool isPressed)
        {
            IOfficeWindow officeWindow = null;
            try
            {
                // To Set Performance Start Timer..
                InstrumentationHelper.SetPerformanceParameters();
                Logger.AddInTrace.WriteError("Shepard is clicked");

                // When validation fails, the ribbon buttons are refreshed before leaving so
                // nothing stays in a pressed state.
                if (!Facade.ValidateAndOpenForms())
                {
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    return;
                }
                // Without a ribbon control, a plain object is passed as the context to
                // GetOfficeWindow.
                object context = new object();
                if (ctrl != null)
                {
                    context = ctrl.Context;
                }


                officeWindow = Manager.GetOfficeWindow(context, true);
                DocumentOperation docOperation = DocumentOperation.Cite;

                // Read before the null check; when no window is found the range is null and the
                // rest of the handler is skipped.
                var selectedRange = officeWindow?.Document.Application.Selection.Range;
                
                if (officeWindow != null)
                {
                    // An empty document ends the click with a warning before any window state is
                    // changed.
                    if (CommonFunctions.IsDocumentEmpty(officeWindow.Document))
                    {
                        DisplayWarningMessage(CommonFunctions.GetFromResource(@"NoTextFoundMessage"));
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }

                    // The Outlook application is taken from the ribbon context on first use and
                    // kept for later clicks.
                    if (m_OutlookApp == null)
                        m_OutlookApp = ((dynamic)context).Application;

                    // Clears any earlier cited-case display and resets the related button labels
                    // before either running or undoing.
                    officeWindow.Notifier.UndoShowCitedCases();
                    officeWindow.CasesandLegislationButtonLabel = "Cases and Legislation";
                    officeWindow.GetCitedDocButtonLabel = "Get Cited Docs";

                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);

                    // A WordRake result must be undone before this job runs; if the user declines,
                    // the click is abandoned and the analyze label is cleared.
                    if (officeWindow != null && officeWindow.IsWordRakeClicked)
                    {
                        if (CustomMessageBox.Show(CommonFunctions.GetFromResource(@"WordRakeContinueMessage"), Common.TelbenoConfiguration.TelbenoConfigurationInstance.BrandName,
                            CustomMessageButtons.YesNo, CustomMessageIcons.Alert) == CustomMessageReturn.OK)
                        {
                            UndoWordRake(officeWindow);
                        }
                        else
                        {
                            officeWindow.AnalyzeLabel = string.Empty;
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            return;
                        }
                    }

                    if (isPressed)
                    {
                        // The instrumentation name depends on the adaptation: LegalSubscription
                        // and Parliamentary log ShepardizeWord, and every other adaptation logs
                        // Shepardize.
                        if (Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LegalSubscription) || Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Parliamentary))
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShepardizeWord.ToString(), null, OfficeAppType.Outlook.ToString(), null, null, null, null, null));
                        }
                        else
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Shepardize.ToString(), null, OfficeAppType.Outlook.ToString(), null, null, null, null, null));
                        }

                        if (ctrl != null)
                        {
                            // The control's Tag becomes the window's analyze label.
                            officeWindow.AnalyzeLabel = ctrl.Tag;
                        }

                        SetControlClicked(true, docOperation, officeWindow);
                        ToggleControls(m_ribbon);

                        // A selection is used only if it has at least 3 characters and the
                        // adaptation is not PracticalGuidance; for example, selecting 2 characters
                        // runs on the whole document, which is signalled by a null range.
                        if (selectedRange == null || string.IsNullOrEmpty(selectedRange.Text) ||
                        selectedRange.Text.Length < 3 || Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(Common.TelbenoAdaptation.PracticalGuidance))
                        {
                            selectedRange = null;
                        }
                        else
                        {
                            // The chosen range is also stored on the window with IsRangeSelected
                            // set, so other code can tell the job covered only the selection.
                            officeWindow.WordRange = selectedRange;
                            officeWindow.IsRangeSelected = true;
                        }
                        // Returns only after the modal progress form closes, so the performance
                        // log below follows the finished run.
                        ShepardizeJob(officeWindow, docOperation, selectedRange);
                        PerformanceLog(officeWindow); // To log performance instrumentation..
                    }
                    else
                    {
                        // Releasing the toggle undoes the previous result and restores the default
                        // analyze label instead of running a job.
                        officeWindow.AnalyzeLabel = string.Empty;
                        SetControlClicked(false, docOperation, officeWindow);
                        ToggleControls(m_ribbon);

                        officeWindow.Notifier.UndoShepardize(null, null);
                        officeWindow.AnalyzeButtonLabel = "Analyse";
                    }
                }
            }
            catch (TelbenoServiceException telbenoEx)
            {
                // Service errors show their own message text; null references and all other
                // exceptions show the generic AnalyzeError text.
                MessageBox.Show(telbenoEx.Message, CommonFunctions.GetFromResource(@"ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                Logger.AddInTrace.WriteException(telbenoEx);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Caught.ToString(), telbenoEx.Message, telbenoEx.StackTrace, OfficeAppType.Outlook.ToString()));
            }
            catch (NullReferenceException nullEx)
            {
                MessageBox.Show(CommonFunctions.GetFromResource(@"AnalyzeError"), CommonFunctions.GetFromResource(@"ZalsaRenCaption"),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                Logger.AddInTrace.WriteException(nullEx);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Caught.ToString(), nullEx.Message, nullEx.StackTrace, OfficeAppType.Outlook.ToString()));
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource(@"AnalyzeError"), CommonFunctions.GetFromResource(@"ZalsaRenCaption"),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                Logger.AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Caught.ToString(), ex.Message, ex.StackTrace, OfficeAppType.Outlook.ToString()));
            }
            finally
            {
                // The worker catches authentication failures itself and only sets this flag, so
                // sign-out happens here after the modal form has closed; the flag is cleared first
                // so the next click starts clean.
                if (AuthenticationExceptionThrown)
                {
                    AuthenticationExceptionThrown = false;
                    Facade.SignOutFromLmo();
                }
                // Log performance Failure Details
                InstrumentationHelper.ShowPerformanceMessage(DocumentOperation.Cite.ToString());

                if (officeWindow != null)
                {
                    // IsProcessing is cleared on every exit, including early returns and failures.
                    officeWindow.IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Undoes any previous analysis, picks the progress form's mode, then queues Shepardize on
        /// the dispatcher and blocks on the modal progress form until the worker closes it. The
        /// form's ScreenResult decides whether the window moves to its analysed labels or is reset.
        /// Exceptions here are only traced, never shown.
        /// </summary>
        private void ShepardizeJob(IOfficeWindow researcher, DocumentOperation docOperation, Microsoft.Office.Interop.Word.Range selectedRange)
        {
            try
            {
                researcher.ShowWaitCursor();
                RibbonHelper.ExecuteUndoAnalyze(researcher);

                // Checked again after the undo; an empty document resets the pressed state and
                // label here without opening the progress form.
                if (CommonFunctions.IsDocumentEmpty(researcher.Document))
                {
                    SetControlClicked(false, docOperation, researcher);
                    researcher.AnalyzeLabel = string.Empty;
                    ToggleControls(m_ribbon);
                    return;
                }

				DocumentOperation analyseType = DocumentOperation.Cite;

				// Selection_Cite is chosen only for a non-null range outside PracticalGuidance;
				// OnShepardJobClick already passes null under PracticalGuidance.
				if (selectedRange != null)
                {
                    if (!Common.TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(Common.TelbenoAdaptation.PracticalGuidance))
                        analyseType = DocumentOperation.Selection_Cite;
                }

				
				using (ProgressForm progressScreen = new ProgressForm(analyseType, false))
                {
                    // The dispatcher is captured from the current thread on first use and reused
                    // afterwards.
                    if (UIThreadSynchronization.Dispatcher == null)
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                    // BeginInvoke only queues the work, so ShowDialog below is reached first. The
                    // queued Shepardize call then runs on this same thread from within the
                    // dialog's modal message loop and closes the form when it finishes.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new System.Action(() => Shepardize(researcher, docOperation, progressScreen, selectedRange)));

                    progressScreen.ShowDialog();

                    // A false ScreenResult covers failures, cancellation and runs without results;
                    // the window returns to its unanalysed labels and performance logging is
                    // skipped.
                    if (!progressScreen.ScreenResult)
                    {
                        SetControlClicked(false, docOperation, researcher);
                        researcher.AnalyzeLabel = string.Empty;

                        researcher.IsProcessing = false;
                        researcher.AnalyzeButtonLabel = "Analyse";
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);

                        return;
                    }

                    // Success switches the analyze button to its undo label and resets the other
                    // two labels.
                    researcher.AnalyzeButtonLabel = "Undo Analyse Links";
                    researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                    researcher.GetCitedDocButtonLabel = "Get Cited Docs";

                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                }
                PerformanceLog(researcher);
            }
            catch (System.Exception ex)
            {
                // Failures here are only traced; the user sees no message from this method.
                Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Worker queued by ShepardizeJob. It collects citations, builds and analyzes the query,
        /// and runs the shepardize step on a BackgroundFunction while updating the progress form.
        /// It reports to ShepardizeJob through ScreenResult and to OnShepardJobClick through the
        /// exception flags, then closes the form to end the modal dialog.
        /// </summary>
        private void Shepardize(IOfficeWindow researcher, DocumentOperation docOperation, ProgressForm progressScreen, Microsoft.Office.Interop.Word.Range selectedRange)
        {
            BackgroundFunction background = null;
            JobExceptionThrown = false;
            ExceptionThrown = false;
            try
            {
                background = new BackgroundFunction(DocumentWindowManager.GetDocumentWindow(researcher.Document));
                LM.AnalyzeManager analyzeManager = new LM.AnalyzeManager();

                ProgressFormViewModel progressScreenViewModel = progressScreen.ViewModel;
                // DoEvents lets the just-shown progress form paint its status before the blocking
                // collection below, since this runs on the form's own thread.
                progressScreenViewModel.UpdateProgress("PreparingDoc");
                System.Windows.Forms.Application.DoEvents();

                var telbenoDocument = researcher.TelbenoDocument;

                // Cleared for the same reason as in ExecuteBackground: the query is read back from
                // this static after GetCitationQueryString.
                DakotaServiceClient.CitationsAndEntities = string.Empty;
                List<DTCitations> dtCitations = this.GetDTCitations(researcher.Document, telbenoDocument, docOperation, progressScreenViewModel, selectedRange);
                
                SetControlClicked(true, docOperation, researcher);
                ToggleControls(m_ribbon);

                Context context = researcher.Context;
                context.InitCitationRangeOffsets(telbenoDocument.RangeOffsets);

                BackgroundFunction.GetCitationQueryString(dtCitations);

                string query = DakotaServiceClient.CitationsAndEntities;

                context = analyzeManager.Analyze(query, context, telbenoDocument, dtCitations);

                // An empty query yields a null context for both the shepardize step and the
                // listeners.
                if (string.IsNullOrEmpty(query))
                    context = null;

                var eArgs = new AnalyzeEventArgs() { Context = context, IsDTCitation = dtCitations != null };
                // Unlike ExecuteBackground, IsAnalyzed is not set here, so the no-results test in
                // finally depends on whatever IsAnalyzed value the window already had.
                background.ExecuteShepardize(eArgs, progressScreenViewModel, false, false, false, true);
                researcher.Notifier.ContextChanged(context);

                researcher.IsProcessing = false;
            }
            catch (TelbenoAuthenticationException)
            {
                // Left silent here; OnShepardJobClick reads the flag and signs out after the
                // dialog has closed.
                AuthenticationExceptionThrown = true;
                if (progressScreen != null)
                {
                    // Closing the form ends ShowDialog in ShepardizeJob, which then sees
                    // ScreenResult false and resets the window.
                    progressScreen.Close();
                }

                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);
                return;
            }
            catch (JobSubmissionServerException ex)
            {
                JobExceptionThrown = true;
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }

                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);

                MessageBox.Show(ex.JobSubmissionServerExceptionMessage, CommonFunctions.GetFromResource("ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);

            }
            catch (System.Exception ex)
            {
                ExceptionThrown = true;
                if (progressScreen != null)
                {
                    progressScreen.Close();
                }

                SetControlClicked(false, docOperation, researcher);
                researcher.AnalyzeLabel = string.Empty;
                researcher.LinktoCiteLabel = string.Empty;
                ToggleControls(m_ribbon);

                MessageBox.Show(CommonFunctions.GetFromResource("BackgroundError"), CommonFunctions.GetFromResource("ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand,
                        System.Windows.Forms.MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
                Logger.AddInTrace.WriteException(ex);

                return;
            }
            finally
            {
                if (researcher != null)
                {
                    researcher.ShowNormalCursor();
                }

                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource(@"ZalsaRenCaption"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }

                //To check and if no citations are found then clear highlight.
                if (researcher != null && background != null)
                {
                    if (progressScreen != null)
                    {
                        // Unlike ExecuteBackground, success here needs at least one citation; a
                        // run with entities but 0 citations leaves ScreenResult false, so
                        // ShepardizeJob resets the window.
                        if (!this.AuthenticationExceptionThrown && !this.JobExceptionThrown && !this.ExceptionThrown &&
                            background.CitationsCount > 0)
                        {
                            progressScreen.ScreenResult = true;
                        }

                        progressScreen.Close();
                    }

                    // Only a run the user did not cancel can lead to the reset and NoCitations
                    // warning below.
                    if (!progressScreen.CancelToken.IsCancellationRequested)
                    {
                        // Example: with IsAnalyzed false, 0 citations is enough to reset; with
                        // IsAnalyzed true, 0 citations and 2 entities is kept, while 0 and 0
                        // resets.
                        if ((!researcher.IsAnalyzed && background.CitationsCount == 0) ||
                            (researcher.IsAnalyzed && background.CitationsCount == 0 && background.EntitiesCount == 0))
                        {
                            SetControlClicked(false, docOperation, researcher);
                            researcher.AnalyzeLabel = string.Empty;
                            researcher.LinktoCiteLabel = string.Empty;
                            ToggleControls(m_ribbon);

                            // No warning after a failure, because the catch blocks already handled
                            // it.
                            if(!this.AuthenticationExceptionThrown && !this.JobExceptionThrown && !this.ExceptionThrown)
                                DisplayWarningMessage(CommonFunctions.GetFromResource(@"NoCitations"));

                        }
                    }
                }
            }
        }

        #endregion
    }
}
