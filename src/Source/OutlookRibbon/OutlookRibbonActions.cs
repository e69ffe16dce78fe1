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
using Telbeno.Zalsatia.ClientFacade;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Outlook = Microsoft.Office.Interop.Outlook;
using WordDocument = Microsoft.Office.Interop.Word.Document;
using Exception = System.Exception;

namespace Telbeno.Zalsatia.Outlook
{
    [ComVisible(true)]
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        #region OnActions

        #region WordRake Methods

        public void OnWordRakeClick(IRibbonControl ctrl, bool isPressed)
        {
            IOfficeWindow researcher = null;
            try
            {
                object outlkContext = new object();
                if (ctrl != null)
                {
                    outlkContext = ctrl.Context;
                }
                researcher = Manager.GetOfficeWindow(outlkContext);
                if (!researcher.IsProcessing)
                {
                    if (!Facade.ValidateAndOpenForms())
                    {

                        return;
                    }
                }
                researcher.AnalyzeLabel = string.Empty;
                researcher.IsWordRakeClicked = false;

                if (isPressed)
                {
                    wordRakeManager = new WordRakeOutlookManager();
                    if (m_OutlookApp == null)
                    {
                        m_OutlookApp = ((dynamic)outlkContext).Application;
                    }
                    GetActiveOutlookWrapperItem(outlkContext, researcher);
                    if (CommonFunctions.IsDocumentEmtpy(researcher.Document))
                    {
                        DisplayWarningMessage(CommonFunctions.GetFromResource("NoTextFoundMessage"));
                        Invalidate("btnWordRake");
                        return;
                    }

                    if (SwitchPanesBetweenOldAndNew(ctrl))
                    {
                        researcher.Notifier.UndoShowCitedCases();
                        RibbonHelper.ExecuteUndoAnalyze(researcher);
                        researcher.AnalyzeButtonLabel = "Analyse";
                        researcher.CasesandLegislationButtonLabel = "Cases and Legislation";
                        researcher.GetCitedDocButtonLabel = "Get Cited Docs";
                        
                        InvalidateRibbonButtons.InvalidateBackgroundButtons(m_ribbon);

                        if (wordRakeManager.PerformRake(researcher))
                        {
                            SetControlClicked(true, DocumentOperation.WordRake, researcher);
                            //Phase 9 Use Case 18 (Start) : Go directly to Suggestion if present
                            wordRakeManager.AcceptGotoNext();
                            //Phase 9 Use Case 18 (End) : Go directly to Suggestion if present
                        }
                        else
                        {
                            MessageBox.Show(CommonFunctions.GetFromResource("WordRakeNoCorrection"),
                                        CommonFunctions.GetFromResource("TelbenoNexisCaption"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                                        (MessageBoxOptions)0);
                            Invalidate("btnWordRake");
                        }
                    }
                    else
                    {
                        Invalidate("btnWordRake");
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                                            InstrumentationFunctionality.WordRake.ToString(),
                                                                            InstrumentationCategory.IsSelected.ToString(),
                                                                            OfficeAppType.Outlook.ToString(), null, null, null, null, null));

                }
                else
                {
                    if (wordRakeManager != null)
                    {
                        wordRakeManager.CloseRake();// Close leaves document word pane icon, so to remove it use Collapse
                        researcher.Document.Content.Collapse(Type.Missing);
                    }
                }
                Invalidate("btnWordRakeAccept");
                Invalidate("btnWordRakeReject");
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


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
                        object outlkContext = new object();
                        if (ctrl != null)
                        {
                            outlkContext = ctrl.Context;
                        }
                        IOfficeWindow researcher = Manager.GetOfficeWindow(outlkContext);
                        UndoWordRake(researcher);
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                                                                        InstrumentationFunctionality.AcceptGotoNextClick.ToString(),
                                                                        InstrumentationCategory.IsSelected.ToString(),
                                                                        OfficeAppType.Outlook.ToString(), null, null, null, null, null));
                    //Phase 9 Use Case 8 (End) : Accept and Go to next suggestion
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

        public void UndoWordRake(IOfficeWindow researcher)
        {
            if (wordRakeManager != null)
            {
                wordRakeManager.CloseRake();
                if (researcher != null)
                {//Close leaves document word pane icon, so to remove it use Collapse
                    researcher.Document.Content.Collapse(Type.Missing);
                }
            }

            if (researcher != null)
            {
                SetControlClicked(false, DocumentOperation.WordRake, researcher);
            }

            InvalidateWordRakeButtons();
        }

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
                AddInTrace.WriteException(ex);
            }

            return hasPendingSuggestion;
        }

        public void InvalidateWordRakeButtons()
        {
            Invalidate("btnWordRake");
            Invalidate("btnWordRakeAccept");
            Invalidate("btnWordRakeReject");
        }

        public void InitWordRake()
        {
            WordRakeOutlookManager.Current.InitWordRake();
        }

        #endregion

        #region other buttons event
        public bool IsSuggestionSelected(IRibbonControl ctrl)
        {
            try
            {
                if ((tabselected) && (Preferences.Current.TelbenoUserEntitlement.WordRakeOutlook))
                {
                    if (wordRakeManager == null)
                    {
                        wordRakeManager = new WordRakeOutlookManager();
                    }

                    object outlkContext = new object();
                    if (ctrl != null)
                    {
                        outlkContext = ctrl.Context;
                    }

                    if (m_OutlookApp == null)
                    {
                        m_OutlookApp = ((dynamic)outlkContext).Application;
                    }

                    Inspector itm = m_OutlookApp.Application.ActiveInspector();

                    if (itm != null)
                    {
                        return wordRakeManager.IsSuggestionSelected(itm);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

            return false;
        }

        #endregion

        #endregion

        #region Private Methods


        public override void Invalidate(string controlId)
        {
            try
            {
                if (Ribbon != null)
                {
                    Ribbon.InvalidateControl(controlId);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


        public override void Invalidate()
        {
            try
            {
                if (Ribbon != null)
                {
                    Ribbon.Invalidate();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void InvalidateShepardUI()
        {
            m_ribbon.InvalidateControl("btnShowCitedCases");
        }



        #endregion

        #region Functions

        /// <summary>
        /// This method is invoked when the control is being drawn on Outlook Calander and Mail item windows and 
        /// for Outlook Explorer if a mail item is selected
        /// This method is invoked when control context gets changed
        /// </summary>
        public bool GetEnabled(IRibbonControl ctrl)
        {
            try
            {
                #region MailItem
                if (ctrl.Context is Inspector)
                {
                    //If item is a mail item
                    if (((dynamic)(ctrl.Context)).CurrentItem as MailItem == null)
                    {
                        // Disable the control.
                        return false;
                    }
                }
                #endregion
                #region Explorer
                if (ctrl.Context is Explorer)
                {

                    //Explorer is ActiveWindow
                    // Disable the control if Item selected is not MailItem.
                    if ((ctrl.Context as Explorer).Selection != null && (ctrl.Context as Explorer).Selection.Count > 0)
                    {
                        foreach (var selctedMail in (ctrl.Context as Explorer).Selection)
                        {
                            if (!(selctedMail is MailItem))
                            {
                                // Disable the control.
                                return false;
                            }
                        }
                    }
                    try
                    {
                        //if Outlook reading pane is on display
                        var tableView = (ctrl.Context as Explorer).CurrentView as TableView;
                        var showReadingPane = false;
                        if (tableView != null)
                        {
                            showReadingPane = tableView.ShowReadingPane;
                        }
                        if (showReadingPane)
                        {
                            return ((ctrl.Context as Explorer).Selection.Count == 0) ? false : true;
                        }
                        // Disable the control.
                        return false;
                    }
                    catch (NullReferenceException ex)
                    {
                        AddInTrace.WriteException(ex);
                        return false;
                    }

                }
                #endregion
                // Enable the control for all other windows.
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }


        public bool ContextMenuFeedbackGetEnabled(IRibbonControl ctrl)
        {
            object outlkContext = new object();
            if (ctrl != null)
            {
                outlkContext = ctrl.Context;
            }

            if (outlkContext == null)
            {
                return false;
            }

            try
            {
                bool flagEnabled = true;

                if (outlkContext is Explorer)
                {
                    return false;
                }

                if (m_OutlookApp == null)
                {
                    m_OutlookApp = ((dynamic)outlkContext).Application;
                }

                WordDocument document = m_OutlookApp.ActiveInspector().WordEditor as WordDocument;
                if (document.Application.Selection.Start == document.Application.Selection.End)
                {
                    //End and start are at same position, So disabling context menu Item.
                    flagEnabled = false;
                }

                if (document.Application.Selection.InlineShapes.Count > 0 && document.Application.Selection.Characters.Count == 1)
                {
                    //It is shape
                    flagEnabled = false;
                }

                if (document.Application.Selection.Document.InlineShapes.Count > 0 && document.Application.Selection.Characters.Count == 1)
                {
                    flagEnabled = false;
                }

                if (document.Application.Selection.Range.Text == null)
                {
                    //Done to resolve a timing issue
                    flagEnabled = false;
                }

                if (Type.GetTypeFromProgID("Outlook.Application") == null)
                {
                    //if office is not available then disable this button
                    flagEnabled = false;
                }
                return flagEnabled;

            }
            catch (TelbenoServiceException Lsex)
            {
                AddInTrace.WriteException(Lsex);
                return false;
            }
        }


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
                AddInTrace.WriteException(ex);
            }

        }


        #endregion
    }
}
