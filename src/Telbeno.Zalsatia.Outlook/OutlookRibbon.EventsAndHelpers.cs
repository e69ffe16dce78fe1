using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Outlook.Wrappers;
using Telbeno.Zalsatia.Ribbon;
using Telbeno.Zalsatia.WordRake;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Tools = Microsoft.Office.Tools;

namespace Telbeno.Zalsatia.Outlook
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// Instantiates the ribbon for the LMO Add-In and handle the actions corresponds to the ribbon control events.
    /// </summary>
    public partial class OutlookRibbon : AbstractRibbon
    {
        #region Events

        /// <summary>
        /// Handles the enabling of the btnAccept button.
        /// </summary>
        /// <param name="ctrl">Control object</param>
        /// <param name="isPressed">Ribbon click option</param>
        public void btnAccept_Click(Microsoft.Office.Core.IRibbonControl ctrl, bool isPressed = true)
        {
            try
            {
                if (this.m_OutlookApp == null)
                {
                    // The Outlook Application is cached from the first control context seen; ctrl
                    // must not be null.
                    this.m_OutlookApp = ctrl.Context.Application;
                }

                dynamic outlookWrapperItem = this.GetActiveOutlookWrapperItem(ctrl.Context);
                IOfficeWindow officeWindow = OfficeWindowManager.GetOfficeWindow(Manager, ctrl.Context);
                // Without an active WordRake manager, nothing happens.
                if (WROutlookManager.Current != null)
                {
                        WROutlookManager.Current.Accept();
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationCategory.WordRakeAcceptDialog.ToString(), null, OfficeAppType.OUTLOOK.ToString(), null));
                        // The rake icon and pressed state are reset only once no pending
                        // suggestions remain.
                        if(!WROutlookManager.Current.IsDocHasPendingSuggestion(officeWindow))
                        {
                            this.InvalidateRakeIcon();
                            outlookWrapperItem.IsWordRakePressed = false;
                            
                        }
                    }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the user sees no message.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This function would be invoked when the popup menu of suggest button gets clicked in the ribbon
        /// Since the user only wants to have suggest functionality in the ribbon, it would not be convenient
        /// to show a drop down menus in the suggest button. So this functionality has been implemented in this method
        /// </summary>
        /// <param name="ctrl">Object of ribbon control</param>
        public void OnMenuSuggestClick(IRibbonControl ctrl)
        {
            /* This method would never be invoked when the ribbon control "Suggest" would be configured properly
             * as this was in final shipping binaries as part of Life of Me release. Unless someone changes the 
             * defined configuration of the aforementioned control, the below code would never be called
             */
            if (ctrl == null || ctrl.Context == null)
            {
                // Without a control or context there is no window to act on.
                return;
            }

            this.OnSuggestClick(ctrl);
        }

        /// <summary>
        /// Called when suggest button is clicked
        /// </summary>
        /// <param name="control">Ribbon control object</param>
        public void OnSuggestClick(IRibbonControl control)
        {
            try
            {
                AddInTrace.WriteLine("Suggest is clicked");
                /*
                 *  Retrieve the corresponding document item using the associated context of the ribbon control
                 */
                IOfficeWindow windowItem = OfficeWindowManager.GetOfficeWindow(Manager, control.Context);
                // The window is resolved before validation, but nothing runs if validation fails.
                if (!Facade.ValidateAndOpenForms())
                {
                    return;
                }

                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Suggest.ToString(), null, OfficeAppType.OUTLOOK.ToString(), null));

                if (windowItem != null)
                {
                        RibbonHelper.ExecuteSuggest(windowItem);
                        this.Ribbon.Invalidate();
                    }
            }
            catch (TelbenoServiceException lse)
            {
                // While the progress bar is showing, the message is deferred instead of opening a
                // second box; the finally shows it.
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(lse.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = lse.Message;
                }

                AddInTrace.WriteException(lse);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Operational.ToString(), lse.Message, lse.StackTrace, OfficeAppType.OUTLOOK.ToString()));
            }
            catch (NullReferenceException nre)
            {
                //Show the message
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show("Error occurred while running Suggest command", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // While the progress bar shows, the raw exception text is deferred instead of
                    // the fixed text.
                    ProgressBarStatus.ProgressMessageText = nre.Message;
                }

                AddInTrace.WriteException(nre);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.Operational.ToString(), nre.Message, nre.StackTrace, OfficeAppType.OUTLOOK.ToString()));
            }
            finally
            {
                // Shows the message if it has something
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    MessageBox.Show(ProgressBarStatus.ProgressMessageText, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Cleared so the same text is not shown again by a later finally that checks
                // ProgressMessageText.
                ProgressBarStatus.ProgressMessageText = string.Empty;
            }
        }

        /// <summary>
        /// Update the ClientId for each document in ActiveDocuments collection of application
        /// and overrides the base class function to update the ClientId in every search
        /// </summary>
        /// <param name="updatedValue">Updated clientId value</param>
        public override void UpdateClientIdValue(string updatedValue)
        {
            base.UpdateClientIdValue(updatedValue);
            // The client ID label is refreshed only for the 2007 version.
            if (Version.Contains(VersionMajor2007))
            {
                this.UpdateClientIdLabel(updatedValue);
            }
        }


        
        public override void UpdateEntitlement(string updatedValue)
        {
            if (Version.Contains(VersionMajor2007))
            {
                // The 2007 entitlement update runs before the base update.
                this.UpdateEntitlementForOutlook2007(updatedValue);
            }
            base.UpdateEntitlement(updatedValue);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Gets the path of the Outlook ribbon definition file.
        /// </summary>
        /// <returns>Path of the Outlook ribbon definition file</returns>
        private static string GetRibbonDefinitionPath()
        {
            // The folder path is concatenated directly, so it must end with a path separator.
            return TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "Ribbons\\OutlookRibbons\\OutlookRibbon.xml";
        }

        /// <summary>
        /// Checks whether the Outlook application object is instantiated and if it is not instantiated
        /// instantiates the same by using the control's context property.
        /// </summary>
        /// <param name="ctrl">Control object</param>
        private void SetOutlookAppObjInInspectorMode(IRibbonControl ctrl)
        {
            if (this.m_OutlookApp == null)
            {
                // The context must be an Inspector here; any other context gives a null before
                // .Application is read.
                this.m_OutlookApp = (ctrl.Context as Outlook.Inspector).Application;
            }
        }

        /// <summary>
        /// Retrieves the list of selected mail items from the Outlook Explorer.
        /// </summary>
        /// <param name="ctrl">Control object</param>
        /// <returns>List of selected mail items</returns>
        private static List<Outlook.MailItem> GetSelectedMailItemsInExplorerMode(IRibbonControl ctrl)
        {
            List<Outlook.MailItem> selectedMailItems = new List<Outlook.MailItem>();

            // The context must be an Explorer here.
            Outlook.Selection selection = (ctrl.Context as Outlook.Explorer).Selection;

            foreach (object item in selection)
            {
                AddToSelectedMailItem(selectedMailItems, item);
            }

            return selectedMailItems;
        }

        /// <summary>
        /// Checks whether the reading pane option is checked in the Outlook application.
        /// </summary>
        /// <param name="ctrl">Control object</param>
        /// <returns>Value to check whether the reading pane option is checked in the Outlook application</returns>
        private static bool GetReadingPane(IRibbonControl ctrl)
        {
            Outlook.TableView currentView = (ctrl.Context as Outlook.Explorer).CurrentView as Outlook.TableView;
            bool readingPaneValue = false;

            // Views that are not table views report the reading pane as off.
            if (currentView != null)
            {
                readingPaneValue = currentView.ShowReadingPane;
            }

            return readingPaneValue;
        }

        /// <summary>
        /// Adds the wrapper object of Outlook MailItem object to selectedMailItem list based on certain conditions.
        /// </summary>
        /// <param name="selectedMailItem">List of Outlook MailItem object wrapper</param>
        /// <param name="item">Outlook MailItem object</param>
        private static void AddToSelectedMailItem(List<Outlook.MailItem> selectedMailItem, object item)
        {
            Outlook.MailItem mailItem = item as Outlook.MailItem;

            if (mailItem != null)
            {
                selectedMailItem.Add(mailItem);
            }
            else
            {
                // Release the COM object if it is not MailItem
                if (System.Runtime.InteropServices.Marshal.IsComObject(item))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
                }
            }
        }

        /// <summary>
        /// Gets the document wrapper object of the Outlook document
        /// </summary>
        /// <param name="context">Object from which the current instance of Outlook document is retrieved</param>
        /// <returns>Returns the document wrapper object</returns>
        private object GetActiveOutlookWrapperItem(object context)
        {
            if (context is Outlook.Explorer)
            {
                // This matches the active explorer rather than the given context, and it returns
                // null when no wrapper matches.
                return Globals.OutlookAddIn.ExplorerWrappers.FirstOrDefault
                    (explorer => (explorer.Explorer == Globals.OutlookAddIn.Application.ActiveExplorer()));
            }
            else if (context is Outlook.Inspector)
            {
                return Globals.OutlookAddIn.InspectorWrappers.FirstOrDefault
                        (inspector => inspector.Inspector == Globals.OutlookAddIn.Application.ActiveInspector());
            }

            return null; 
        }
        #endregion


        /// <summary>
        /// Obtains the text from the text specified as the parameter.
        /// </summary>
        /// <param name="ribbonPath">File path to obtain the text</param>
        /// <returns>Text from the parameter path as string </returns>
        private string GetResourceText(string ribbonPath)
        {
            using (StreamReader reader = new StreamReader(ribbonPath))
            {
                if (reader != null)
                {
                    XDocument xRibbonDoc = XDocument.Load(reader.BaseStream);
                    string xRibbonXmlNamespace = @"http://schemas.microsoft.com/office/2006/01/customui";

                    if (null == Version)
                    {
                        try
                        {
                            // The first two characters of the version are its major part; for
                            // example, "16.0.1234" gives "16". After a COMException, Version stays
                            // null and the 2006 schema is kept.
                            Version = Globals.OutlookAddIn.Application.Version.Substring(0, 2);
                        }
                        catch (COMException comExp)
                        {
                            AddInTrace.WriteException(comExp);
                        }
                    }

                    // Only Outlook 14, 15 and 16 get the 2009 schema and the context menu. The
                    // namespace is swapped as text and the result is reparsed.
                    string[] versions = new string[] { "14", "15", "16" };
                    if (versions.Any(p => p == Version))
                    {
                        xRibbonXmlNamespace = @"http://schemas.microsoft.com/office/2009/07/customui";
                        string xAllText = xRibbonDoc.ToString();
                        string replacedText = xAllText.Replace("http://schemas.microsoft.com/office/2006/01/customui", "http://schemas.microsoft.com/office/2009/07/customui");

                        XElement resource = GetContextMenuXML();
                        // The context menu element is inserted just before the closing customUI
                        // tag, so it becomes the last child.
                        string parsedText = replacedText.Replace("</customUI>", resource.ToString() + "</customUI>");
                        xRibbonDoc = XDocument.Parse(parsedText);
                    }

                    //Now get the list of DropDown control menu names from Ribbon file
                    base.ReadDropDownItemsFromConfig(xRibbonDoc, xRibbonXmlNamespace);
                    return xRibbonDoc.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Reads Context Menu Name from setup location 
        /// </summary>
        /// <returns>returns XDocumnet containing the XML written to ContextMenu.xml</returns>
        private static XElement GetContextMenuXML()
        {
            XDocument doc = null;
            // A missing ContextMenuOutlook.xml throws here. The Read share mode lets other readers
            // open the file at the same time.
            using (FileStream fs = new FileStream(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + @"ContextMenuOutlook.xml",
                                                    FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                doc = XDocument.Load(fs);
            }

            string result = doc.ToString();
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            else
            {
                return XElement.Parse(result);
            }
        }

        /// <summary>
        /// Gets the title of TelbenoNexis tab item
        /// </summary>
        /// <param name="ctrl">Ribbon control object</param>
        /// <returns>Returns title for tab item</returns>
        public string GetTabItemLabel(IRibbonControl ctrl)
        {
            string version=string.Empty;
            string tabItemTitle = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabTitle");
            if (!string.IsNullOrEmpty(Version))
            {
                ////Get the Major part of the version string
                version = Version.Substring(0, 2);
            }
            // Version 15 shows the tab title in upper case; for example, "Research" becomes
            // "RESEARCH".
            if(version=="15")
            {
                return tabItemTitle.ToUpper();
            }
            return tabItemTitle;
        }

        public void InvalidateRakeIcon()
        {
            // These three controls re-query their state after a WordRake change.
            this.Invalidate("btnwordRake");
            this.Invalidate("sbAccept");
            this.Invalidate("sbRejectNext");
        }
    }
}
