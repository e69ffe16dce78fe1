/*
 * Supplies the Outlook ribbon callbacks and the command-bar updates for the add-in's toolbar.
 * GetCustomUI returns the ribbon markup. RibbonLoad stores the IRibbonUI that both Invalidate
 * overloads later use to make Office query the Get* callbacks again. Those callbacks work out
 * enabled, pressed and PDF-attachment state from the control's Context, handling an Inspector (one
 * open item) and an Explorer (a folder view with its selection) separately. UpdateClientIdLabel
 * and UpdateEntitlementForOutlook2007 instead find buttons on the active explorer's command bar by
 * a tag read from the user's configuration XML, and they share the lazily cached m_OutlookApp.
 */
namespace Telbeno.Zalsatia.Outlook
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using Telbeno.Zalsatia.Client;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Diagnostics;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Outlook.Wrappers;
    using Telbeno.Zalsatia.Ribbon;
    using Telbeno.Zalsatia.Services;
    using Telbeno.Zalsatia.WordRake;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Interop.Word;
    using Ribbon;
    using Exception = System.Exception;
    using RibbonControl = Microsoft.Office.Core.IRibbonControl;
    using Window = Microsoft.Office.Interop.Outlook.Window;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// This class has implementation related to managing the Ribbon of Outlook Add-In
    /// </summary>
    [ComVisible(true)]
    public partial class OutlookRibbon : AbstractRibbon, IRibbonExtensibility, IRibbon, IDisposable
    {
        /// <summary>
        /// The ribbon UI
        /// </summary>
        private IRibbonUI m_ribbon;

        /// <summary>
        /// Gets or sets the version of the Ribbon.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public static string Version { get; set; }

        /// <summary>
        /// Gets or sets the version major2007.
        /// </summary>
        /// <value>
        /// The version major2007.
        /// </value>
        public static string VersionMajor2007 { get; set; }

        /// <summary>
        /// Gets or sets the ribbon.
        /// </summary>
        /// <value>
        /// The ribbon.
        /// </value>
        public IRibbonUI Ribbon
        {
            get
            {
                return m_ribbon;
            }
            set
            {
                m_ribbon = value;
            }
        }

        /// <summary>
        /// store the Outlook COM object
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Application m_OutlookApp;

        /// <summary>
        /// The wr manager
        /// </summary>
        private WROutlookManager wrManager;

        /// <summary>
        /// The m_noah tool bar
        /// </summary>
        private CommandBar m_noahToolBar = null;

        /// <summary>
        /// The m_btn client id
        /// </summary>
        private CommandBarButton m_btnClientId = null;

        /// <summary>
        /// The m_Entitlement Button for Outlook 2007
        /// </summary>
        private CommandBarButton m_PdfConvertAttachment = null;

        /// <summary>
        /// The word converter button
        /// </summary>
        private CommandBarButton wordConverter = null;

        /// <summary>
        ///This is to check for visibilty of context menu in outlook mail body, attachment, outlook email address and blank space 
        /// </summary>
        /// 
        public static bool IsPdfContextMenuVisible = false;

        /// <summary>
        /// The number of pinned items per window
        /// </summary>
        private Dictionary<object, int> m_pinnedItemsPerWindow = new Dictionary<object, int>();

        /// <summary>
        /// The file chosen from the context menu
        /// </summary>
        private string m_FileFromContextMenu = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlookRibbon"/> class.
        /// </summary>
        public OutlookRibbon()
        {
            // Only the app type is set here. Version is static, so it keeps whatever value an
            // earlier constructor or caller assigned.
            CurAppType = OfficeAppType.Outlook;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlookRibbon"/> class.
        /// </summary>
        /// <param name="version">The version.</param>
        public OutlookRibbon(string version)
            : base(version, OfficeAppType.Outlook)
        {
            // Because Version is static, this assignment replaces the value seen by every instance
            // and by any code that reads OutlookRibbon.Version.
            Version = version;
        }

        #region Manage Custom Tabs and Buttons
        /// <summary>
        /// Gets the custom UI.
        /// </summary>
        /// <param name="RibbonID">The ribbon ID.</param>
        /// <returns></returns>
        public string GetCustomUI(string RibbonID)
        {
            // The app type is set again before the definition path is resolved, so the lookup sees
            // Outlook whichever constructor built this instance. RibbonID is never consulted, so
            // every ribbon ID Outlook asks for gets the same markup.
            CurAppType = OfficeAppType.Outlook;
            return this.GetResourceText(GetRibbonDefinitionPath());
        }

        /// <summary>
        /// Loads the Ribbon
        /// </summary>
        /// <param name="ribbonUI">The ribbon UI.</param>
        public void RibbonLoad(IRibbonUI ribbonUI)
        {
            AddInTrace.WriteLine("Ribbon is Loaded");
            // Until this runs, Ribbon is null and both Invalidate overloads do nothing.
            m_ribbon = ribbonUI;
        }

        /// <summary>
        /// Invalidates the specified control ID.
        /// </summary>
        /// <param name="controlId">The control ID.</param>
        public override void Invalidate(string controlId)
        {
            // A request made before RibbonLoad has supplied the UI object is dropped rather than
            // queued.
            if (this.Ribbon != null)
            {
                this.Ribbon.InvalidateControl(controlId);
            }
        }

        /// <summary>
        /// Invalidates this instance.
        /// </summary>
        public override void Invalidate()
        {
            if (this.Ribbon != null)
            {
                // Marks every custom control as stale, so Office calls each of their get callbacks
                // again.
                this.Ribbon.Invalidate();
            }
        }

        /// <summary>
        /// Invalidate Shepard UI of Ribbon 
        /// </summary>
        public void InvalidateShepardUI()
        {
        }

        /// <summary>
        /// Gets the enabled.
        /// </summary>
        /// <param name="ctrl">The CTRL.</param>
        /// <returns></returns>
        public bool GetEnabled(RibbonControl ctrl)
        {
            #region Invalidate on login
            // When the client reports no connection, every control bound to this callback is
            // disabled, whatever the context.
            bool isConnected = Telbeno.Zalsatia.Client.Facade.GetRibbonStatus();
            if (!isConnected)
            {
                return false;
            }
            #endregion
            MailItem currentMailItem;//inspector mode

            // In an Inspector the control is enabled only if the open item is a MailItem. Such a
            // context then skips the Explorer block and reaches the final return true.
            if (ctrl.Context is Inspector)
            {
                currentMailItem = ctrl.Context.CurrentItem as MailItem;
                if (currentMailItem == null)
                {
                    return false;
                }
            }
            MailItem item;//explorer mode
            TableView tableView; bool showReadingPane;
            if (ctrl.Context is Explorer)
            {
                try
                {
                    // Any selected item that is not a MailItem disables the control. For example,
                    // selecting two mails and a meeting request returns false when the loop
                    // reaches the meeting. An empty selection skips the loop entirely.
                    if ((ctrl.Context as Explorer).Selection != null && (ctrl.Context as Explorer).Selection.Count > 0)
                    {
                        foreach (Object objItem in ((ctrl.Context as Explorer).Selection))
                        {
                            item = objItem as MailItem;
                            if (item == null)
                                return false;
                        }
                    }
                }
                catch (NullReferenceException selectionNullEx)
                {
                    AddInTrace.WriteException(selectionNullEx);
                    return false;
                }
                catch (Exception selectionEx)
                {
                    AddInTrace.WriteException(selectionEx);
                    return false;
                }

                try
                {
                    // Only a TableView can report ShowReadingPane, so any other kind of view
                    // leaves showReadingPane false and the control is disabled.
                    tableView = (ctrl.Context as Explorer).CurrentView as TableView;
                    showReadingPane = false;

                    if (tableView != null)
                    {
                        showReadingPane = tableView.ShowReadingPane;
                    }

                    if (showReadingPane)
                    {
                        // With the reading pane shown, the control is enabled exactly when at
                        // least one item is selected.
                        return (!((ctrl.Context as Explorer).Selection.Count == 0));
                    }
                    return false;
                }
                catch (NullReferenceException nEx)
                {
                    AddInTrace.WriteException(nEx);
                    return false;
                }
            }

            // This is reached for an Inspector holding a MailItem and for any context that is
            // neither an Inspector nor an Explorer.
            return true;
        }

        /// <summary>
        /// Gets the convert attachments enabled.
        /// </summary>
        /// <param name="ctrl">The CTRL.</param>
        /// <returns></returns>
        public bool GetConvertAttachmentsEnabled(RibbonControl ctrl)
        {
            // The shared property is reset on every call so an earlier result cannot leak into
            // this one. It also serves as the return value.
            IsConvertAttachmentsVisible = false;

            if (ctrl != null)
            {
               
                if (ctrl.Context is Explorer)
                {
                    #region If the Mail item is in Outlook Explorer mode
                    try
                    {
                        bool showReadingPane = GetReadingPane(ctrl);
                        // In explorer mode only a single selection with the reading pane shown is
                        // examined. Selecting several items, or hiding the pane, returns false.
                        if ((showReadingPane) && ((ctrl.Context as Explorer).Selection.Count == 1))
                        {
                            List<MailItem> lstEmailItems = GetSelectedMailItemsInExplorerMode(ctrl);
                            if (lstEmailItems.Count <= 0)
                            {
                                return IsConvertAttachmentsVisible;
                            }
                            foreach (var emailItem in lstEmailItems)
                            {
                                var allAttachments = emailItem.Attachments;
                                // Outlook's Attachments collection is 1-based, so the loop runs
                                // from 1 to Count inclusive. Uppercasing the extension means
                                // "report.Pdf" matches, while a name without an extension yields
                                // an empty string and does not.
                                for (int i = 1; i <= allAttachments.Count; i++)
                                {
                                    // Get the File Name which includes Extension
                                    var attachFileName = allAttachments[i].FileName;

                                    if (string.IsNullOrEmpty(attachFileName) == false &&
                                        Path.GetExtension(attachFileName).ToUpper(CultureInfo.CurrentCulture) == @".PDF")
                                    {
                                        IsConvertAttachmentsVisible = true;
                                    }
                                }
                                // The collection and the mail item are released only after the
                                // loop has finished with them, which drops this code's COM
                                // references to Outlook objects.
                                if (allAttachments != null && Marshal.IsComObject(allAttachments))
                                {
                                    Marshal.ReleaseComObject(allAttachments);
                                }

                                if (emailItem != null)
                                {
                                    if (emailItem != null && Marshal.IsComObject(emailItem)) Marshal.ReleaseComObject(emailItem);
                                }
                            }
                        }

                        // True if any attachment of the selected mail is a PDF. The scan does not
                        // stop at the first match.
                        return IsConvertAttachmentsVisible;
                    }
                    catch (NullReferenceException nullRefEx)
                    {
                        AddInTrace.WriteException(nullRefEx);
                        return false;
                    }
                    catch (COMException comEx)
                    {
                        AddInTrace.WriteException(comEx);
                        return false;
                    }
                    #endregion
                }

                if (ctrl.Context is Inspector)
                {
                    #region If the Mail item is in Outlook Inspector mode
                    try
                    {
                        var emailItems = new List<MailItem>();
                        MailItem emailItem = null;
                        SetOutlookAppObjInInspectorMode(ctrl);
                        // Non-mail items such as appointments or contacts return false straight
                        // away.
                        if ((ctrl.Context as Inspector).CurrentItem is MailItem)
                        {
                            emailItem = (MailItem)(ctrl.Context as Inspector).CurrentItem;
                        }
                        else
                        {
                            return false;
                        }

                        // The single item is wrapped in a list so the same scanning loop as in
                        // explorer mode can be used.
                        emailItems.Add(emailItem);

                        foreach (MailItem currentEmailItem in emailItems)
                        {
                            var allAttachments = currentEmailItem.Attachments;
                            for (int i = 1; i <= allAttachments.Count; i++)
                            {
                                // Get the File Name which includes Extension
                                var attachFileName = allAttachments[i].FileName;

                                if (string.IsNullOrEmpty(attachFileName) == false &&
                                    Path.GetExtension(attachFileName).ToUpper(CultureInfo.CurrentCulture) == @".PDF")
                                {
                                    IsConvertAttachmentsVisible = true;
                                }
                            }
                            if (allAttachments != null && Marshal.IsComObject(allAttachments))
                            {
                                Marshal.ReleaseComObject(allAttachments);
                            }

                            // The inspector's current item is released once its attachments have
                            // been scanned.
                            if (currentEmailItem != null && Marshal.IsComObject(currentEmailItem)) Marshal.ReleaseComObject(currentEmailItem);
                        }
                    }
                    catch (NullReferenceException nullRefEx)
                    {
                        AddInTrace.WriteException(nullRefEx);
                        return false;
                    }
                    catch (COMException comEx)
                    {
                        AddInTrace.WriteException(comEx);
                        return false;
                    }
                    #endregion
                }
            }

            // The inspector result ends up here. This line also returns false when ctrl is null or
            // when the context is neither an Explorer nor an Inspector.
            return IsConvertAttachmentsVisible;
        }

        /// <summary>
        /// Updates the client id label.
        /// </summary>
        /// <param name="clientIdValue">The client id value.</param>
        public void UpdateClientIdLabel(string clientIdValue)
        {
            // A non-empty value updates the button. A null or empty value resets the caption and
            // tooltip, but only if an earlier call has already found the button.
            if (string.IsNullOrEmpty(clientIdValue) == false)
            {
                string sLabel = clientIdValue;
                // Long IDs are shortened for the caption only. For example, "ABCDEFGHIJKL" (12
                // characters) becomes "ABCDEFGHIJ... ", while the tooltip keeps the full value.
                if (sLabel.Length > 10)
                {
                    sLabel = sLabel.Substring(0, 10) + "... ";
                }

                if (null == m_OutlookApp)
                {
                    // The application object is cached on first use and shared with
                    // UpdateEntitlementForOutlook2007.
                    m_OutlookApp = Globals.OutlookAddIn.Application;
                }

                if (null == m_OutlookApp)
                {
                    return;
                }

                // Works against the active explorer's command bars. The toolbar is picked by the
                // brand label name taken from configuration.
                CommandBars commandBars = m_OutlookApp.ActiveExplorer().CommandBars;

                m_noahToolBar = commandBars[TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel")];
                if (m_noahToolBar == null)
                {
                    return;
                }

                XDocument doc = null;
                // The configuration file is read fresh on every call with shared read access. A
                // missing file raises an exception that this method does not catch.
                using (FileStream configFileStream = new FileStream(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TelbenoConfiguration.xml", FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    doc = XDocument.Load(configFileStream);
                }

                // Only the first ToolbarButtonClientId element is used. Its Caption attribute
                // becomes the search key, and an empty string is used when the element or
                // attribute is absent.
                var clientIdElements = from element in doc.Descendants("ToolbarButtonClientId")
                        select element;
                var clientIdElement = clientIdElements.FirstOrDefault();

                string labelText = string.Empty;
                if (null != clientIdElement)
                {
                    if (null != clientIdElement.Attribute("Caption"))
                        labelText = clientIdElement.Attribute("Caption").Value;
                }

                // FindControl's third argument is the Tag, so the caption value is matched against
                // button tags. The search is recursive and covers visible controls only.
                m_btnClientId = (CommandBarButton)m_noahToolBar.FindControl(MsoControlType.msoControlButton, Type.Missing, labelText, true, true);
                if (m_btnClientId == null)
                {
                    return;
                }
                m_btnClientId.Caption = sLabel;
                m_btnClientId.TooltipText = clientIdValue;
                return;
            }
            // m_btnClientId is set only by an earlier successful lookup in the branch above. Until
            // then, empty input changes nothing.
            if (null != m_btnClientId)
            {
                m_btnClientId.TooltipText = "Click to Set Client";
                m_btnClientId.Caption = "None";
            }
        }

        /// <summary>
        /// Updates the entitlement for outlook2007.
        /// </summary>
        /// <param name="Entitlement">The entitlement.</param>
        public void UpdateEntitlementForOutlook2007(string Entitlement)
        {
            // A null or whitespace entitlement leaves the button exactly as it was.
            if (string.IsNullOrWhiteSpace(Entitlement) == true)
            {
                return;
            }

            if (m_OutlookApp == null)
            {
                m_OutlookApp = Globals.OutlookAddIn.Application;
            }

            if (m_OutlookApp == null)
            {
                return;
            }

            CommandBars b = m_OutlookApp.ActiveExplorer().CommandBars;
            m_noahToolBar = b[TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel")];
            if (m_noahToolBar == null)
            {
                return;
            }

            XDocument doc = null;
            using (FileStream configFileStream = new FileStream(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TelbenoConfiguration.xml", FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                doc = XDocument.Load(configFileStream);
            }

            // The button tag comes from the Tag attribute of the first ToolbarButtonPdfConverter
            // element. It is empty if the element or attribute is missing.
            var e = from xml2 in doc.Descendants("ToolbarButtonPdfConverter")
                    select xml2;
            var tb = e.FirstOrDefault();

            string tagText = string.Empty;
            if (null != tb)
            {
                if (null != tb.Attribute("Tag"))
                    tagText = tb.Attribute("Tag").Value;
            }

            // Visible-only is false here, so the search also finds hidden buttons. A later call
            // can therefore find the button again after this method has hidden it and show it once
            // more.
            m_PdfConvertAttachment = (CommandBarButton)m_noahToolBar.FindControl(MsoControlType.msoControlButton, Type.Missing, tagText, false, true);

            if (m_PdfConvertAttachment == null)
            {
                return;
            }
            // This is a case-sensitive ordinal comparison. Any other value, including the same
            // words in different casing, makes the button visible.
            if (Entitlement.Equals("Law School"))
            {
                m_PdfConvertAttachment.Visible = false;
            }
            else
            {
                m_PdfConvertAttachment.Visible = true;
            }
        }
        #endregion

        /// <summary>
        /// Word Rake pressed event property.
        /// </summary>
        /// <param name="ctrl">The ctrl to be checked.</param>
        /// <returns>Get value if word rake is pressed or not.</returns>
        public bool GetWordRakePressed(RibbonControl ctrl)
        {
            if (ctrl != null)
            {
                object context = ctrl.Context;
                if (context != null)
                {
                    // Pressed state is kept per wrapper of the active Outlook item in this
                    // context. It is also copied into IsWordRakeClicked so other code sees the
                    // last reported state.
                    var wrapper = this.GetActiveOutlookWrapperItem(ctrl.Context);

                    if (wrapper != null)
                    {
                        this.IsWordRakeClicked = wrapper.IsWordRakePressed;
                        return wrapper.IsWordRakePressed;
                    }
                }
            }

            // Reports not pressed when the control, its context or a matching wrapper is missing.
            return false;
        }
        /// <summary>
        /// Gets the DT citations.
        /// </summary>
        /// <param name="wordDocumentInstance">The word document instance.</param>
        /// <param name="lmoAPIFromOutlook">The LMOAPI from outlook.</param>
        /// <returns></returns>
        public List<DTCitations> GetDTCitations(dynamic wordDocumentInstance, dynamic lmoAPIFromOutlook = null)
        {
            // Passes straight through to FindDTCitations, with lmoAPIFromOutlook defaulting to
            // null.
            return FindDTCitations(wordDocumentInstance, lmoAPIFromOutlook);
        }

        #region Handle Pinned Animation on Explorer/Window/Item Activation
        /// <summary>
        /// Gets the pinned item enabled.... so I don't use it. Just for the future to change it to be enabled/disable sort of button
        /// </summary>
        /// <param name="ctrl">The CTRL.</param>
        /// <returns></returns>
        public bool GetPinnedItemEnabled(RibbonControl ctrl)
        {
            // A null control is the only case that returns false. Every real control is reported
            // as enabled.
            if (ctrl == null)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
