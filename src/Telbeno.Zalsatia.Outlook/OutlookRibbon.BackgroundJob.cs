/*
 * Runs or undoes a background analysis of the message being edited in Outlook when a ribbon toggle
 * is pressed or released. OnBackgroundJobClick validates forms and finds the Office window for the
 * ribbon context. It rejects empty documents and may undo a prior WordRake pass. It then either
 * maps the control id to a DocumentOperation and calls ExecuteBackgroundJob, or reverts the
 * analysis. ExecuteBackgroundJob clears earlier results, queues ExecuteBackground on the UI
 * dispatcher and blocks on a modal progress form until it closes, then sets the button labels.
 * Failures are shown, traced and instrumented, and the finally block clears the window's
 * processing flag whenever a window was resolved.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Ribbon.Helpers;
using System;
using System.Diagnostics.CodeAnalysis;
using Office = Microsoft.Office.Core;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using System.Runtime.InteropServices;
using CommonFunctions = Telbeno.Zalsatia.Common.CommonFunctions;

namespace Telbeno.Zalsatia.Outlook
{
    /// <summary>
    /// OutLook add-in operations.
    /// </summary>
    public partial class OutlookRibbon : AbstractRibbon, Office.IRibbonExtensibility, IRibbon, IDisposable
    {
        /// <summary>
        /// Ribbon callback shared by the background-analysis buttons: isPressed true runs the
        /// operation chosen by ctrl.Id, false undoes the current analysis on the window.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods")]
        public override void OnBackgroundJobClick(IRibbonControl ctrl, bool isPressed)
        {
            // Declared outside the try so the finally block can reset IsProcessing on whichever
            // window was resolved, even after an exception.
            IOfficeWindow researcher = null;

            #region ErrorHandling

            try
            {
                // Set before any work so that ShowPerformanceMessage in the finally block has
                // parameters to report for this click.
                InstrumentationHelper.SetPerformanceParameters();

                AddInTrace.WriteError("Background is clicked");

                // When validation fails, the background buttons are invalidated and the method
                // returns without touching the window or document.
                if (!Facade.ValidateAndOpenForms())
                {
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    return;
                }

                // A null ctrl falls back to a plain object, so GetOfficeWindow always gets a
                // non-null context; without a control the run path further down is never taken.
                object context = new object();
                if (ctrl != null)
                {
                    context = ctrl.Context;
                }
                researcher = Manager.GetOfficeWindow(context, true);
                DocumentOperation docOperation = DocumentOperation.UNDEFINED;

                // The selection is captured before any labels or document state change; it stays
                // null when no window was found.
                Range selectedRange = researcher?.Document.Application.Selection.Range;
                if (researcher != null)
                {
                    // The Outlook application is cached from the first context that resolves a
                    // window; the dynamic read means a context with no Application member fails at
                    // run time and ends in the general catch.
                    if (m_OutlookApp == null)
                    {
                        m_OutlookApp = ((dynamic)context).Application;
                    }

                    // An empty document is rejected before the item wrapper or any labels are
                    // changed.
                    if (CommonFunctions.IsDocumentEmpty(researcher.Document))
                    {
                        this.DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }

                    // The active item wrapper, when there is one, records whether the toggle is
                    // now on or off.
                    dynamic activeOutlookItemWrapper = this.GetActiveOutlookWrapperItem(context, researcher);
                    if (activeOutlookItemWrapper != null)
                    {
                        activeOutlookItemWrapper.IsBackgroundPressed = isPressed;
                    }

                    // Close Cites and Stats task pane
                    researcher.Notifier.UndoShowCitedCases();

                    // Sets the Cases and Legislation button label
                    researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                    // These label resets and the invalidate that follows happen on both the run
                    // and the undo path.
                    researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);

                    // If a WordRake pass is active, the user must agree to undo it first;
                    // answering No clears AnalyzeLabel and abandons the click, so an analysis
                    // never starts over WordRake changes.
                    if (researcher != null && researcher.IsWordRakeClicked)
                    {
                        if (CustomMessageBox.Show(CommonFunctions.GetFromResource("WordRakeContinueMessage"),
                                TelbenoConfiguration.TelbenoConfigurationInstance.BrandName,
                                CustomMessageButtons.YesNo, CustomMessageIcons.Question) == CustomMessageReturn.Yes)
                        {
                            UndoWordRake(researcher);
                        }
                        else
                        {
                            researcher.AnalyzeLabel = String.Empty;
                            InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                            return;
                        }
                    }

                    // Only a pressed toggle that came from a real control runs an operation; a
                    // release, or a press with a null ctrl, takes the undo path.
                    if (isPressed && ctrl != null)
                    {
                        // The usage event name joins the metric and the control id, e.g. pressing
                        // btnLawyers logs "CreateDocumentMetrics:btnLawyers".
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                            string.Concat(InstrumentationFunctionality.CreateDocumentMetrics.ToString(), ":", ctrl.Id.ToString()),
                            null, OfficeAppType.OutlookMessage.ToString(), null, null, null, null, null));

                        // An id not listed here leaves docOperation as UNDEFINED, and the run
                        // still proceeds with that value.
                        switch (ctrl.Id)
                        {
                            case "btnAnalyze":
                            case "btnFindAll":
                                // btnAnalyze and btnFindAll share one mapping: the Drafting
                                // adaptation gives FIND_ALL, every other adaptation gives ANALYZE.
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.Drafting)
                                {
                                    docOperation = DocumentOperation.FIND_ALL;
                                }
                                else
                                {
                                    docOperation = DocumentOperation.ANALYZE;
                                }
                                break;
                            case "btnCompanies":
                                docOperation = DocumentOperation.COMPANIES;
                                break;
                            case "btnLawyers":
                                docOperation = DocumentOperation.LAWYERS;
                                break;
                            case "btnLegalTerms":
                                docOperation = DocumentOperation.LEGALTERMS;
                                break;
                            case "btnLinkShepSignals":
                                docOperation = DocumentOperation.LINK_SHEPS_SIGNALS;
                                break;
                            case "btnDefinedTerms":
                                docOperation = DocumentOperation.DEFINED_TERMS;
                                break;
                            case "btnPrecedents":
                                docOperation = DocumentOperation.PRECEDENTS;
                                break;
                            case "btnClauses":
                                docOperation = DocumentOperation.CLAUSES;
                                break;
                            case "btnLawfirms":
                                docOperation = DocumentOperation.LAWFIRMS;
                                break;
                            case "btnJudges":
                                docOperation = DocumentOperation.JUDGES;
                                break;
                            case "btnOrganizations":
                                docOperation = DocumentOperation.ORGANIZATIONS;
                                break;
                            case "btnAttorneys":
                                docOperation = DocumentOperation.ATTORNEYS;
                                break;
                            case "btnLegislationtitles":
                                docOperation = DocumentOperation.LEGISLATION_TITLES;
                                break;
                            case "btnForms":
                                docOperation = DocumentOperation.GENERIC_FORMS;
                                break;
                        }
                        // The pressed control's Tag is stored as the window's AnalyzeLabel for
                        // this run.
                        researcher.AnalyzeLabel = ctrl.Tag;

                        this.SetControlClicked(true, docOperation, researcher);
                        this.ToggleControls(m_ribbon);
                        // A selection is used only if it has at least three characters and the
                        // adaptation is not Drafting; e.g. a two-character selection is dropped to
                        // null, which ExecuteBackgroundJob treats as no selection.
                        if ((selectedRange == null) || (String.IsNullOrEmpty(selectedRange.Text)) 
                            || (selectedRange.Text.Length < 3)
                            || (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Drafting)))
                        {
                            selectedRange = null;
                        }
                        else
                        {
                            // WordRange and IsRangeSelected tell the window that this run is
                            // limited to the selection.
                            researcher.WordRange = selectedRange;
                            researcher.IsRangeSelected = true;
                        }
                        this.ExecuteBackgroundJob(researcher, docOperation, selectedRange);

                        // The selection flag is cleared once ExecuteBackgroundJob returns, whether
                        // the run completed or was abandoned on the progress form.
                        researcher.IsRangeSelected = false;
                        this.PerformanceLog(researcher);
                    }
                    else
                    {
                        // Undo path: marks the operation as no longer clicked before the analysis
                        // is reverted.
                        this.SetControlClicked(false, docOperation, researcher);

                        //this makes the label undefined if undo is clicked
                        researcher.AnalyzeLabel = String.Empty;

                        this.ToggleControls(m_ribbon);
                        // Reverts the earlier analysis, and the button label goes back to
                        // "Analyse" so the next press starts a new run.
                        RibbonHelper.ExecuteUndoAnalyze(researcher);
                        researcher.AnalyzeButtonLabel = "Analyse";
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    }
                }
            }
            catch (TelbenoServiceException telbenoEx)
            {
                // Service exceptions show their own message, while the other handlers show the
                // generic AnalyzeError resource text.
                System.Windows.Forms.MessageBox.Show(telbenoEx.Message,
                    CommonFunctions.GetFromResource("ZalsaRenCaption"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                AddInTrace.WriteException(telbenoEx);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Functionality.ToString(), telbenoEx.Message, telbenoEx.StackTrace, OfficeAppType.OutlookMessage.ToString()));
                // Code and Case adaptations log under Create_Document_Metrics and others under
                // CreateDocumentMetrics; the extra data reads "wa_ErrorMessage:<message>|<session
                // id>||".
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Code) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Case)) ?
                                                              InstrumentationFunctionality.Create_Document_Metrics.ToString() : InstrumentationFunctionality.CreateDocumentMetrics.ToString(), InstrumentationCategory.Usage.ToString(), OfficeAppType.OutlookMessage.ToString(), null, null, null, null,
                                                              "wa_ErrorMessage:" + telbenoEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString()
                                                              + "||"));
            }
            catch (NullReferenceException nullEx)
            {
                // Handled like the general case below: a generic message, a trace entry, an error
                // event and a usage event.
                System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("AnalyzeError"),
                    CommonFunctions.GetFromResource("ZalsaRenCaption"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                AddInTrace.WriteException(nullEx);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Functionality.ToString(), nullEx.Message, nullEx.StackTrace, OfficeAppType.OutlookMessage.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Code) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Case)) ?
                                                              InstrumentationFunctionality.Create_Document_Metrics.ToString() : InstrumentationFunctionality.CreateDocumentMetrics.ToString(), InstrumentationCategory.Usage.ToString(), OfficeAppType.OutlookMessage.ToString(), null, null, null, null,
                                                              "wa_ErrorMessage:" + nullEx.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString()
                                                              + "||"));
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(CommonFunctions.GetFromResource("AnalyzeError"),
                    CommonFunctions.GetFromResource("ZalsaRenCaption"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Functionality.ToString(), ex.Message, ex.StackTrace, OfficeAppType.OutlookMessage.ToString()));
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Code) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Case)) ?
                                                              InstrumentationFunctionality.Create_Document_Metrics.ToString() : InstrumentationFunctionality.CreateDocumentMetrics.ToString(), InstrumentationCategory.Usage.ToString(), OfficeAppType.OutlookMessage.ToString(), null, null, null, null,
                                                              "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Preferences.Current.LNSessionId.ToString()
                                                              + "||"));
            }
            #endregion
            finally
            {
                // The flag is cleared before signing out so that a later click does not sign out a
                // second time.
                if (this.AuthenticationExceptionThrown)
                {
                    this.AuthenticationExceptionThrown = false;
                    Facade.SignOutFromZalsatia();
                }
                if (isPressed)
                {
                    // Performance is reported only for presses, matching the runs that called
                    // PerformanceLog.
                    InstrumentationHelper.ShowPerformanceMessage("OnBackgroundClick");
                }
                if (researcher != null)
                {
                    // Cleared here so the window is not left in a processing state after a return,
                    // a cancel or an exception.
                    researcher.IsProcessing = false;
                }
            }
        }

        /// <summary>
        /// Executes analyze background thread needs to be run in background.
        /// </summary>
        private void ExecuteBackgroundJob(IOfficeWindow researcher, DocumentOperation docOperation, Range selectedRange)
        {
            #region ExecuteBackgroundJob Exception Handling
            // Errors here are traced and rethrown, so the caller's handlers show the message and
            // record the instrumentation.
            try
            {
                researcher.ShowWaitCursor();
                // Any earlier analysis is reverted first, so results from a previous run are
                // cleared before the new one starts.
                RibbonHelper.ExecuteUndoAnalyze(researcher);

                // Emptiness is checked again after the undo; an empty document resets the clicked
                // state and label and returns without showing the progress form.
                if (CommonFunctions.IsDocumentEmpty(researcher.Document))
                {
                    this.SetControlClicked(false, docOperation, researcher);
                    researcher.AnalyzeLabel = String.Empty;
                    this.ToggleControls(m_ribbon);
                    return;
                }

                // The progress form shows FIND_ALL_SELECTION only when a selection was passed and
                // the adaptation is not Drafting; otherwise it shows FIND_ALL, whatever
                // docOperation is.
                DocumentOperation threadStartDocOperation = DocumentOperation.FIND_ALL;
                if (selectedRange != null)
                {
                    if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Drafting))
                    {
                        threadStartDocOperation = DocumentOperation.FIND_ALL_SELECTION;
                    }
                }

                using (ProgressForm progressScreen = new ProgressForm(threadStartDocOperation, false))
                {
                    // The dispatcher is captured from the calling thread the first time it is
                    // needed and reused on later runs.
                    if (UIThreadSynchronization.Dispatcher == null)
                    {
                        UIThreadSynchronization.Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    }
                    // BeginInvoke only queues ExecuteBackground at Render priority; it runs once
                    // this thread pumps messages inside ShowDialog, so the progress form already
                    // exists when the work starts and can receive its progress.
                    UIThreadSynchronization.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
                        new Action(() => ExecuteBackground(researcher, docOperation, progressScreen, selectedRange)));

                    // Blocks until the progress form closes, which ends the run.
                    progressScreen.ShowDialog();

                    // A false ScreenResult resets the clicked state, label, processing and
                    // analyzed flags and button label, so the toggle returns to its "Analyse"
                    // state.
                    if (!progressScreen.ScreenResult)
                    {
                        this.SetControlClicked(false, docOperation, researcher);
                        researcher.AnalyzeLabel = String.Empty;
                        researcher.IsProcessing = false;
                        researcher.IsAnalyzed = false;
                        researcher.AnalyzeButtonLabel = "Analyse";
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                        return;
                    }

                    // Sets the Cases and Legislation button label
                    researcher.AnalyzeButtonLabel = "Undo Analyse Links";
                    // On success the analyse button becomes "Undo Analyse Links" and the other two
                    // labels are reset to their defaults.
                    researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                    researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                }
                // Reached after a completed run and also after the early return for an empty
                // document inside the using block is skipped, but not after a cancel.
                this.PerformanceLog(researcher);
            }
            catch (Exception exception)
            {
                // The exception is traced here and rethrown unchanged so the caller can still
                // choose the message shown to the user.
                AddInTrace.WriteException(exception);
                throw;
            }
            #endregion
        }

    }
}
