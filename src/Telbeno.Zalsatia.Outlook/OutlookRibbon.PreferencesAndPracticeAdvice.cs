/*
 * Handles the Outlook ribbon callbacks for the preference forms, the right-hand search pane,
 * practice-advice search and browse, work folders, entitlement-based visibility and the save
 * events. Most click handlers get an IOfficeWindow from the control's context through Manager and
 * use its IsProcessing flag as a guard, so a click made while that window is busy does nothing.
 * They clear the flag again on success and in their catch blocks. Click handlers write an
 * instrumentation record before opening a form or pane, and another carrying the error message and
 * session id when the action fails. Visibility callbacks read Preferences.Current entitlements and
 * return false when an exception occurs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Outlook.Wrappers;


using Exception = System.Exception;
using Inspector = Microsoft.Office.Interop.Outlook.Inspector;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using Outlook = Microsoft.Office.Interop.Outlook;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Ribbon.Helpers;

namespace Telbeno.Zalsatia.Outlook {
    /// <summary>
    /// Definition for Ribbon Object
    /// </summary>
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable {
        #region HandleRibbonEvents
        /// <summary>
        /// Event handler for Preference button
        /// </summary>
        /// <param name="ctrl">IRibbonControl object</param>
        public void OnCitePreferencesClick(IRibbonControl ctrl) {
            // The trace entry is written before the null check, so a click is recorded even when
            // no control is passed.
            AddInTrace.WriteInfo("Preferences is clicked");
            // A null control returns here, before any window is looked up, so there is no
            // IsProcessing flag to clear.
            if (ctrl == null) {
                //custom message should be shown if exception occurred to user is well documented in the requirement
                MessageBox.Show(CommonFunctions.GetFromResource("PreferenceControlNullMsg"), CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            IOfficeWindow window = null;
            try {
                window = Manager.GetOfficeWindow(ctrl.Context);
                // If the window is already busy, the click is ignored. On success the flag is
                // cleared after the ribbon refresh; on failure each catch clears it.
                if (!window.IsProcessing) {
                    window.IsProcessing = true;
                    // The control id picks the form. "btnEditthislist" opens the cite-template
                    // preferences and "btnPracticeAdvicePreferences" opens the LPA page. Any other
                    // id opens preferences through the suggestion-dialog path, and its
                    // instrumentation uses the same CTP_PREFERENCE_OPEN functionality as the first
                    // branch.
                    if (ctrl.Id == "btnEditthislist") {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                    InstrumentationFunctionality.CTP_PREFERENCE_OPEN.ToString(),
                                    InstrumentationCategory.SO.ToString(),
                                    OfficeAppType.Outlook.ToString(),
                                    null, null, null, null, null));
                        Client.Facade.ShowPreferenceForm(PreferenceCallerType.RHP_CiteTemplatePreference);
                    } else if (ctrl.Id == "btnPracticeAdvicePreferences") {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                    InstrumentationFunctionality.LPA_PREFERENCE_OPEN.ToString(),
                                    InstrumentationCategory.SO.ToString(),
                                    OfficeAppType.Outlook.ToString(),
                                    null, null, null, null, null));
                        Client.Facade.ShowPreferenceForm(PreferenceCallerType.RHP_LPAPreference);
                    } else {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                    InstrumentationFunctionality.CTP_PREFERENCE_OPEN.ToString(),
                                    InstrumentationCategory.SO.ToString(),
                                    OfficeAppType.Outlook.ToString(),
                                    null, null, null, null, null));
                        Client.Facade.ShowPreferenceFormFromSuggestionDialog();
                    }
                    
                    // Once the form call returns, cached preferences are reset and the whole
                    // ribbon is invalidated, so Office calls its state callbacks again against the
                    // reset values.
                    Preferences.Current.ResetPreferences();
                    m_ribbon.Invalidate();
                    window.IsProcessing = false;
                }
            } catch (TelbenoServiceException exception) {
                if (window != null)
                    window.IsProcessing = false;
                MessageBox.Show(exception.Message, CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                AddInTrace.WriteException(exception);
            } catch (NullReferenceException exception) {
                if (window != null)
                    window.IsProcessing = false;
                MessageBox.Show(CommonFunctions.GetFromResource("PreferencesError"), CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                AddInTrace.WriteException(exception);
            } catch (Exception) {
                if (window != null)
                    window.IsProcessing = false;
                // Any other exception is rethrown with its stack intact, but only after the flag
                // is cleared so the window does not stay busy.
                throw;
            }
        }

        /// <summary>
        /// This method is used to react to When you remain in back stage screen and change file when 
        /// user opens a file (or another mail item) in the Inspector window. 
        /// </summary>
        /// <param name="contextObject">
        /// The context for the current inspector of mail item.
        /// </param>
        public void OnShow(object contextObject) {
            // The context argument is not read here; the window comes from Manager.ActiveWindow
            // and is marked as having visited backstage. Failures are only logged.
            try {
                IOfficeWindow activeWindow = Manager.GetOfficeWindow(Manager.ActiveWindow);
                activeWindow.IsBackStageClicked = true;
            }
            catch (Exception exception) {
                AddInTrace.WriteException(exception);
            }
        }


        /// <summary>
        /// Opens the right-hand search pane. When ValidateAndOpenForms returns false, the method
        /// returns before any trace entry or window lookup.
        /// </summary>
        public void OnRhpSearchClick(IRibbonControl ctrl) {
            IOfficeWindow window = null;
            bool isPressed = false;
            try {
                if (!Client.Facade.ValidateAndOpenForms())
                    return;

                AddInTrace.WriteInfo("Search is clicked");
                // With a null control, a placeholder object stands in as context, so
                // GetOfficeWindow always receives a non-null argument. Its result is still checked
                // for null below.
                object context = new object();
                if (ctrl != null)
                {
                    context = ctrl.Context;
                }
                window = Manager.GetOfficeWindow(context);
                // Whatever SwitchPanesBetweenOldAndNew returns decides the rest: the pane is
                // opened only when it reports the toggle as pressed.
                isPressed = SwitchPanesBetweenOldAndNew(ctrl);
                if (window != null)
                {
                    if (isPressed)
                    {
                        if (!window.IsProcessing)
                        {
                            window.IsProcessing = true;
                            // The open event is logged with a null category, unlike the failure
                            // record below, which uses the SO category.
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                        InstrumentationFunctionality.RHP_OPEN.ToString(),
                                        null,
                                        OfficeAppType.Outlook.ToString(),
                                        null, null, null, null, null));
                            
                            //CTP Opening from the stored position TFS # 557395
                            window.Notifier.OpenRhp(window.Pane.Visible);
  
                        }

                        window.IsProcessing = false;

                    }
                    
                }
            } catch (Exception exception) {
                // On failure the progress bar is hidden and the flag cleared. Both the search menu
                // and the toggle are then invalidated so Office asks again for their state.
                if (window != null) {
                    window.Notifier.HideProgressBarOnRightPane();
                    window.IsProcessing = false;
                }
                m_ribbon.InvalidateControl("menuribbonsearch");
                m_ribbon.InvalidateControl("togglbtnSearch");
                AddInTrace.WriteException(exception, " ");
                // The last argument packs the error text. For example, message "Timeout" with
                // session id "abc" gives "wa_ErrorMessage:Timeout|abc||".
                Instrumentation.Current.InstrumentLog(
                        InstrumentationHelper.PrepareInstrumentationData(
                                InstrumentationFunctionality.RHP_OPEN.ToString(),
                                InstrumentationCategory.SO.ToString(),
                                OfficeAppType.Outlook.ToString(),
                                 null, null, null, null, "wa_ErrorMessage:" + exception.Message.ToString() + '|' + Preferences.Current.LNSessionId.ToString() + "||"));
            }
        }

        /// <summary>
        /// Updates the preferences of the user
        /// </summary>
        /// <param name="prefResponse">preference response</param>
        public void UpdatePreferences(UserPreferenceDataResponse prefResponse) {
            try {
                // Delegates to the base ribbon's implementation and only logs failures, so a bad
                // preference response never reaches the caller as an exception.
                base.UpdatePreferences(prefResponse);
            } catch (Exception exception) {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Gets the wrapper of the active explorer or inspector
        /// </summary>
        /// <param name="context">ribbon context</param>
        /// <param name="researcher">office window</param>
        /// <returns>wrapper item</returns>
        private object GetActiveOutlookWrapperItem(object context, IOfficeWindow researcher) {
            // The context's type selects the wrapper. An Explorer context matches the wrapper
            // holding the application's active explorer, an Inspector context matches the active
            // inspector, and any other context yields null.
            try {
                if (context is Explorer) {
                    return Globals.OutlookAddIn.ExplorerWrappers.FirstOrDefault(
                            explorer => explorer.Explorer == Globals.OutlookAddIn.Application.ActiveExplorer());
                }
                if (context is Inspector) {
                    InspectorWrapper inspectorWrapper = Globals.OutlookAddIn.InspectorWrappers.FirstOrDefault(
                            inspector => inspector.Inspector == Globals.OutlookAddIn.Application.ActiveInspector());
                    // The matched inspector wrapper also gets the selection-change event applied
                    // for the window's document. If no wrapper matched, or researcher is null,
                    // this call throws, and the catch logs and returns null.
                    inspectorWrapper.ApplySelectionChangeEvent(researcher.Document);
                    return inspectorWrapper;
                }
                return null;
            } catch (Exception exception) {
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        /// <summary>
        /// Reads the context menu xml
        /// </summary>
        /// <returns>context menu element</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        private static XElement GetContextMenuXml() {
            // The file path is built by plain string concatenation, so the common user folder path
            // must already end with a separator. A missing or malformed file ends in the catch and
            // yields null.
            try {
                string contextMenuXml = XDocument.Load(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoCommonUserFolderPath + "ContextMenuOutlook.xml").ToString();
                if (string.IsNullOrEmpty(contextMenuXml)) {
                    return null;
                }
                // The loaded document is serialized and parsed again, giving a standalone root
                // element that is not attached to the XDocument.
                return XElement.Parse(contextMenuXml);
            } catch (Exception exception) {
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        /// <summary>
        /// Checks the visibility of the folders group
        /// </summary>
        /// <param name="ctrl">IRibbonControl object</param>
        /// <returns>bool</returns>
        public bool GetFoldersGroupVisibility(IRibbonControl ctrl) {
            // Shown only for users with the LPA entitlement. A null control or any exception hides
            // the group.
            try {
                if (ctrl == null) {
                    return false;
                }
                return Preferences.Current.TelbenoUserEntitlement.LPA;
            } catch (Exception exception) {
                AddInTrace.WriteException(exception);
            }
            return false;
        }

        /// <summary>
        /// Checks the visibility of the precedent group
        /// </summary>
        /// <param name="ctrl">IRibbonControl object</param>
        /// <returns>bool</returns>
        public bool GetPrecedentGroupVisibility(IRibbonControl ctrl) {
            try {
                if (ctrl == null) {
                    return false;
                }
                // Requires both LPA and LPASearch, so a user entitled to LPA without search still
                // does not see the precedent group.
                return Preferences.Current.TelbenoUserEntitlement.LPA && Preferences.Current.TelbenoUserEntitlement.LPASearch;
            } catch (Exception exception) {
                AddInTrace.WriteException(exception);
            }
            return false;
        }

        /// <summary>
        /// User clicked the practice advice button.
        /// </summary>
        /// <param name="ctrl">IRibbonControl object.</param>
        /// <param name="isPressed">Whether to toggle or not.</param>
        public void OnPracticeAdviceClick(IRibbonControl ctrl, bool isPressed = true)
        {
            IOfficeWindow window = null;
            try
            {
                // On a failed validation, the background buttons are invalidated so Office
                // re-reads their state before the method returns.
                if (!Client.Facade.ValidateAndOpenForms())
                {
                    InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);
                    return;
                }
                AddInTrace.WriteInfo("Practical Guidance is clicked");

                // These placeholders let the code run with a null control. The id then stays empty
                // and matches no branch, and the ctrl != null test below skips every action.
                object context = new object();
                string id = string.Empty;
                if (ctrl != null)
                {
                    context = ctrl.Context;
                    id = ctrl.Id;

                }
                window = Manager.GetOfficeWindow(context);
                if (window != null)
                {
                    if (!window.IsProcessing && ctrl != null)
                    {
                        // The search path is taken for "togglbtnPracticeAdvice" only when the
                        // window has selected text, and always for "btnPracticeAdvice" and
                        // "btnMenuSearchInPracticeAdvice". Anything else, such as the toggle with
                        // nothing selected, goes to the "LPABrowse" branch.
                        if ((id == "togglbtnPracticeAdvice" && !string.IsNullOrEmpty(window.SelectedText))
                                    || id == "btnPracticeAdvice" || id == "btnMenuSearchInPracticeAdvice")
                        {
                            // The selection becomes the search text. Empty text opens the LPA
                            // pane, passing the pane's current visibility; non-empty text runs
                            // ShowPracticeAdvice with the "PracticeAdvice" mode.
                            window.SearchText = window.SelectedText;
                            if (string.IsNullOrEmpty(window.SearchText))
                            {
                                // The functionality field is "LPA", then the semicolon constant,
                                // then the control id, e.g. "LPA" + separator +
                                // "btnPracticeAdvice". The other branches below build it the same
                                // way.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                        InstrumentationFunctionality.LPA.ToString() + CommonConstant.SEMICOLON + ctrl.Id.ToString(),
                                                        null,
                                                        OfficeAppType.Outlook.ToString(),
                                                        null, null, null, null, null));
                                window.IsProcessing = true;


                                window.Notifier.OpenLPARhp(window.Pane.Visible);
                                isPressed = false;
                            }
                            else
                            {
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                        InstrumentationFunctionality.LPA.ToString() + CommonConstant.SEMICOLON + ctrl.Id.ToString(),
                                                        null,
                                                        OfficeAppType.Outlook.ToString(),
                                                        null, null, null, null, null));
                                window.IsProcessing = true;
                                window.Notifier.ShowPracticeAdvice(window.SearchText, "PracticeAdvice");
                            }
                        }
                        else
                        {
                            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                        InstrumentationFunctionality.LPA.ToString() + CommonConstant.SEMICOLON + ctrl.Id.ToString(),
                                                        null,
                                                        OfficeAppType.Outlook.ToString(),
                                                        null, null, null, null, null));
                            window.IsProcessing = true;
                            // Browse mode passes an empty search string with "LPABrowse", so any
                            // selected text is ignored on this path.
                            window.Notifier.ShowPracticeAdvice(string.Empty, "LPABrowse");
                        }

                    }
                    // Cleared after whichever branch ran, and also when none ran because the
                    // window was busy or ctrl was null.
                    window.IsProcessing = false;
                }
                // The toggle is invalidated on both success and failure, so Office queries its
                // pressed state again.
                m_ribbon.InvalidateControl("togglbtnPracticeAdvice");
            }
            catch (Exception exception)
            {
                if (window != null)
                {
                    window.Notifier.HideProgressBarOnRightPane();
                    window.IsProcessing = false;
                }
                // ctrl may be null here, so the id is read defensively. It is appended to the SO
                // category with the semicolon constant in the failure record.
                string controlId = ctrl != null && ctrl.Id != null ? ctrl.Id.ToString() : string.Empty;
                m_ribbon.InvalidateControl("togglbtnPracticeAdvice");
                AddInTrace.WriteException(exception);
                Instrumentation.Current.InstrumentLog(
                            InstrumentationHelper.PrepareInstrumentationData(
                                    InstrumentationFunctionality.LPA.ToString(),
                                    InstrumentationCategory.SO.ToString() + CommonConstant.SEMICOLON + controlId,
                                    OfficeAppType.Outlook.ToString(),
                                    null, null, null, null, "wa_ErrorMessage:" + exception.Message.ToString() + '|' + Preferences.Current.LNSessionId.ToString() + "||"));
            }
        }

        /// <summary>
        /// Event handler for Open Work Folders
        /// </summary>
        /// <param name="ctrl">IRibbonControl object</param>
        public void OnOpenWorkFoldersOutlookClick(IRibbonControl ctrl) {
            try {
                // If validation fails, the method returns without logging anything.
                if (!Client.Facade.ValidateAndOpenForms())
                    return;

                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.LOGO_WORKFOLDERS.ToString(),
                        null, OfficeAppType.Outlook.ToString(), null, null, null, null, null));

                // The window comes from Manager.ActiveWindow; the control argument is never read.
                IOfficeWindow window = Manager.GetOfficeWindow(Manager.ActiveWindow);

                window.Notifier.OpenWorkFolders();
            } catch (TelbenoAuthenticationException exception) {
                // An authentication failure is logged to instrumentation and then signs the user
                // out. No trace entry is written on this path, unlike the general catch below.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.LOGO_WORKFOLDERS.ToString(),
                        InstrumentationCategory.SO.ToString(),
                        OfficeAppType.Outlook.ToString(), null, null, null, null, "wa_ErrorMessage:" + exception.Message.ToString() + '|' + Preferences.Current.LNSessionId.ToString() + "||"));
                Client.Facade.SignOutFromLmo();
            }
            catch (Exception exception) {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                        InstrumentationFunctionality.LOGO_WORKFOLDERS.ToString(),
                        InstrumentationCategory.SO.ToString(),
                        OfficeAppType.Outlook.ToString(), null, null, null, null, "wa_ErrorMessage:" + exception.Message.ToString() + '|' + Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Checks the visibility of LPA button from ribbon in case of 2007 editions
        /// </summary>
        /// <param name="ctrl">IRibbonControl object</param>
        /// <returns>bool</returns>
        public bool ContextMenuSearchInPracticeAdviceGetVisible(IRibbonControl ctrl)
        {

            try
            {
                // Visible only when three conditions all hold: the user has the LPA entitlement,
                // the configured adaptation equals TelbenoAdaptation.Telbeno, and the user has
                // LPASearch. The control is not read, so a null one does not matter.
                if (Preferences.Current.TelbenoUserEntitlement.LPA)
                {
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Telbeno))
                        return Preferences.Current.TelbenoUserEntitlement.LPASearch;
                    else
                        return false;

                }

                
                return false;

            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return false;
            }
        }

        /// <summary>
        /// Checks the visibility of LPA button from ribbon in case of 2013,2010,2016 and ONEAJKSD editions
        /// </summary>
        /// <param name="ctrl">IRibbonControl object</param>
        /// <returns>bool</returns>
        public bool LPASearchMenuGetVisible(IRibbonControl ctrl)
        {
            try
            {
                // returns true if user is Entitled Lawyer's Practice Advisor
                if (Preferences.Current.TelbenoUserEntitlement.LPA)
                {
                    // Applies the same three-part rule as
                    // ContextMenuSearchInPracticeAdviceGetVisible. Any exception, such as a
                    // configuration read failure, hides the menu.
                    if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Telbeno))
                        return Preferences.Current.TelbenoUserEntitlement.LPASearch;
                    else
                        return false;

                }

                return false;

         
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

                // invalid configuration file
                return false;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Event Occurs Before the document is saved
        /// </summary>
        /// <param name="ctrl">IRibbonControl object</param>
        /// <param name="cancel">bool cancel</param>
        public void OnFileSave(IRibbonControl ctrl, ref bool cancel) {
            try
            {
                // Markup is undone first, then the rake, before the item is saved. cancel is set
                // to false only when both succeed; if either throws, cancel keeps the value
                // Outlook passed in.
                undoMarkup(ctrl);
                undoRake(ctrl);
                cancel = false;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Event Occurs Before the document is Saved As
        /// </summary>
        /// <param name="ctrl">IRibbonControl object</param>
        /// <param name="cancel">bool cancel</param>
        public void OnFileSaveAs(IRibbonControl ctrl, ref bool cancel) {
            try
            {
                // Same order and cancel rule as the plain Save handler.
                undoMarkup(ctrl);
                undoRake(ctrl);
                cancel = false;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Manager updates ribbon to undo markup
        /// </summary>
        /// <param name="ctrl">Ireibbon control action</param>
        public void undoMarkup(IRibbonControl ctrl) {
            // A placeholder context stands in for a null control. When HaveOfficeWindow returns
            // null, nothing is undone.
            object context = new object();
            if (ctrl != null) {
                context = ctrl.Context;
            }
            IOfficeWindow researcher = Manager.HaveOfficeWindow(context);
            if (researcher != null) {
                // Runs the undo-analyze step for this window and clears its background-clicked
                // flag. "btnAnalyze" is then invalidated so Office re-reads that button's state.
                Client.RibbonHelper.ExecuteUndoAnalyze(researcher);
                researcher.IsBackgroundClicked = false;
                Invalidate("btnAnalyze");
            }
        }
        #endregion
    }
}
