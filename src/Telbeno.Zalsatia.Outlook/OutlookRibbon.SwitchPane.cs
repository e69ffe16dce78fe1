/*
 * Handles clicks on two ribbon toggle buttons in Outlook, one for analyze and one for rake, and
 * tells the caller whether to go on with the chosen operation. SwitchPane reads the active window
 * and item wrapper from the control's context and asks the user before leaving a mode that is
 * already on. It then mirrors paired flags on the item wrapper and the window and refreshes the
 * matching ribbon controls. HasPendingWordRakeSuggestion asks the shared rake manager, when one
 * exists, whether the window still has suggestions.
 */
namespace Telbeno.Zalsatia.Outlook
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Client;
    using Telbeno.Zalsatia.Ribbon;
    using Telbeno.Zalsatia.Logger;
    using Microsoft.Office;
    using Microsoft.Office.Tools;
    using Office = Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary> 
    /// Outlook Ribbon class
    /// </summary> 
    public partial class OutlookRibbon : AbstractRibbon, Office.IRibbonExtensibility, IRibbon 
    {
        #region Event Handlers

        /// <summary> 
        /// Clicked event of the Analyze and Rake button
        /// </summary> 
        private bool SwitchPane(Office.IRibbonControl ctrl)
        {
            // Any exception is logged twice, as the full exception and as its message, then
            // rethrown, so the ribbon caller still sees the failure.
            try
            {
                AddInTrace.WriteLine("WordRake is clicked");

                IOfficeWindow officeWindow = Manager.GetOfficeWindow(ctrl.Context);
                // The context is dynamic, so Application and the wrapper's flag properties are
                // bound only at run time.
                dynamic ctx = ctrl.Context;

                // The Outlook application is taken from the first clicked context and reused by
                // later calls.
                if (m_OutlookApp == null)
                {
                    m_OutlookApp = ctx.Application;
                }

                dynamic outlookItem = this.GetActiveOutlookWrapperItem(ctrl.Context);

                // The return value is true only when the caller should run analyze or rake; an
                // unknown control Id leaves it false.
                bool flag = false;

                switch (ctrl.Id)
                {
                    case "btnAnalyze":
                        // With no window, or with rake not pressed, this case skips the prompt and
                        // still returns true.
                        if (officeWindow != null)
                        {
                            if (outlookItem != null && outlookItem.IsWordRakePressed)
                            {
                                DialogResult removeRakeAnswer = MessageBox.Show("Do you want to remove Rake suggestions?", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);

                                // Yes leaves rake mode: suggestions are rejected, background mode
                                // is set, and control falls through to return true so analyze
                                // runs.
                                if (removeRakeAnswer == DialogResult.Yes)
                                {
                                    outlookItem.IsWordRakePressed = false;
                                    officeWindow.IsWordRakePressed = false;
                                    this.InvalidateRakeIcon();
                                    if (Telbeno.Zalsatia.WordRake.WROutlookManager.Current != null)
                                    {
                                        Telbeno.Zalsatia.WordRake.WROutlookManager.Current.RejectAll(officeWindow);
                                    }
                                    outlookItem.IsBackgroundPressed = true;

                                    
                                    officeWindow.IsBackgroundClicked = true;
                                    this.Invalidate(ctrl.Id);

                                }
                                else
                                {
                                    outlookItem.IsWordRakePressed = true;
                                    officeWindow.IsWordRakePressed = true;
                                    this.InvalidateRakeIcon();
                                    outlookItem.IsBackgroundPressed = false;
                                    officeWindow.IsBackgroundClicked = false;
                                    this.Invalidate(ctrl.Id);
                                    flag = false;
                                    break;
                                }

                            }
                        }
                        flag = true;//to run analyze operation
                        break;

                    // Runs only when background mode is on; it then undoes the analysis and
                    // switches to rake mode before returning true.
                    case "btnwordRake":// If word Rake is clicked first time, when you clicked show the version which is analyzed

                        if (officeWindow != null)
                        {
                            if (outlookItem != null && outlookItem.IsBackgroundPressed)
                            {
                                // A visible pane needs the user's consent first; a hidden pane
                                // goes straight to the undo steps below without a prompt.
                                if (officeWindow.Pane.Visible)
                                {
                                    var closePaneAnswer = MessageBox.Show("Do you want to Close the Telbeno Pane?", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);
                                    if (closePaneAnswer == DialogResult.Yes)
                                    {
                                        // Yes hides the pane, clears background mode, undoes the
                                        // analysis with a progress bar shown around it, sets rake
                                        // mode and returns true.
                                        officeWindow.HideCustomTaskPane();
                                        outlookItem.IsBackgroundPressed = false;
                                        officeWindow.IsBackgroundClicked = false;
                                        this.Invalidate("btnAnalyze");
                                        //Undo Analyze
                                        officeWindow.Notifier.ShowUndoMarqueeProgressBarOnRightPane();
                                        RibbonHelper.ExecuteUndoAnalyze(officeWindow);
                                        officeWindow.Notifier.HideUndoMarqueeProgressBarOnRightPane();

                                        outlookItem.IsWordRakePressed = true;
                                        //from here used for mail analyze function
                                        officeWindow.IsWordRakePressed = true;

                                        this.InvalidateRakeIcon();
                                        flag = true;
                                        break;
                                    }
                                    else
                                    {
                                        // No keeps background mode and clears rake mode, then
                                        // returns false, so rake does not run.
                                        outlookItem.IsBackgroundPressed = true;
                                        outlookItem.IsWordRakePressed = false;
                                        this.Invalidate("btnAnalyze");
                                        officeWindow.IsWordRakePressed = false;
                                        this.InvalidateRakeIcon();
                                        flag = false;
                                        break;
                                    }
                                }

                                // Same undo sequence as the Yes branch, minus hiding the pane,
                                // because the pane is already hidden.
                                outlookItem.IsBackgroundPressed = false;
                                officeWindow.IsBackgroundClicked = false;
                                this.Invalidate("btnAnalyze");
                                officeWindow.Notifier.ShowUndoMarqueeProgressBarOnRightPane();
                                RibbonHelper.ExecuteUndoAnalyze(officeWindow);
                                // The item flag and the window flag are always set together, so
                                // the window state stays in step with the item.
                                officeWindow.Notifier.HideUndoMarqueeProgressBarOnRightPane();
                                outlookItem.IsWordRakePressed = true;
                                officeWindow.IsWordRakePressed = true;
                                this.InvalidateRakeIcon();
                            }
                        }
                        flag = true;//To run rake operation
                        break;
                    default:
                        break;
                }

                // For example, btnAnalyze with rake pressed and the answer No returns false here,
                // while the answer Yes returns true.
                return flag;
            }
            catch (Exception e)
            {
                AddInTrace.WriteException(e);
                AddInTrace.WriteLine(e.Message);
                throw;
            }
        }

       

        /// <summary>
        /// check whether there is any pending suggestions
        /// </summary>
        /// <param name="oWindow">Instance of IOfficeWindow</param>
        /// <returns>bool</returns>
        public override bool HasPendingWordRakeSuggestion(IOfficeWindow oWindow)
        {
            // This returns false when no manager exists, and the short-circuit keeps it from
            // calling the check on a null manager.
            return Telbeno.Zalsatia.WordRake.WROutlookManager.Current != null && Telbeno.Zalsatia.WordRake.WROutlookManager.Current.IsDocHasPendingSuggestion(oWindow);
        }

        #endregion
    }
}
