/*
 * Handles the Outlook ribbon toggle that finds cited cases and C&L links in the current document,
 * and undoes that analysis when the toggle is turned off. The click handler resolves the Office
 * window, clears earlier Analyze and WordRake edits, and decides whether a text selection or the
 * whole document is processed. It then calls ShowCitedCasesJob, which opens a modal progress form
 * and queues ShowCitedCases on the dispatcher so the work runs while that form is shown. The
 * outcome decides whether the buttons switch to their undo labels or return to their defaults.
 * Exceptions from the whole chain are caught in the handler, reported to the user and
 * instrumented, and its finally block restores the cursor and shows any pending sign-out or
 * progress message.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Windows.Threading;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using Office = Microsoft.Office.Core;

namespace Telbeno.Zalsatia.Outlook
{
    /// <summary>
    /// This is a class that contains all button click events.
    /// </summary>
    public partial class OutlookRibbon : AbstractRibbon, Microsoft.Office.Core.IRibbonExtensibility, Telbeno.Zalsatia.Common.IRibbon, IDisposable
    {        

        /// <summary>
        /// This is a event called when Identify Cited Cases and C&L Links button is clicked.
        /// </summary>
        /// <param name="ctrl">ctrl</param>
        /// <param name="isPressed">isPressed</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "ShowCitedCasesJob is executed on separate thread, it is required to catch all types of exceptions.")]
        public void OnShowCitedCasesJobClick(Office.IRibbonControl ctrl, bool isPressed)
        {
            // Declared outside the try so the catch and finally blocks can reset IsProcessing and
            // restore the cursor; it stays null if the failure happens before the window lookup.
            IOfficeWindow researcher = null;

            try
            {
                // Starts the performance measurement that the finally block reports through
                // ShowPerformanceMessage when isPressed is true.
                InstrumentationHelper.SetPerformanceParameters();

                //Log error message if pull cited button is clicked.
                AddInTrace.WriteError("Pull cite is clicked");

                // When validation fails the button is invalidated so the ribbon re-reads its
                // state, and the handler leaves; the finally block still runs.
                if (!(Telbeno.Zalsatia.Client.Facade.ValidateAndOpenForms()))
                {
                    this.Invalidate("btnShowCitedCases");
                    return;
                }
                
                // If ctrl is null, a bare object is passed to GetOfficeWindow in place of the
                // ribbon context.
                object window = new object();
                if ((ctrl != null))
                {
                    window = ctrl.Context;
                }

                // A null result skips all work, and only the finally block runs.
                researcher = Manager.GetOfficeWindow(window, true);

                if (researcher != null)
                {
                    researcher.AnalyzeLabel = string.Empty;
                    // An empty document is rejected with a warning before any pressed flags or
                    // labels are changed.
                    if (CommonFunctions.IsDocumentEmpty(researcher.Document))
                    {
                        DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                        this.Invalidate("btnShowCitedCases");
                        return;
                    }

                    // The Outlook application is read from the ribbon context only on the first
                    // click; later clicks reuse the cached value.
                    if (m_OutlookApp == null)
                        m_OutlookApp = ((dynamic)window).Application;
                    dynamic outlookItem = GetActiveOutlookWrapperItem(window, researcher);

                    // An explicit run turns off the background-analysis toggle on the active item.
                    if (outlookItem != null)
                    {
                        //Set the Analyze with background button to false when user explict run cited case job
                        outlookItem.IsBackgroundPressed = false;
                    }

                    // Take current selection to analyse
                    Microsoft.Office.Interop.Word.Range selection = researcher.Document.Application.Selection.Range;
                    
                    //Undo WordRake edits, if user has pressed WordRake before clicking Cited Cases and C&L Links
                    Telbeno.Zalsatia.Client.RibbonHelper.ExecuteUndoAnalyze(researcher);
                    // The selection was captured above, before the Analyze undo ran; the Analyze
                    // label is reset once the undo has run.
                    researcher.AnalyzeButtonLabel = "Analyse";

                    // If WordRake edits are present, the user must confirm. OK undoes them, and
                    // Cancel clears the pressed flag and leaves without running the job.
                    if (researcher != null && researcher.IsWordRakeClicked == true)
                    {
                        CustomMessageReturn result = CustomMessageBox.Show(CommonFunctions.GetFromResource("WordRakeContinueMessage"),
                            Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.BrandName,
                            CustomMessageButtons.OKCANCEL, CustomMessageIcons.Info);
                        if (result == CustomMessageReturn.OK)
                        {
                            UndoWordRake(researcher);
                        }
                        else
                        {
                            researcher.IsCitedCasesPressed = false;
                            this.Invalidate("btnShowCitedCases");
                            return;
                        }
                    }
                    // Set for both toggle directions; the untoggle branch below clears it again.
                    researcher.IsCitedCasesPressed = true;


                    // True means the toggle was switched on and the job runs; false means it was
                    // switched off and earlier results are undone.
                    if (isPressed == true)
                    {
                        //Instrument the usage for Get Cited Docs
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShowCitedCasesJob.ToString(), null, OfficeAppType.Outlook.ToString(), null, null, null, null, null));

                        // SetControlClicked switches the button into its clicked UI state before
                        // any processing starts.
                        DocumentOperation docOperation = DocumentOperation.CitedCases;
                        // Change button UI state
                        SetControlClicked(true, docOperation, researcher);


                        // Check if any text is present in the current selection.
                        if (selection == null || string.IsNullOrEmpty(selection.Text) || selection.Text.Length < 3)
                        {
                            // Selections of fewer than 3 characters count as no selection, so the
                            // whole document is processed; for example, a selected "ab" (length 2)
                            // becomes null here.
                            selection = null;
                        }
                        else
                        {
                            // The LoisLegal adaptation asks the user, and only Yes keeps the
                            // selection. Other adaptations keep the selection without asking and
                            // record it on the window.
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LoisLegal))
                            {
                                CustomMessageReturn res = CustomMessageBox.Show("You have selected text in the document. You can perform Get Cited Documents on just the selected text, or you can review the full document.",
                                    Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.BrandName,
                                    CustomMessageButtons.YESNO, CustomMessageIcons.Info);

                                if (res != CustomMessageReturn.YES)
                                {
                                    selection = null;
                                }
                            }
                            else
                            {
                                // Records the range and the range flag on the window only in the
                                // non-LoisLegal path; the flag is cleared again once the job
                                // returns.
                                researcher.WordRange = selection;
                                researcher.IsRangeSelected = true;
                            }
                        }

                        // Blocks until the modal progress form closes, because ShowCitedCasesJob
                        // calls ShowDialog.
                        this.ShowCitedCasesJob(researcher, DocumentOperation.CitedCases, selection);

                        // Cleared after the job returns, so the flag only covers this one run.
                        researcher.IsRangeSelected = false;

                        // On a completed run, PerformanceLog is also called at the end of
                        // ShowCitedCasesJob.
                        PerformanceLog(researcher);
                    }
                    else
                    {
                        // Untoggle path: clears the pressed flag, undoes the displayed results
                        // through the notifier, and restores both default labels.
                        researcher.IsCitedCasesPressed = false;
                        researcher.Notifier.UndoShowCitedCases();
                        // Reset Button Label
                        researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                        // Reset Button Label
                        researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                        this.Invalidate("btnShowCitedCases");
                    }

                }
            }
            catch (Telbeno.Zalsatia.ExceptionHandler.TelbenoServiceException lmoError)//Added to handle Service Exception.
            {
                // Service exceptions show their own message text to the user; the other catch
                // blocks show a generic resource message.
                this.Invalidate("btnShowCitedCases");
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }
                // The final 0 argument is MessageBoxOptions with no options set.
                MessageBox.Show(lmoError.Message, CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(lmoError);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.LmoServiceInternalError.ToString(), lmoError.Message, lmoError.StackTrace, OfficeAppType.Outlook.ToString()));
                // The detail string has the form "wa_ErrorMessage:<message>|<session id>||".
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShowCitedCasesJob.ToString(), InstrumentationCategory.ShowCitedCasesJob.ToString(), OfficeAppType.Outlook.ToString(), null, null, null, null, "wa_ErrorMessage:" + lmoError.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (NullReferenceException nullRefException)
            {
                // Set the value of Invalidate property button ShowCitedCases to true.
                this.Invalidate("btnShowCitedCases");
                // Same cleanup as for service errors, but the user sees the generic message rather
                // than the exception text.
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }
                // Shown as a warning, whereas a service exception is shown as an error.
                MessageBox.Show(CommonFunctions.GetFromResource("GenericUserMessageOnFinalException"), CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(nullRefException);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.LmoServiceInternalError.ToString(), nullRefException.Message, nullRefException.StackTrace, OfficeAppType.Outlook.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShowCitedCasesJob.ToString(), InstrumentationCategory.ShowCitedCasesJob.ToString(), OfficeAppType.Outlook.ToString(), null, null, null, null, "wa_ErrorMessage:" + nullRefException.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            catch (Exception exception)
            {
                // Any other exception, including those propagated from ShowCitedCasesJob, ends
                // here.
                this.Invalidate("btnShowCitedCases");
                if (researcher != null)
                {
                    researcher.IsProcessing = false;
                }
                // Unlike the two blocks above, this one records only the usage log and no
                // InstrumentError entry.
                MessageBox.Show(CommonFunctions.GetFromResource("GenericUserMessageOnFinalException"), CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0);
                AddInTrace.WriteException(exception);
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShowCitedCasesJob.ToString(), InstrumentationCategory.ShowCitedCasesJob.ToString(), OfficeAppType.Outlook.ToString(), null, null, null, null, "wa_ErrorMessage:" + exception.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString() + "||"));
            }
            finally
            {
                // Set the arrow cursor
                if (researcher != null)
                {
                    // Runs on every path, including the early returns, so the wait cursor never
                    // remains.
                    researcher.ShowNormalCursor();
                }

                //Logging the instrumentation details for the functionality pull cite
                if (isPressed == true)
                {
                    // Performance is reported only for the toggle-on path, matching where the job
                    // actually runs.
                    InstrumentationHelper.ShowPerformanceMessage("Get Cited Docs");
                }

                // The flag is cleared before signing out, so one occurrence triggers one sign-out.
                if (AuthenticationExceptionThrown)
                {
                    AuthenticationExceptionThrown = false;
                    // If authentication fails then show authentication errors.
                    Telbeno.Zalsatia.Client.Facade.SignOutFromLmo();
                }

                // Any non-blank progress message is shown as an error dialog after the handler
                // finishes; whitespace-only text is skipped by the Trim check.
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    DialogService.ShowDialog(ProgressBarStatus.ProgressMessageText, CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Method performs the operation that is required fo Identyify Cited Cases.
        /// </summary>
        /// <param name="researcher">researcher</param>
        /// <param name="docOperation">docOperation</param>
        private void ShowCitedCasesJob(IOfficeWindow researcher, DocumentOperation docOperation, Microsoft.Office.Interop.Word.Range selectedRange = null)
        {

            // try/finally with no catch: exceptions propagate to OnShowCitedCasesJobClick after
            // the cursor is restored.
            try
            {
                // Set Cursor to Wait State
                researcher.ShowWaitCursor();

                // Reset Button Label
                researcher.Notifier.UndoShowCitedCases();

                // Labels are reset before the run, so a failed or cancelled run does not leave the
                // undo labels of an earlier run.
                researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                researcher.AnalyzeLabel = string.Empty;
                // Invalidates the background buttons so the ribbon re-reads the reset labels.
                Telbeno.Zalsatia.Ribbon.Helpers.InvalidateRibbonButtons.InvalidateBackgroundButtons(this.m_ribbon);

                // Check whether document is empty. If yes, don't reach the server
                if (CommonFunctions.IsDocumentEmpty(researcher.Document))
                {
                    // An empty document unsets the control and refreshes the ribbon controls
                    // without contacting the server.
                    this.SetControlClicked(false, docOperation, researcher);
                    ToggleControls(m_ribbon);
                    return;
                }

                // The result type only chooses the progress form type. With hyperlinks off and
                // signals hidden it is BasicPullCite, otherwise CitedCases; a non-null selection
                // outside LoisLegal switches to the matching Analyze variant.
                DocumentOperation resultDocType = DocumentOperation.CitedCases;

                if (!Preferences.Current.IncludeHyperlinkinGCD
                        && Preferences.Current.DoNotShowSignalsGCD)
                {
                    resultDocType = DocumentOperation.BasicPullCite;
                }

                if (selectedRange != null)
                {
                    if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.LoisLegal))
                    {
                        // Follow same execution as Analyze code if options are off
                        if (!Preferences.Current.IncludeHyperlinkinGCD
                           && Preferences.Current.DoNotShowSignalsGCD)
                        {
                            // Example: IncludeHyperlinkinGCD false, DoNotShowSignalsGCD true and a
                            // selected range give BasicPullCiteAnalyze; any other combination with
                            // a selection gives CitedCasesAnalyze.
                            resultDocType = DocumentOperation.BasicPullCiteAnalyze;
                        }
                        else
                        {
                            resultDocType = DocumentOperation.CitedCasesAnalyze;
                        }
                    }
                }


                // docOperation, not resultDocType, is passed to ShowCitedCases; the form is
                // disposed when the using block ends.
                using (var progressScreen = new ProgressForm(resultDocType, false))
                {
                    // Exposes the progress form on the window object for the duration of the job.
                    researcher.ProgressBar = progressScreen;

                    // The dispatcher is captured lazily from the current thread on first use and
                    // reused afterwards.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                    }

                    // BeginInvoke only queues the work, so it runs once ShowDialog starts pumping
                    // messages and the progress form is already on screen while ShowCitedCases
                    // executes.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(delegate
                    {
                        this.ShowCitedCases(researcher, docOperation, progressScreen, selectedRange); // Call ShowCitedCases method
                    }));
                    
                    // Blocks until the progress form closes.
                    progressScreen.ShowDialog();


                    // A false ScreenResult returns the control, the flags and the labels to their
                    // not-run state.
                    if (progressScreen.ScreenResult == false)
                    {
                        this.SetControlClicked(false, docOperation, researcher);// Change Button UI State
                        researcher.IsProcessing = false;
                        // Reset Button Label
                        researcher.IsCitedCasesPressed = false;
                        researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                        // Reset Button Label
                        researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                        Telbeno.Zalsatia.Ribbon.Helpers.InvalidateRibbonButtons.InvalidateBackgroundButtons(this.m_ribbon);
                        return;
                    }
                    // Success path: the labels switch to their undo captions, so the next click on
                    // the toggle undoes the results.
                    researcher.AnalyzeButtonLabel = "Analyse";
                    // Update Button Label
                    researcher.CasesandLegislationButtonLabel = "Undo C&&L Links";
                    // Update Button Label
                    researcher.GetCitedDocButtonLabel = "Undo Get Cited Docs";
                    Telbeno.Zalsatia.Ribbon.Helpers.InvalidateRibbonButtons.InvalidateBackgroundButtons(this.m_ribbon);
                }
                // Reached only on the success path, after the progress form has been disposed.
                PerformanceLog(researcher);

            }
            finally
            {
                //// Set the arrow cursor
                if (researcher != null)
                {
                    // The null check guards against a null window, since this method does not
                    // check researcher before its first use.
                    researcher.ShowNormalCursor();
                }
            }
        }
    }
}
