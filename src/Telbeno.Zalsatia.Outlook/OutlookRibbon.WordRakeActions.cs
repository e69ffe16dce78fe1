/*
 * Handles the ribbon buttons that act on WordRake editing suggestions in Outlook. Each accept or
 * reject handler does nothing when wordRakeManager is null. Otherwise it applies its action
 * through the manager. Once the manager reports no pending suggestion, the handler resolves the
 * Office window from the control's context and calls UndoWordRake, which closes the session,
 * resets the pressed state and refreshes the rake icon. Each handler logs an instrumentation
 * event, and on any exception it shows a resource-based error box and writes the exception to the
 * trace. The feedback menu handler routes to WordRake feedback or general feedback depending on
 * whether a suggestion is selected.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Ribbon.Helpers;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Outlook = Microsoft.Office.Interop.Outlook;
using WordDocument = Microsoft.Office.Interop.Word.Document;
using Exception = System.Exception;

namespace Telbeno.Zalsatia.Outlook
{
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        #region OnActions

        #region WordRake Methods


        /// <summary>
        /// Applies AcceptGotoNext. The window lookup and UndoWordRake run only when that leaves no
        /// pending suggestion, so the session stays open while suggestions remain.
        /// </summary>
        public void OnAcceptGotoNextClick(IRibbonControl ctrl)
        {
            try
            {
                if (wordRakeManager != null)
                {
                    //Phase 9 Use Case 8 (Start) : Accept and Go to next suggestion
                    wordRakeManager.AcceptGotoNext();
                    if (!wordRakeManager.HasPendingSuggestion())
                    {
                        // When ctrl is null, a new empty object is passed as the context, so
                        // GetOfficeWindow never receives null.
                        object outlkContext = new object();
                        if (ctrl != null)
                        {
                            outlkContext = ctrl.Context;
                        }
                        // The window found here goes to UndoWordRake, which skips the document
                        // collapse and the pressed-state reset if it is null.
                        IOfficeWindow researcher = Manager.GetOfficeWindow(outlkContext);
                        UndoWordRake(researcher);
                    }
                    // The event is logged only after the action call returns. If the action
                    // throws, the catch shows the error box and nothing is logged.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                                        InstrumentationFunctionality.AcceptGotoNextClick.ToString(),
                                                                        InstrumentationCategory.IsSelected.ToString(),
                                                                        OfficeAppType.Outlook.ToString(), null, null, null, null, null));
                    //Phase 9 Use Case 8 (End) : Accept and Go to next suggestion
                }



            }
            catch (Exception ex)
            {
                // The user sees a generic WordRake error taken from resources, and the exception
                // details go only to the trace.
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                            CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                            (MessageBoxOptions)0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Follows the same flow as OnAcceptGotoNextClick, with wordRakeManager.Accept as the
        /// action and AcceptAllClick as the logged event.
        /// </summary>
        public void OnAcceptAllClick(IRibbonControl ctrl)
        {
            try
            {
                if (wordRakeManager != null)
                {
                    wordRakeManager.Accept();
                    if (!wordRakeManager.HasPendingSuggestion())
                    {
                        object outlkContext = new object();
                        if (ctrl != null)
                        {
                            outlkContext = ctrl.Context;
                        }
                        IOfficeWindow researcher = Manager.GetOfficeWindow(outlkContext);
                        UndoWordRake(researcher);
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                                        InstrumentationFunctionality.AcceptAllClick.ToString(),
                                                                        InstrumentationCategory.IsSelected.ToString(),
                                                                        OfficeAppType.Outlook.ToString(), null, null, null, null, null));
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                            CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                            (MessageBoxOptions)0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one logs the RejectClick event before Reject runs, so
        /// the event is recorded even if Reject then throws.
        /// </summary>
        public void OnRejectClick(IRibbonControl ctrl)
        {
            try
            {
                if (wordRakeManager != null)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                                        InstrumentationFunctionality.RejectClick.ToString(),
                                                                        InstrumentationCategory.IsSelected.ToString(),
                                                                        OfficeAppType.Outlook.ToString(), null, null, null, null, null));
                    wordRakeManager.Reject();
                    if (!wordRakeManager.HasPendingSuggestion())
                    {
                        object outlkContext = new object();
                        if (ctrl != null)
                        {
                            outlkContext = ctrl.Context;
                        }
                        IOfficeWindow researcher = Manager.GetOfficeWindow(outlkContext);
                        UndoWordRake(researcher);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                           CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                           MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                           (MessageBoxOptions)0);
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Follows the same flow, with RejectAll as the action and its event logged after the
        /// action succeeds.
        /// </summary>
        public void OnRejectAllClick(IRibbonControl ctrl)
        {
            try
            {
                if (wordRakeManager != null)
                {
                    wordRakeManager.RejectAll();
                    if (!wordRakeManager.HasPendingSuggestion())
                    {
                        object outlkContext = new object();
                        if (ctrl != null)
                        {
                            outlkContext = ctrl.Context;
                        }
                        IOfficeWindow researcher = Manager.GetOfficeWindow(outlkContext);
                        UndoWordRake(researcher);
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                                        InstrumentationFunctionality.RejectAllClick.ToString(),
                                                                        InstrumentationCategory.IsSelected.ToString(),
                                                                        OfficeAppType.Outlook.ToString(), null, null, null, null, null));
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                (MessageBoxOptions)0);

                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Follows the same flow, with RejectGotoNext as the action.
        /// </summary>
        public void OnRejectGotoNextClick(IRibbonControl ctrl)
        {
            try
            {
                if (wordRakeManager != null)
                {
                    wordRakeManager.RejectGotoNext();
                    if (!wordRakeManager.HasPendingSuggestion())
                    {
                        object outlkContext = new object();
                        if (ctrl != null)
                        {
                            outlkContext = ctrl.Context;
                        }
                        IOfficeWindow researcher = Manager.GetOfficeWindow(outlkContext);
                        UndoWordRake(researcher);
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                                        InstrumentationFunctionality.RejectGotoNextClick.ToString(),
                                                                        InstrumentationCategory.IsSelected.ToString(),
                                                                        OfficeAppType.Outlook.ToString(), null, null, null, null, null));
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(CommonFunctions.GetFromResource("WordRakeErrorMessage"),
                           CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                           MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                           (MessageBoxOptions)0);

                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Tears down the WordRake session for a window. With a null researcher, only CloseRake
        /// (when a manager exists) and the icon refresh run.
        /// </summary>
        public override void UndoWordRake(IOfficeWindow researcher)
        {
            if (wordRakeManager != null)
            {
                // CloseRake runs whenever a manager exists, even if researcher is null.
                wordRakeManager.CloseRake();
                if (researcher != null)
                {//Close leaves document word pane icon, so to remove it use Collapse
                    // Type.Missing lets Word use its default collapse direction, toward the start
                    // of the content.
                    researcher.Document.Content.Collapse(Type.Missing);
                }
            }

            // This block is guarded separately from the manager check, so the pressed state is
            // reset even when no manager exists.
            if (researcher != null)
            {
                // The cast to OfficeWindow requires researcher to be that concrete type. Because
                // of the dynamic cast, IsWordRakePressed is resolved at run time on whatever
                // wrapper GetActiveOutlookWrapperItem returns.
                SetControlClicked(false, DocumentOperation.WordRake, researcher);
                ((dynamic)GetActiveOutlookWrapperItem(((OfficeWindow)researcher).OutlookWindow)).IsWordRakePressed = false;
            }

            // Runs in every case, so the icon is refreshed even when nothing else was reset.
            InvalidateRakeIcon();
        }

        /// <summary>
        /// Unlike the click handlers, this method creates a WordRakeOutlookManager when the field
        /// is null, so the field holds a manager afterward unless construction failed.
        /// </summary>
        public bool HasPendingWordRakeSuggestion(Inspector insp)
        {
            bool hasPendingSuggestion = false;
            try
            {
                if (wordRakeManager == null)
                {
                    wordRakeManager = new WordRakeOutlookManager();
                }
                hasPendingSuggestion = wordRakeManager.HasPendingSuggestion(insp);
            }
            catch (Exception ex)
            {
                // Failures are only traced here, and the method falls through to return false.
                AddInTrace.WriteException(ex);
            }

            // False is returned both when no suggestion is pending and when the check threw.
            return hasPendingSuggestion;
        }

        /// <summary>
        /// Passes each of the three WordRake control ids to Invalidate.
        /// </summary>
        public void InvalidateWordRakeButtons()
        {
            Invalidate("btnWordRake");
            Invalidate("btnWordRakeAccept");
            Invalidate("btnWordRakeReject");
        }

        /// <summary>
        /// Initialization goes through the static WordRakeOutlookManager.Current, not the
        /// wordRakeManager field used by the click handlers.
        /// </summary>
        public void InitWordRake()
        {
            WordRakeOutlookManager.Current.InitWordRake();
        }

        #endregion

        #region other buttons event
        #endregion

        #endregion

        #region Private Methods





        #endregion

        #region Functions



        /// <summary>
        /// The context falls back to an empty object, as in the click handlers.
        /// IsSuggestionSelected receives the control itself, while the chosen feedback handler
        /// receives only the context.
        /// </summary>
        public void OnMenuFeedbackLinkClick(IRibbonControl ctrl)
        {
            try
            {
                object outlkContext = new object();
                if (ctrl != null)
                {
                    outlkContext = ctrl.Context;
                }
                if (IsSuggestionSelected(ctrl))
                {
                    OnWordRakeFeedbackClick(outlkContext);
                }
                else
                {
                    OnMenuFeedbackClick(outlkContext);
                }

            }
            catch (Exception ex)
            {
                // Errors here are only traced, and unlike in the WordRake handlers, no message box
                // is shown.
                AddInTrace.WriteException(ex);
            }

        }


        #endregion
    }
}
