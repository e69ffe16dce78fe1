/*
 * Ribbon click handlers for reviewing WordRake suggestions in an Outlook item: reject all, reject
 * and go to next, and accept and go to next. Each handler caches the Outlook application from the
 * control context on first use, then resolves the Office window and the active wrapper item. It
 * hands the action to WROutlookManager.Current and logs an instrumentation event. When that window
 * has no suggestions left, it refreshes the rake icon and clears the item's IsWordRakePressed
 * flag. If no manager is current, nothing past this setup runs, and exceptions go to the add-in
 * trace instead of propagating.
 */
namespace Telbeno.Zalsatia.Outlook
{
    using System;
    using System.Net.Mail;
    using Helper;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Ribbon;
    using Client;
    using ExceptionHandler;
    using Microsoft.Office.Core;
    using Microsoft.Win32;
    using Telbeno.Zalsatia.Dialogs;
    using Telbeno.Zalsatia.WordRake;
    using Diagnostics;

    public partial class OutlookRibbon : AbstractRibbon
    {
        /// <summary>
        /// Rejects every suggestion in the clicked window. Before calling RejectAll, it clears the
        /// pressed flag and invalidates the WordRake button and the accept and reject-next
        /// controls.
        /// </summary>
        public void Reject_Click(IRibbonControl ctrl, bool isPressed = true)
        {
            try
            {
                IOfficeWindow objOfficeWindow = null;  
                // Context is dynamic, so Application is resolved at run time; it is cached only
                // when m_OutlookApp is still null, so the first click sets it.
                dynamic obj = ctrl.Context;
                if (m_OutlookApp == null)
                    m_OutlookApp = obj.Application;
                objOfficeWindow = Manager.GetOfficeWindow(ctrl.Context);
                dynamic objMailItem = this.GetActiveOutlookWrapperItem(ctrl.Context);
                if (WROutlookManager.Current != null)
                {
                    objMailItem.IsWordRakePressed = false;
                    Invalidate("btnwordRake");
                    Invalidate("sbAccept");
                    Invalidate("sbRejectNext");
                    WROutlookManager.Current.RejectAll(objOfficeWindow);
                    // Records the RejectAll category with Outlook as the app type; the two other
                    // arguments are null.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                        Convert.ToString(InstrumentationCategory.RejectAll), null, OfficeAppType.Outlook.ToString(), null));
                    // This check runs after the action, so the icon reflects whatever state the
                    // action left behind.
                    if (!WROutlookManager.Current.IsDocHasPendingSuggestion(objOfficeWindow))
                    {
                        InvalidateRakeIcon();
                        objMailItem.IsWordRakePressed = false;
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions are written to the trace and not rethrown.
                AddInTrace.WriteException(exp);
            }
        }
        /// <summary>
        /// Rejects the current suggestion and moves to the next one; RejectGotoNext takes no
        /// window, so the window is used only for the pending check.
        /// </summary>
        public void RejectGotoNext_Click(IRibbonControl ctrl, bool isPressed = true)
        {
            try
            {
                dynamic obj = ctrl.Context;
                if (m_OutlookApp == null)
                    m_OutlookApp = obj.Application;
                dynamic objMailItem = this.GetActiveOutlookWrapperItem(ctrl.Context);
                IOfficeWindow objOfficeWindow = null;
                objOfficeWindow = Manager.GetOfficeWindow(ctrl.Context);
                if (WROutlookManager.Current != null)
                {
                    WROutlookManager.Current.RejectGotoNext();
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                    Convert.ToString(InstrumentationCategory.RejectGotoNext), null, OfficeAppType.Outlook.ToString(), null));
                    // Once no suggestion remains, the rake icon is refreshed and the pressed flag
                    // is cleared.
                    if (!WROutlookManager.Current.IsDocHasPendingSuggestion(objOfficeWindow))
                    {
                        InvalidateRakeIcon();
                        objMailItem.IsWordRakePressed = false;
                    }
                }
                
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }
        /// <summary>
        /// Works like RejectGotoNext_Click but accepts the current suggestion, logging the
        /// AcceptGotoNext category.
        /// </summary>
        public void sbAcceptGotoNext_Click(IRibbonControl ctrl, bool isPressed = true)
        {
            try
            {
                dynamic obj = ctrl.Context;
                if (m_OutlookApp == null)
                    m_OutlookApp = obj.Application;
                dynamic objMailItem = this.GetActiveOutlookWrapperItem(ctrl.Context);
                IOfficeWindow objOfficeWindow = null;
                objOfficeWindow = Manager.GetOfficeWindow(ctrl.Context);
                if (WROutlookManager.Current != null)
                {
                    WROutlookManager.Current.AcceptGotoNext();
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                    Convert.ToString(InstrumentationCategory.AcceptGotoNext), null, OfficeAppType.Outlook.ToString(), null));
                    // The pressed flag is cleared only when this window has no pending suggestion
                    // left.
                    if (!WROutlookManager.Current.IsDocHasPendingSuggestion(objOfficeWindow))
                    {
                        InvalidateRakeIcon();
                        objMailItem.IsWordRakePressed = false;
                    }
                }
            }
            catch (Exception exp)
            {
                // Exceptions are written to the trace and not rethrown.
                AddInTrace.WriteException(exp);
            }
        }
    }
}
