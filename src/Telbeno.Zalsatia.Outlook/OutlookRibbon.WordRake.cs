/*
 * Handles two Outlook ribbon callbacks for the rake feature: the rake toggle button and the
 * reject-next button. Both resolve the current window and the wrapper item from the ribbon
 * context, and lazily cache the Outlook application object. Pressing the toggle rakes the Word
 * document behind the window. Releasing it rejects every suggestion on that window. The pressed
 * flags on the wrapper item and the window are the shared state, and InvalidateRakeIcon is called
 * after they change.
 */
using System.Linq;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Outlook;
using Office = Microsoft.Office.Core;
using System.Windows.Forms;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.Services;
using System;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics;
using Telbeno.Zalsatia.WordRake;

namespace Telbeno.Zalsatia.Outlook
{
    public partial class OutlookRibbon : AbstractRibbon, Office.IRibbonExtensibility
    {
        /// <summary>
        /// OnWordRakeClick handles click on the WordRake
        /// </summary>
        /// <param name="ctrl">IRibbonControl.</param>
        /// <param name="isPressed">bool.</param>
        public void OnWordRakeClick(IRibbonControl ctrl, bool isPressed)
        {
            IOfficeWindow officeWindow = null;
            try
            {
                AddInTrace.WriteLine("WordRake is clicked");
                // The window comes from the ribbon context and may be null. In that case all of
                // Step 2 is skipped, but the wrapper item's flag below is still updated.
                officeWindow = Manager.GetOfficeWindow(ctrl.Context);


                #region Rake Handling
                #region Step 1: Checks document editable or not
                object activeItem = ctrl.Context;
                if (m_OutlookApp == null)
                {
                    // The application object is taken by late binding from whatever item the
                    // context holds. It is fetched only on the first click, while the field is
                    // still null.
                    m_OutlookApp = (Microsoft.Office.Interop.Outlook.Application)((dynamic)activeItem).Application;
                }
                object tempActiveItem = this.GetActiveOutlookWrapperItem(ctrl.Context, officeWindow);

                // The wrapper flag is set to the raw toggle state before any check runs. So it
                // follows the button even when the rake is later skipped or the method returns
                // early.
                if (tempActiveItem != null)
                {
                    ((dynamic)tempActiveItem).IsWordRakePressed = isPressed;
                }

                #endregion Step 1: Checks document editable or not
                #region Step 2: Work on rake operation
                // SwitchPane decides whether rake work proceeds at all. SetPerformanceParameters
                // runs whatever it returns.
                bool isRakeAction = false;

                // checks doc editable and fire perform rake
                isRakeAction = SwitchPane(ctrl);
                //Set performance parameters to decide Enable/Disable Rake and Reject All.
                SetPerformanceParameters();

                if (isRakeAction && officeWindow != null)
                {
                    // If validation fails, the method returns with the wrapper flag already set to
                    // isPressed and no icon refresh.
                    if (!Facade.ValidateAndOpenForms())
                        return;
                    if (isPressed)
                    {
                        // A press with a null control id or no current manager does nothing beyond
                        // Step 1.
                        if (ctrl.Id != null && WROutlookManager.Current != null)
                        {

                            ////LMOREP-26 -  Checking if any text is present other wise give message and return.

                            var stringContent = ((Microsoft.Office.Interop.Word._Document)officeWindow.Document).Content.Text;

                            // The window's document is cast to a Word document and its whole text
                            // is trimmed. A body of only spaces or line breaks therefore counts as
                            // empty and takes the message branch below.
                            if (!string.IsNullOrEmpty(stringContent.Trim()))
                            {
                                // The flag is set and the icon redrawn before raking, so the
                                // button shows pressed while the rake runs.
                                if (tempActiveItem != null)
                                    ((dynamic)tempActiveItem).IsWordRakePressed = true;
                                InvalidateRakeIcon();

                                // Logs a usage event tagged with the rake category and the Outlook
                                // app type.
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(string.Concat(InstrumentationCategory.WORD_RAKE), null, OfficeAppType.OUTLOOK.ToString(), null));
                                // The rake runs on this window, and then AcceptGotoNext is called
                                // right away on the manager.
                                WROutlookManager.Current.PerformRake(officeWindow);
                                WROutlookManager.Current.AcceptGotoNext();

                                // If no suggestion is pending after those two calls, the wrapper
                                // flag is cleared and the user is told nothing was found.
                                if (!WROutlookManager.Current.IsDocHasPendingSuggestion(officeWindow))
                                {
                                    //Reset email's current rackstatus
                                    if (tempActiveItem != null)
                                        ((dynamic)tempActiveItem).IsWordRakePressed = false;

                                    InvalidateRakeIcon();
                                    // UJMS: when rake has no suggestions
                                    MessageBox.Show("The Rake tool could not find any issues to correct in the document.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                else
                                {
                                    // Set the Pressed State Icon,SuggestionCount Flag to true, check current pending suggestions 
                                    officeWindow.IsWordRakePressed = true;
                                    // Suggestions remain, so both the window and the wrapper keep
                                    // the pressed state until they are handled.
                                    if (tempActiveItem != null)
                                        ((dynamic)tempActiveItem).IsWordRakePressed = true;
                                    InvalidateRakeIcon();
                                }

                            }
                            else
                            {
                                //LMOREP-26 - Display user dialog as per the requirement.

                                MessageBox.Show("The current document does not contain any text.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                // An empty body releases the toggle by clearing both flags and
                                // redrawing the icon.
                                officeWindow.IsWordRakePressed = false;
                                if (tempActiveItem != null)
                                    ((dynamic)tempActiveItem).IsWordRakePressed = false;
                                InvalidateRakeIcon();
                            }
                        }
                    }
                    else
                    {
                        // On release, both flags are cleared and the icon redrawn first. Then all
                        // pending suggestions on the window are rejected.
                        if (tempActiveItem != null)
                            ((dynamic)tempActiveItem).IsWordRakePressed = isPressed;
                        officeWindow.IsWordRakePressed = isPressed;
                        InvalidateRakeIcon();
                        if (officeWindow != null)
                        {
                            // rejecting all active suggestions
                            WROutlookManager.Current.RejectAll(officeWindow);
                        }


                    }
                }
                #endregion Step 2: Work on rake operation
                #endregion Rake handling
                isPressed = false; // turning pressed back to false to handle toggle behavior

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void RejectNext_Click(IRibbonControl ctrl, bool isPressed = true)
        {
            IOfficeWindow officeWindow = null;
            try
            {
                object activeItem = ctrl.Context;
                if (m_OutlookApp == null)
                {
                    m_OutlookApp = (Microsoft.Office.Interop.Outlook.Application)((dynamic)activeItem).Application;
                }
                // Unlike the toggle handler, this passes only the context to the wrapper lookup,
                // and the window is resolved afterwards.
                object tempActiveItem = this.GetActiveOutlookWrapperItem(ctrl.Context);
                officeWindow = Manager.GetOfficeWindow(ctrl.Context);

                if (WROutlookManager.Current != null)
                {
                    #region  Suggestion Handing
                    // Logs a reject event and then rejects through the manager's current state
                    // rather than through a given window.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(string.Concat(InstrumentationCategory.WORD_REJECT), null, OfficeAppType.OUTLOOK.ToString(), null));
                    WROutlookManager.Current.Reject();
                    // Reset Pressed Flag once all suggestions are processed
                    if (!WROutlookManager.Current.IsDocHasPendingSuggestion(officeWindow))
                    {
                        // Once no suggestion is pending, the icon is redrawn and the wrapper flag
                        // cleared, so the rake toggle no longer reads as pressed for this item.
                        InvalidateRakeIcon();
                        if (tempActiveItem != null)
                            ((dynamic)tempActiveItem).IsWordRakePressed = false;

                    }
                    #endregion
                }


            }
            catch (Exception ex)
            {
                // Exceptions are traced and swallowed here, so this callback always returns
                // normally, whereas the toggle handler rethrows.
                AddInTrace.WriteException(ex);
            }

        }
    }
}
