using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Threading;
using System.Web;
using System.Net;
using System.Text.RegularExpressions;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.ExceptionHandler;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Interop.Word;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace Telbeno.Zalsatia.Outlook
{
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// Class contains event handling for 2007 Ribbon  
    /// </summary>
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class OutlookAddIn : OutlookAddInBase, IClient
    {
        #region Public Members

        /// <summary>
        /// Used to get the Tool Document in WORD
        /// </summary>
        public Microsoft.Office.Tools.Word.Document GetToolDocument(Microsoft.Office.Interop.Word.Document doc)
        {
            return null;
        }

        public Dictionary<String, Outlook.MailItem> DictionaryOfMailItems { get { return dictionaryOfMailItems; } }

        /// <summary>
        /// Used to check whether the email is pin
        /// </summary>
        public bool IsPinAttached
        {
            get { return m_IsPinAttached; }
            set { m_IsPinAttached = value; }
        }

        /// <summary>
        /// Gets the mails in compose mode.
        /// </summary>
        public List<Outlook.MailItem> ComposeModeMails { get { return composeModeMails; } }

        public Action<string> NavigateDelegateToolBar
        {
            get { return navigateDelegateToolBar; }
            set { navigateDelegateToolBar = value; }
        }

        /// <summary>
        /// Gets the Explorer wrapper collection
        /// </summary>
        public Collection<Wrappers.ExplorerWrapper> ExplorerWrappers
        {
            get { return explorerWrappers; }
        }

        /// <summary>
        /// Gets the Inspector wrapper collection
        /// </summary>
        public Collection<Wrappers.InspectorWrapper> InspectorWrappers
        {
            get { return inspectorWrappers; }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Gets the Lmo API Object
        /// </summary>
        public ILmoAPI LMOAPI
        {
            get { return this.m_lmoAPI; }
        }

        /// <summary>
        /// Gets the current version of Office, used in Native Dialogs
        /// </summary>
        public string Version
        {
            get { return m_version; }
        }

        /// <summary>
        /// Get the application type
        /// </summary>
        public OfficeAppType AppType
        {
            get
            {
                return OfficeAppType.Outlook;
            }
        }

        /// <summary>
        /// Gets office version.
        /// </summary>
        public string OfficeVersion
        {
            get 
            {
                return Globals.OutlookAddIn.Application.Version;
            }
        }

        /// <summary>
        /// Gets the major version number of Outlook 2007.
        /// </summary>
        public string VersionMajor2007
        {
            get { return m_versionMajor2007; }
        }

        #endregion

        #region Events

        #region Outlook RibbonEvents
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            if (Globals.OutlookAddIn == null) return null;

            var ribbon = new OutlookRibbon(Globals.OutlookAddIn.Application.Version);
            m_ribbonUI = ribbon;
            this.Ribbon = ribbon;
            return ribbon;
        }

        /// <summary>
        /// Starts the onload. 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs containing the event data.</param>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            try
            {
                m_myId = Guid.NewGuid().ToString();

                EnableTracing();

                string telbenoFolderPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath;

                if (string.IsNullOrWhiteSpace(telbenoFolderPath))
                {
                    return;
                }
                else
                {
                    //Start OfficeTaskPaneUIService.exe when the add-in is initialized
                    string taskPaneService = string.Concat(telbenoFolderPath, "OfficeTaskPaneUIService.exe");
                    if (File.Exists(taskPaneService))
                        Process.Start(taskPaneService, m_myId);
                    m_version = (Application.Version.Contains("."))
                                     ? Application.Version.Substring(0, Application.Version.IndexOf(".", StringComparison.CurrentCulture))
                                     : string.Empty;
                    LoadConfigInfo();
                    Manager = OfficeWindowManager.Current;
                    OutlookRibbon.VersionMajor2007 = VersionMajor2007;
                    OutlookRibbon.Version = Version;
                    OfficeWindowManager.Current.Init(CustomTaskPanes, this, m_myId);
                    Manager.Ribbon = this.Ribbon;
                    SetApplicationEventHandlers();
                    AddInTrace.WriteLine("Outlook Add-in is loaded");
                }
            }
            catch (NullReferenceException ex)
            {
                AddInTrace.WriteException(ex);
            }
            catch (COMException ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Called when [connection].
        /// </summary>
        /// <returns>The COM object.</returns>
        protected override object RequestComAddInAutomationService()
        {
            if (m_lmoAPI == null)
            {
                m_lmoAPI = new LmoAPI { Manager = OfficeWindowManager.Current };
            }

            return m_lmoAPI;
        }

        /// <summary>
        /// Checks whether tracing is enabled and log add-in behavior into log file.
        /// </summary>
        private void EnableTracing()
        {
            string strEnableTrace = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("EnableTrace");
            if (strEnableTrace == "true")
            {
                using (StreamWriter objStreamWriter = new StreamWriter(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "OutlookLog.txt", true, Encoding.ASCII))
                {
                    string str = "\n\n Date & Time: " + (DateTime.Now).ToString() + "--------------------------------------------------------";
                    objStreamWriter.Write(str);
                }
                m_objStream = new FileStream(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "OutlookLog.txt", FileMode.Append, FileAccess.Write);
                TextWriterTraceListener tl = new TextWriterTraceListener(m_objStream);
                Trace.Listeners.Add(tl);// System.Diagnostics.Trace uses this base class. no need to clear
                Trace.AutoFlush = true; //set to true if every record should be flushed once its written. 
                AddInTrace.WriteLine("Outlook Add-in Version " + Assembly.GetExecutingAssembly().GetName().Version + " loaded.");
            }
        }

        /// <summary>
        /// Show pdf to Pdfcontent Display Dialog window.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        private static void ShowPdfDialog(string fileName)
        {
            // Show a message box if Pdf converter is not installed.
            if (!PDFManager.IsPdfConverterInstalled())
            {
                MessageBox.Show("Pdf converter is not installed on your system.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                PDFManager.Activate();
                ThreadPool.QueueUserWorkItem(StartPDF, fileName);
            }
        }

        /// <summary>
        /// Function used to Start the thread to open a specific pdf file in the Pdf Reader. 
        /// </summary>
        /// <param name="ObjFileName">Full Path of the pdf file</param>
        public static void StartPDF(object ObjFileName)
        {
            if (ObjFileName == null)
            {
                return;
            }
            var pdfFileName = ObjFileName.ToString();
            var startInfoPdf = new ProcessStartInfo()
            {
                FileName = PDFManager.InstallLocation + "NPDFAssist.exe",
                Arguments = "-o1 " + "\"" + pdfFileName + "\""
            };
            using (Process.Start(startInfoPdf))
            {
            }
        }

        /// <summary>
        /// Function to disable the Outlook toolbar 
        /// </summary>
        private void DisableOLToolBarButtonIfNoSelection()
        {

            if (Version.Equals(m_versionMajor2007))
            {
                ControlToolBarState(false, false);
                SetStateOfShowPanelControl(false);
            }

        }

        /// <summary>
        /// Handles the Callback event of Outlook 2007 Background button 
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="ExplorerWrapper">The outlook explorer from external app.</param>
        private void UntoggleBackgroundButtonOn2007(_CommandBarButton button, Wrappers.ExplorerWrapper ExplorerWrapper)
        {
            if (ExplorerWrapper != null)
            {
                ExplorerWrapper.IsBackgroundPressed = false;
                if (m_ribbonUI != null && m_ribbonUI.Ribbon != null)
                {
                    m_ribbonUI.Ribbon.Invalidate();
                }
                if (Version == m_versionMajor2007 && button != null)
                {
                    button.State = MsoButtonState.msoButtonUp;
                }
            }
        }

        /// <summary>
        /// Releases objects instantiated
        /// </summary>
        /// <param name="newExplorer">Instance of outlook explorer</param>
        /// <param name="mailItem">Instance of MailItem</param>
        private static void ReleaseObjects(ref Outlook.Explorer newExplorer, ref Outlook.MailItem mailItem)
        {
            if (mailItem != null && Marshal.IsComObject(mailItem)) Marshal.ReleaseComObject(mailItem);

            if (newExplorer != null)
            {
                if (newExplorer != null && Marshal.IsComObject(newExplorer)) Marshal.ReleaseComObject(newExplorer);
                newExplorer = null;
            }
            mailItem = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Returns the Background button present on Outlook Telbeno toolbar
        /// </summary>
        /// <returns>Background button of Outlook Telbeno toolbar</returns>
        private CommandBarButton GetToolBarToggleButton()
        {
            CommandBarButton objBackbutton = null;

            if (Version == m_versionMajor2007)
            {
                Outlook.Explorer newExplorer = Application.ActiveExplorer();
                if (newExplorer != null)
                {
                    objBackbutton =
                        newExplorer.CommandBars.FindControl(missing, missing, m_toolBarButtonBackgroundTag,
                                                            missing) as CommandBarButton;
                }
                if (newExplorer != null && Marshal.IsComObject(newExplorer)) Marshal.ReleaseComObject(newExplorer);
                newExplorer = null;
            }
            return objBackbutton;
        }

        /// <summary>
        /// Event generated when an inspector is created.
        /// </summary>
        /// <param name="inspector">inspector</param>
        private void OnNewInspector(Outlook.Inspector inspector)
        {
            var wrapper = new Wrappers.InspectorWrapper(inspector);
            wrapper.IsWordRakePressed = false;
            wrapper.OnInspectorWrapperClosing += wrapper_OnInspectorWrapperClosing;
            wrapper.OnFirstActivate += VerifyInspectorWrapperForTelbenoLinks;
            InspectorWrappers.Add(wrapper);
            // Invalidate the Ribbon as the Analyze State of current MailItem has changed
            if (wrapper.MailItem == null)
                this.Ribbon.Invalidate();

            // Check if the explorer is null in which case we are calling the Links verification on  
            // Inspector wrapper
            if (Application.ActiveExplorer() == null)
            {
                VerifyInspectorWrapperForTelbenoLinks(null, new Wrappers.InspectorEventArgs(wrapper));
            }
        }

        /// <summary>
        /// Called when a ribbon event occurred on the attachment of the current mail item
        /// being composed (updated) or printed 
        /// </summary>
        /// <param name="Attachment">Instance of Outlook Attachment</param>
        public void OutlookAddIn_AttachmentUpdated(Outlook.Attachment Attachment)
        {
            if (Attachment.Parent != null)
            {
                if (Attachment.Parent is Outlook.MailItem)
                {
                    Outlook.MailItem myItem = Attachment.Parent as Outlook.MailItem;
                    Outlook.Attachments Att = myItem.Attachments;

                    OutlookRibbon.IsConvertAttachmentsVisible = false;
                    for (var i = 1; i <= Att.Count; i++)
                    {
                        var fileName = Att[i].FileName;
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            if (Path.GetExtension(fileName).ToUpper(CultureInfo.CurrentCulture) == ".PDF")
                            {
                                OutlookRibbon.IsConvertAttachmentsVisible = true;
                                break;
                            }
                            OutlookRibbon.IsConvertAttachmentsVisible = false;
                        }
                    }
                    m_ribbonUI.Ribbon.Invalidate();
                    if (Att != null && Marshal.IsComObject(Att)) Marshal.ReleaseComObject(Att);
                    Att = null;
                    if (myItem != null && Marshal.IsComObject(myItem)) Marshal.ReleaseComObject(myItem);
                    myItem = null;
                }
            }
        }

        #endregion

        #region Startup and Shutdown

        /// <summary>
        /// This method is used to inspector wrapper closing event
        /// </summary>
        private void wrapper_OnInspectorWrapperClosing(object sender, EventArgs e)
        {
            Globals.OutlookAddIn.InspectorWrappers.Remove((Wrappers.InspectorWrapper)sender);
            Globals.OutlookAddIn.Ribbon.Invalidate("btnAnalyze");
            Globals.OutlookAddIn.Ribbon.Invalidate("btnShowPane");
            Globals.OutlookAddIn.Ribbon.Invalidate("txtSearch");
            Globals.OutlookAddIn.Ribbon.Invalidate("btnwordRake");
            Globals.OutlookAddIn.Ribbon.Invalidate("sbAccept");
            Globals.OutlookAddIn.Ribbon.Invalidate("sbRejectNext");
        }

        /// <summary>
        /// Checks for the existence of a guid and returns a boolean 
        /// </summary>
        /// <param name="parentInspector">inspector whose item is to be checked for guid</param>
        /// <returns>boolean true or false based on existence</returns>
        private static bool GuidExists(Outlook.Inspector parentInspector)
        {
            var parentMail = (Outlook.MailItem)parentInspector.CurrentItem;
            if (parentMail != null)
            {
                Outlook.PropertyAccessor parentProperties = parentMail.PropertyAccessor;
                string parentGuid = CheckForLNOutlookID(parentProperties);
                if (!string.IsNullOrEmpty(parentGuid) && parentGuid != "-2147221233")
                {
                    if (parentProperties != null && Marshal.IsComObject(parentProperties)) Marshal.ReleaseComObject(parentProperties);
                    if (parentMail != null && Marshal.IsComObject(parentMail)) Marshal.ReleaseComObject(parentMail);
                    parentMail = null;
                    return true;
                }
                if (parentProperties != null && Marshal.IsComObject(parentProperties)) Marshal.ReleaseComObject(parentProperties);
                if (parentMail != null && Marshal.IsComObject(parentMail)) Marshal.ReleaseComObject(parentMail);
                parentMail = null;
            }
            return false;
        }

        /// <summary>
        /// Append pinned items html into inspector body.
        /// </summary>
        /// <param name="wrapper">Inspector wrapper object.</param>
        /// <param name="obj">Pin item object.</param>
        private void AppendPinnedItemsInspector(Wrappers.InspectorWrapper wrapper, Outlook._MailItem obj)
        {
            if (m_IsPinAttached)
            {
                return;
            }
            if (wrapper.MailItem == null)
            {
                return;
            }
            try
            {
                IOfficeWindow window = null;
                if (wrapper.MailItem.EntryID != null)
                {
                    if (!Manager.Windows.Keys.Contains(wrapper.MailItem.EntryID))
                    {
                        return;
                    }

                    window = Manager.Windows[wrapper.MailItem.EntryID];
                }
                else if (Manager.Windows.Keys.Contains("INS_" + wrapper.MailItem.ConversationIndex))
                {
                    window = Manager.Windows["INS_" + wrapper.MailItem.ConversationIndex];
                }
                else
                {
                    return;
                }

                if (window == null)
                {
                    return;
                }

                if (obj != null && (window.SendMailOption == "Do not include these items") == false &&
                    (window.SendMailOption == OfficeWindow.EmbedAsLinks) == true)
                {
                    SendMailAppendText(wrapper.MailItem, obj);
                }
            }
            catch (IOException exception)
            {
                MessageBox.Show(exception.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"),
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Create attaching pinned items progress window.
        /// </summary>
        /// <returns>Returns true if mail attachment progress window is created.</returns>
        private bool CreateWindow()
        {
            bool status = false;
            mailAttachmentProgress = new MailAttachmentProgressWindow();
            if (mailAttachmentProgress != null)
            {
                mailAttachmentProgress.UpdateFilesAttached(1, PinnedItemsCol.Count);
                status = true;
            }
            return status;
        }

        private static void SetSignInSettings()
        {
            string versionInfo = ConfigurationManager.AppSettings["VersionInformation"];
            string versionParam = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("VersionParameter") + versionInfo;
            string signInUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings") + versionParam;

            using (SessionSignInForm signInForm = new SessionSignInForm())
            {
                signInForm.Width = 0;
                signInForm.Height = 0;
                signInForm.AllowTransparency = true;
                signInForm.Opacity = 0;
                signInForm.Visible = false;
                signInForm.MinimizeBox = false;
                signInForm.MaximizeBox = false;
                signInForm.ShowIcon = false;
                signInForm.FormBorderStyle = FormBorderStyle.None;
                signInForm.ShowInTaskbar = false;
                signInForm.NavigateUri = new Uri(signInUrl);
                signInForm.ShowDialog();
            }
        }

        /// <summary>
        /// Convert the document to Word
        /// </summary>
        /// <param name="newMailItem">Instace of Outlook Mail Item</param>
        /// <param name="activeDir">Specify the active directory of the document </param>
        /// <param name="tempFiles">Location used to store temp files</param>
        /// <param name="pinnedItem">Instance of Pinned items collection</param>
        /// <returns>True if converted successfully, False if operation cancelled</returns>
        private bool ConvertToWord(Outlook._MailItem newMailItem, string activeDir, string tempFiles, PinnedItem pinnedItem)
        {
            if (wordApp == null)
            {
                var wordApps = Helpers.GetProcessesByName("winword");

                if (wordApps.Length == 0)
                {
                    var startWord = new ProcessStartInfo();
                    startWord.CreateNoWindow = true;
                    startWord.FileName = "winword.exe";
                    startWord.WindowStyle = ProcessWindowStyle.Minimized;
                    startWord.UseShellExecute = false;
                    Process.Start(startWord);
                    Thread.Sleep(2000);
                }
                try
                {
                    wordApp = (Word.Application)Marshal.GetActiveObject("Word.Application");

                    if (wordApps.Length == 0)
                    {
                        wordApp.Visible = false;
                    }

                    wordApp.DisplayAlerts = Word.WdAlertLevel.wdAlertsNone;
                }
                catch (SystemException wordException)
                {
                    AddInTrace.WriteException(wordException);
                    if (wordApp != null)
                    {
                        wordApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;
                    }
                }
            }
            var permaUri = pinnedItem.Citation.CitationPermaUrl;
            var regTitleName = new Regex(@"[\\\/:\*\?""<>|]");
            var safeTitle = regTitleName.Replace(pinnedItem.Title, string.Empty);
            var extension = ".docx";
            fileName = (string.Concat(tempFiles, @"\", safeTitle));

            var webClient = new WebClient();
            webClient.UseDefaultCredentials = true;
            continueOnFail = true;
            while (continueOnFail)
            {
                try
                {
                    if (mailAttachmentProgress != null && mailAttachmentProgress.CancelOperation)
                    {
                        if (docFailedToAttach && newMailItem != null)
                        {
                            MessageBox.Show("One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"),
                                             MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        return false;
                    }
                    var doc = webClient.DownloadData(pinnedItem.Citation.CitationPermaUrl);
                    File.WriteAllBytes(fileName + ".htm", doc);
                    continueOnFail = false;
                    wordFileName = string.Concat(activeDir, @"\", safeTitle, extension);
                }
                catch (SystemException ex)
                {
                    if (mailAttachmentProgress != null && mailAttachmentProgress.CancelOperation)
                    {
                        if (docFailedToAttach && newMailItem != null)
                        {
                            MessageBox.Show("One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"),
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        return false;
                    }
                    AddInTrace.WriteException(ex);
                    docFailedToAttach = true;
                    wordFileName = string.Empty;
                    if (newMailItem != null) //To be displayed (retried button) when mailitem is not null
                    {
                        m_retryForm = new RetryForm();
                        m_retryForm.SetDocumentName(safeTitle + extension);
                        switch (m_retryForm.ShowDialog())
                        {
                            case DialogResult.OK:
                                docFailedToAttach = false;
                                break;
                            case DialogResult.Cancel:
                                continueOnFail = false;
                                break;
                        }
                    }
                    else
                    {
                        continueOnFail = false;
                    }
                }
            }
            //Download succeeded, check whether the content is a document or a PDF
            if (!String.IsNullOrEmpty(wordFileName))
            {
                var contentType = webClient.ResponseHeaders["content-type"];
                string notesPreview = pinnedItem.NotesPreview;

                if (!String.IsNullOrEmpty(pinnedItem.NotesPreview) && pinnedItem.NotesPreview.Length > 249)
                {
                    Guid pinGuid = new Guid(pinnedItem.PinId);
                    notesPreview = Manager.ClientFacade.UserStorageArea.GetNote(pinGuid);
                }

                Word.Document document = null;
                try
                {
                    if (contentType.StartsWith("text/", StringComparison.CurrentCulture))
                    {
                        object readOnly = false;
                        object original = fileName + ".htm";
                        object missing = Type.Missing;
                        object isVisible = false;
                        object docMissing = System.Type.Missing;
                        object passWordMsg = System.Type.Missing;
                        object passWordDoc = System.Type.Missing;
                        object writePwMsg = System.Type.Missing;
                        object docOpenFormat = System.Type.Missing;
                        object fileFormat = System.Type.Missing;
                        object docEncodning = System.Type.Missing;
                        object docEncoding = System.Type.Missing;
                        object docCodePage = System.Type.Missing;
                        document = wordApp.Documents.Open(ref original, ref missing, ref readOnly, ref docMissing, ref passWordMsg, ref passWordDoc,
                                                          ref writePwMsg, ref docOpenFormat, ref fileFormat, ref docEncodning, ref docEncoding, ref isVisible,
                                                          ref docCodePage, ref docMissing, ref docMissing, ref docMissing);
                        object filename = wordFileName;
                        object fileFormat2 = WdSaveFormat.wdFormatDocumentDefault;
                        object lockComments2 = System.Reflection.Missing.Value;
                        object passWordDocInfo = System.Reflection.Missing.Value;
                        object addToRecentFiles2 = System.Reflection.Missing.Value;
                        object missingPasswordTemplate2 = System.Reflection.Missing.Value;
                        object writeResPasswordDoc2 = System.Reflection.Missing.Value;
                        object encoding = System.Reflection.Missing.Value;
                        object insertLineBreak = System.Reflection.Missing.Value;
                        object allowSubstitutions = System.Reflection.Missing.Value;
                        object lineEnding = System.Reflection.Missing.Value;
                        object convInCntTblCopy = System.Reflection.Missing.Value;
                        document.SaveAs(ref filename, ref fileFormat2, ref lockComments2, ref passWordDocInfo, ref addToRecentFiles2, ref missingPasswordTemplate2,
                                        ref writeResPasswordDoc2, ref encoding, ref insertLineBreak, ref allowSubstitutions, ref lineEnding, ref convInCntTblCopy);

                        AddNotes(document, notesPreview);
                        document.Save();
                        object saveChanges = System.Reflection.Missing.Value;
                        object originalFormat = System.Reflection.Missing.Value;
                        object routeDocument = System.Reflection.Missing.Value;
                        document.Close(ref saveChanges, ref originalFormat, ref routeDocument);
                    }
                    else if (contentType.StartsWith("application/", StringComparison.CurrentCulture))
                    {
                        extension = Path.GetExtension(pinnedItem.Citation.CitationPermaUrl.ToString());
                        fileName = string.Concat(activeDir, @"\", safeTitle, extension);
                        webClient.DownloadFile(pinnedItem.Citation.CitationPermaUrl, fileName);
                        wordFileName = fileName;
                    }
                }
                catch (SystemException saveException)
                {
                    AddInTrace.WriteException(saveException);
                    if (document != null) document.Close(WdSaveOptions.wdDoNotSaveChanges);
                    docFailedToAttach = true;
                    wordFileName = string.Empty;
                }
                finally
                {
                    webClient.Dispose();
                }
            }
            else
            {
                webClient.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Performs the document delivery
        /// </summary>
        /// <param name="newMailItem">Instance of Outlook Mail item</param>
        /// <param name="activeDir">path of the document opened in background window</param>
        /// <param name="pinnedItem">Instance of collection of pinned items</param>
        /// <returns>True when the operation is performed succesfully, False when the operation is cancelled</returns>
        private bool PerformDocumentDelivery(Outlook._MailItem newMailItem, string activeDir, PinnedItem pinnedItem)
        {
            String fullTextDeliveryUrl = string.Empty;
            Uri deliveryUrl = pinnedItem.Citation.CitationDeliveryUrl;

            string refreshTextUrl = Facade.ExecuteGetDeliveryUrl(deliveryUrl.AbsoluteUri, pinnedItem.PinId, pinnedItem.NotesPreview);
            String downLoadOperationUrl = ExtractLink(refreshTextUrl, "refreshURL");
            if (!String.IsNullOrEmpty(downLoadOperationUrl))
            {
                var refreshxml = String.Empty;
                if (!String.IsNullOrEmpty(downLoadOperationUrl))
                {
                    refreshxml = Facade.ExecuteGetDownloadXml(downLoadOperationUrl);
                }
                if (!String.IsNullOrEmpty(refreshxml))
                {
                    fullTextDeliveryUrl = ExtractLink(refreshxml, "downloadURL");
                }
            }

            if (String.IsNullOrEmpty(fullTextDeliveryUrl))
            {
                docFailedToAttach = true;
                try
                {
                    if (count < pinCount)
                    {
                        count++;
                    }
                    if (newMailItem != null && !mailAttachmentProgress.CancelOperation)
                    {
                        mailAttachmentProgress.UpdateFilesAttached(count, PinnedItemsCol.Count);
                    }
                }
                catch (SystemException exception)
                {
                    AddInTrace.WriteException(exception);
                }
                return true;
            }

            continueOnFail = true;
            while (continueOnFail)
            {
                var downloadUri = new Uri(PinNotesHelper.UnEscape(fullTextDeliveryUrl, null));
                var fileNameQueryStringVal = HttpUtility.ParseQueryString(downloadUri.Query).Get("fileName");
                var regTitleName = new Regex(@"[\\\/:\*\?""<>|]");
                fileNameQueryStringVal = regTitleName.Replace(fileNameQueryStringVal, string.Empty);
                fileName = (string.Concat(activeDir, @"\", fileNameQueryStringVal));

                if (mailAttachmentProgress != null && mailAttachmentProgress.CancelOperation) // Cancel Button check
                {
                    if (docFailedToAttach && newMailItem != null)
                    {
                        MessageBox.Show("One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"),
                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
                bool downloaded = Facade.ExecuteDownloadFile(fileName, fullTextDeliveryUrl);
                wordFileName = fileName;
                if (!downloaded)
                {
                    if (mailAttachmentProgress != null && mailAttachmentProgress.CancelOperation) //Cancel Button check
                    {
                        if (docFailedToAttach && newMailItem != null)
                        {
                            MessageBox.Show("One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"),
                                             MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        return false;
                    }
                    docFailedToAttach = true;
                    wordFileName = string.Empty;
                    if (newMailItem != null) //To be displayed (retried button) when mail item is not null
                    {
                        m_retryForm = new RetryForm();
                        m_retryForm.SetDocumentName(fileNameQueryStringVal);
                        switch (m_retryForm.ShowDialog())
                        {
                            case DialogResult.OK:
                                docFailedToAttach = false;
                                break;
                            case DialogResult.Cancel:
                                continueOnFail = false;
                                break;
                        }
                    }
                    else
                    {
                        continueOnFail = false;
                    }
                }
                else
                {
                    continueOnFail = false;
                }
            }
            return true;
        }

        private static string ExtractLink(string refreshXml, string tag)
        {
            String link = String.Empty;
            try
            {
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (var reader = XmlReader.Create(new StringReader(refreshXml), settings))
                {
                    XElement refreshInfo = XElement.Load(reader);
                    if (refreshInfo != null && refreshInfo.Name == tag)
                    {
                        link = refreshInfo.Value;
                    }
                }
            }
            catch (SystemException exc)
            {
                AddInTrace.WriteException(exc);
            }
            return link;
        }


        private static void GetPageContent(string fileName, string extension, Uri url,  string noteText, Word.Application wordApp = null)
        {
            try
            {
                var webClient = new WebClient();
                webClient.UseDefaultCredentials = true;
                var citation = webClient.DownloadData(url);
                var contentType = webClient.ResponseHeaders["content-type"];
                if (contentType.StartsWith("text/", StringComparison.CurrentCulture))
                {
                    File.WriteAllBytes(fileName + ".htm", citation);
                    object readOnly = false;
                    string original = fileName + extension;

                    object missing = Type.Missing;
                    object isVisible = false;
                    object docMissing = System.Type.Missing;
                    object passWordMsg = System.Type.Missing;
                    object passWordDoc = System.Type.Missing;
                    object writePwMsg = System.Type.Missing;
                    object docOpenFormat = System.Type.Missing;
                    object fileFormat = System.Type.Missing;
                    object docEncodning = System.Type.Missing;
                    object docEncoding = System.Type.Missing;
                    object docCodePage = System.Type.Missing;
                    Word.Document document = wordApp.Documents.Open(@fileName + ".htm", ref missing, ref readOnly, ref docMissing, ref passWordMsg, ref passWordDoc,
                                                      ref writePwMsg, ref docOpenFormat, ref fileFormat, ref docEncodning, ref docEncoding, ref isVisible,
                                                      ref docCodePage, ref docMissing, ref docMissing, ref docMissing);

                    object filename = original;
                    object fileFormat2 = WdSaveFormat.wdFormatDocumentDefault;
                    object lockComments2 = System.Reflection.Missing.Value;
                    object passWordDocInfo = System.Reflection.Missing.Value;
                    object addToRecentFiles2 = System.Reflection.Missing.Value;
                    object missingPasswordTemplate2 = System.Reflection.Missing.Value;
                    object writeResPasswordDoc2 = System.Reflection.Missing.Value;
                    object encoding = System.Reflection.Missing.Value;
                    object insertLineBreak = System.Reflection.Missing.Value;
                    object allowSubstitutions = System.Reflection.Missing.Value;
                    object lineEnding = System.Reflection.Missing.Value;
                    object convInCntTblCopy = System.Reflection.Missing.Value;
                    document.SaveAs(ref filename, ref fileFormat2, ref lockComments2, ref passWordDocInfo, ref addToRecentFiles2, ref missingPasswordTemplate2,
                                    ref writeResPasswordDoc2, ref encoding, ref insertLineBreak, ref allowSubstitutions, ref lineEnding, ref convInCntTblCopy);
                    AddNotes(document, noteText);
                    document.Save();
                }
                else if (contentType.StartsWith("application/", StringComparison.CurrentCulture))
                {
                    extension = Path.GetExtension(url.ToString());
                    fileName += extension;
                    webClient.DownloadFile(url, fileName);
                }
                webClient.Dispose();
            }
            catch (WebException webException)
            {
                AddInTrace.WriteException(webException);
            }
            catch (IOException ioException)
            {
                AddInTrace.WriteException(ioException);
            }
        }

        /// <summary>
        /// Close the Attachment progress window when the operation is completed or cancelled
        /// </summary>
        /// <returns>True when window closed</returns>
        private bool CloseWindow()
        {
            mailAttachmentProgress.Close();
            mailAttachmentProgress = null;

            return true;
        }

        /// <summary>
        /// On Mail Item Send Perform Pin Delivery Operation.
        /// </summary>
        /// <param name="cancel">Whether close explorer or not.</param>
        private void MailItem_Send(ref bool cancel)
        {
            if (mailAttachmentProgress == null || !mailAttachmentProgress.Visible)
            {
                return;
            }

            if (m_PinnedItemDocAttachmentInProgress)
            {
                if (sendFormOption != null)
                {
                    if (sendFormOption.Visible) return;

                    var confirmation = sendFormOption.ShowDialog();
                    switch (confirmation)
                    {
                        case DialogResult.OK:
                            mailAttachmentProgress.CancelTask();
                            break;
                        case DialogResult.Cancel:
                            {
                                cancel = true;
                                break;
                            }
                    }
                }//Send Form object already exists
                else//new Sendform object is created, called during cancel operation 
                {
                    sendFormOption = new SendForm();
                    switch (sendFormOption.ShowDialog())
                    {
                        case DialogResult.OK:
                            mailAttachmentProgress.CancelTask();
                            break;
                        case DialogResult.Cancel:
                            {
                                cancel = true;
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Close Send Form and Attachment Progress Window
        /// </summary>
        /// <param name="cancel">checks for the cancel status </param>
        private void MailItem_Close(ref bool cancel)
        {
            if (mailAttachmentProgress != null)
            {
                mailAttachmentProgress.CancelOperation = true;
                mailAttachmentProgress.CancelTask();
                mailAttachmentProgress.Close();
            }
        }

        /// <summary>
        /// Converts the document in the mail into HTML
        /// </summary>
        /// <param name="objParent">In a forward case, it is the inspector of the mail
        /// being forwarded,in the other cases, its the same as the 'obj'</param>
        /// <param name="obj">instance of the Outlook mail item</param>
        public void SendMailAppendText(Outlook._MailItem objParent, Outlook._MailItem obj)
        {
            if (objParent == null || obj == null)
            {
                return;
            }
            var objSourceInspector = obj.GetInspector;
            var document = objSourceInspector.WordEditor as Word.Document;
            if (document != null)
            {
                var inspector = objParent.GetInspector;
                if (GuidExists(inspector))
                {
                    var mailId = new Guid();
                    if (objParent != null)
                    {
                        var mailItemProperties = objParent.PropertyAccessor;
                        var idValue = CheckForLNOutlookID(mailItemProperties);
                        if (!String.IsNullOrEmpty(idValue) && idValue != "-2147221233")
                        {
                            string guid = mailItemProperties.GetProperty(AbstractRibbon.OutlookIdProperty);
                            mailId = new Guid(guid);
                        }
                        if (mailItemProperties != null && Marshal.IsComObject(mailItemProperties)) Marshal.ReleaseComObject(mailItemProperties);
                    }
                    if (mailId == new Guid())
                    {
                        return; //no message shown in outlook, as we are sending in forward
                    }
                    var pinnedItemsCollection = Manager.ClientFacade.UserStorageArea.GetPinnedItems(mailId, string.Empty, false);
                    if (pinnedItemsCollection == null)
                    {
                        MessageBox.Show("We are currently unable to either save any new pins or save changes you've made to existing pins. Please try again in a few minutes.", "Unable to Save Changes ",
                                      MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        if (pinnedItemsCollection.Count() > 0)
                        {
                            if (obj.BodyFormat == Outlook.OlBodyFormat.olFormatPlain)
                            {
                                var result = System.Windows.MessageBox.Show("Your mail format is plain text so, images and hyperlinks will not be visible. Do you still want to continue?", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"),
                                                            System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning);
                                if (result == System.Windows.MessageBoxResult.Cancel)
                                {
                                    return;
                                }
                            }
                            if (objParent != obj)
                            {
                                FormatTextToEmbedReadOnly(document, pinnedItemsCollection);
                            }
                            else
                            {
                                FormatTextToEmbed(document, pinnedItemsCollection);
                            }
                        }
                    }
                }

                if (inspector != null && Marshal.IsComObject(inspector)) Marshal.ReleaseComObject(inspector);
                inspector = null;
            }
            obj.Display(Type.Missing);
            if (objSourceInspector != null)
            {
                if (objSourceInspector != null && Marshal.IsComObject(objSourceInspector)) Marshal.ReleaseComObject(objSourceInspector);
                objSourceInspector = null;
            }
            if (document != null)
            {
                if (document != null && Marshal.IsComObject(document)) Marshal.ReleaseComObject(document);
                document = null;
            }
        }

        /// <summary>
        /// Formats the text to embed read only.
        /// </summary>
        /// <param name="document">The Microsoft Word Document.</param>
        /// <param name="pinnedItemsCollection">Collection of PinItems.</param>
        private void FormatTextToEmbedReadOnly(Word.Document document, Collection<PinnedItem> pinnedItemsCollection)
        {
            var htmlNamedColorValue = ConvertColorFormatToString(document.Content.Font.Color);
            var fontFamily = document.Content.Font.Name;

            string header = PinNotesHelper.GetHeader();
            string footer = PinNotesHelper.GetFooter();
            string body = PinNotesHelper.GetBody(htmlNamedColorValue, fontFamily, pinnedItemsCollection,OfficeWindowManager.Current.ClientFacade.UserStorageArea);

            var textStr = header + body + footer;
            //create a html memory stream, should not delete this until all operations are completed
            var guid = Guid.NewGuid();
            var tempFilePath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"\" + guid.ToString("N", CultureInfo.CurrentCulture) + ".htm";
            var fstream = File.Create(tempFilePath);
            StreamWriter writeStm = new StreamWriter(fstream, System.Text.Encoding.GetEncoding(1252));
            writeStm.Write(textStr);
            writeStm.Close();
            fstream.Dispose();


            object mystart = 0;
            object end = 0;
            var tmpRange = document.Range(ref mystart, ref end);
            object missing = Type.Missing;
            object link = false;

            tmpRange.InsertFile(tempFilePath, ref missing, ref missing, ref missing, ref link);
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }
        }

        /// <summary>
        /// adds notes to the opened document.
        /// </summary>
        /// <param name="document">document to be modified with notes</param>
        /// <param name="notesPreview">notes added to the word document</param>
        private static void AddNotes(Word._Document document, string notesPreview)
        {
            object mystart = 0;
            object end = 0;
            var tmpRange = document.Range(ref mystart, ref end);
            object pictureRange = document.Range(ref mystart, ref end);
            object missing = Type.Missing;
            object saveWithDocument = true;
            var notePicture = tmpRange.InlineShapes.AddPicture(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"PushPin\editNote1.png",
                                                               ref missing, ref saveWithDocument, ref pictureRange);

            mystart = notePicture.Range.End;
            end = notePicture.Range.End;
            tmpRange = document.Range(ref mystart, ref end);
            tmpRange.Font.Bold = 3;
            tmpRange.Font.Size = (float)9;
            tmpRange.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
            tmpRange.InsertAfter(" Note: ");

            mystart = tmpRange.End;
            end = tmpRange.End;
            tmpRange = document.Range(ref mystart, ref end);
            tmpRange.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
            tmpRange.InsertAfter(notesPreview);
            mystart = tmpRange.End;
            end = tmpRange.End;
            tmpRange = document.Range(ref mystart, ref end);

            tmpRange.InsertAfter("\n\n");

            object oClassType = missing;
            mystart = tmpRange.End;
            end = tmpRange.End;
            tmpRange = document.Range(ref mystart, ref end); //to move the cursor to next line
            tmpRange.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;

            var oHLine = tmpRange.InlineShapes.AddHorizontalLineStandard(ref oClassType);
            //Modify the formatting
            if (oHLine != null)
            {
                oHLine.Height = 1; // Set Line thickness in Points  
                oHLine.Fill.Solid();
                oHLine.HorizontalLineFormat.NoShade = true;
                // Set Foreground Color  
                // IMPORTANT: If you dont use ToOle(), the color in Word will not be identical to your original color.
                oHLine.Fill.ForeColor.RGB = ColorTranslator.ToOle(System.Drawing.Color.Black);
                oHLine.HorizontalLineFormat.PercentWidth = 100; // full width  
                oHLine.HorizontalLineFormat.Alignment = Word.WdHorizontalLineAlignment.wdHorizontalLineAlignCenter;
            }

            object oEndOfDoc = System.Reflection.Missing.Value; /* end of document */
            tmpRange = document.Range(ref oEndOfDoc, ref oEndOfDoc);
            tmpRange.InsertAfter("\n\n");
            mystart = tmpRange.End - 1;
            end = tmpRange.End - 1;
            tmpRange = document.Range(ref mystart, ref end);  

        }

        /// <summary>
        ///Format the content pin to be embedded
        /// </summary>
        /// <param name="document">Instance of MS Word document</param>
        /// <param name="pinnedItemsCollection">Pinned items collection</param>
        private static void FormatTextToEmbed(Word.Document document, Collection<PinnedItem> pinnedItemsCollection)
        {
            var htmlNamedColorValue = ConvertColorFormatToString(document.Content.Font.Color);
            var fontFamily = document.Content.Font.Name;

            string header = PinNotesHelper.GetHeader();
            string footer = PinNotesHelper.GetFooter();
            string body = PinNotesHelper.GetBody(htmlNamedColorValue, fontFamily, pinnedItemsCollection, OfficeWindowManager.Current.ClientFacade.UserStorageArea);

            var textStr = header + body + footer;
            //create a html memory stream, should not delete this until all operations are completed
            var guid = Guid.NewGuid();
            var tempFilePath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"\" + guid.ToString("N", CultureInfo.CurrentCulture) + ".htm";
            var fstream = File.Create(tempFilePath);
            StreamWriter writeStm = new StreamWriter(fstream, System.Text.Encoding.GetEncoding(1252));
            writeStm.Write(textStr);
            writeStm.Close();
            fstream.Dispose();
            
            EmbedPinnedItemsAtBookmark(document, tempFilePath);
        }

        /// <summary>
        /// Convert the word document color string format to standard format.
        /// </summary>
        /// <param name="docColor">Word Document Color format string.</param>
        /// <returns>Returns standard Color string.</returns>
        private static string ConvertColorFormatToString(Word.WdColor docColor)
        {
            var colorval = docColor.ToString("X");
            string redcolor = colorval.Substring(6, 2);
            string greencolor = colorval.Substring(4, 2);
            string bluecolor = colorval.Substring(2, 2);
            var red = int.Parse(redcolor, NumberStyles.HexNumber, CultureInfo.CurrentCulture);
            var green = int.Parse(greencolor, NumberStyles.HexNumber, CultureInfo.CurrentCulture);
            var blue = int.Parse(bluecolor, NumberStyles.HexNumber, CultureInfo.CurrentCulture);

            return Color.FromArgb(red, green, blue).Name;
        }

        /// <summary>
        /// Gets the HTML body content.
        /// </summary>
        /// <param name="count">The count.</param>
        /// <param name="pinnedItem">The pinned item.</param>
        /// <param name="htmlNamedColorValue">The HTML named color value.</param>
        /// <param name="fontFamily">The font family.</param>
        /// <returns>Returns the html body.</returns>
        private static string GetBody(int count, PinnedItem pinnedItem, string htmlNamedColorValue, string fontFamily)
        {
            var path = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"PushPin\editNote1.png";

            var noteDataheader = "<table cellspacing=\"2\" cellpadding=\"0%\" width=\"100%\" margin=\"0\"><tr height=15><font face=\"verdana\" size=\"2\">" + count.ToString("G", CultureInfo.CurrentCulture) + ".&nbsp;</font>";
            var citationSignal = 0;
            string imageURI = string.Empty;

            if (pinnedItem.Citation.HasChanged)
            {
                citationSignal = pinnedItem.Citation.NewSignal;
            }
            else
            {
                citationSignal = (int)pinnedItem.Citation.Signal;
            }

            imageURI = SignalList.GetImageLocation(citationSignal);
            if (!String.IsNullOrEmpty(imageURI))
            {
                imageURI = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + imageURI;
                noteDataheader = noteDataheader + "<img src='" + imageURI + "' height=15 width=15>&nbsp;";
            }

            var userStorageArea = OfficeWindowManager.Current.ClientFacade.UserStorageArea;
            var pinId = pinnedItem.PinId;
            Guid pinGuid = new Guid(pinId);

            var note = userStorageArea.GetNote(pinGuid);

            var itemUri = String.Empty;
            if (pinnedItem.Citation.CitationPublicUrl != null)
            {
                itemUri = pinnedItem.Citation.CitationPublicUrl.ToString();
            }
            else
            {
                itemUri = pinnedItem.Citation.CitationPermaUrl.ToString();
            }
            noteDataheader = noteDataheader + "<A HREF=" + itemUri + "><font face=\"verdana\" size=\"2\">" + pinnedItem.Title + "</font></A></tr>";

            noteDataheader = noteDataheader + "<tr height=15><font face=\"verdana\" size=\"2\">&nbsp;&nbsp;&nbsp;&nbsp;" + pinnedItem.Description + "</font></tr><tr height=25>&nbsp;&nbsp;&nbsp;&nbsp;<img src='" + path + "' height=15 width=15><font face=" + fontFamily + " color=" + htmlNamedColorValue +
                " size=\"2\">&nbsp;&nbsp;<b>Note:</b>&nbsp;</font><font face=" + fontFamily + " color=" + htmlNamedColorValue +
                " size=\"2\">" + note + "</font></tr>";
            return noteDataheader;
        }

        /// <summary>
        /// This method will find  the parent email of a reply
        /// and will append pin items from the last pushpin icon click
        /// </summary>
        /// <param name="obj">instance of the MailItem</param>
        private void FindParentMessage(Outlook.MailItem obj)
        {
            if (m_IsPinAttached) return;
            var conversationIndex = obj.ConversationIndex;
            var parentConversationIndex = conversationIndex.Substring(0, conversationIndex.Length - 10);
            if (PinnedItemGuidsByConversationIndex.ContainsKey(parentConversationIndex))
            {
                var parentWrapper = InspectorWrappers.FirstOrDefault
                    (wrapper => wrapper.ConversationIndex
                    ==
                    PinnedItemGuidsByConversationIndex[parentConversationIndex]);
                AppendPinnedItemsInspector(parentWrapper, obj);
            }
        }

        #region Outlook2007 Enable/Disable Active Matters
        /// <summary>
        /// Function called to invalidate the Active Matters controls based on the parameter passed
        /// </summary>
        public void EnableActiveMatters()
        {
            if (m_ribbonUI != null && m_ribbonUI.Ribbon != null)
            {
                m_ribbonUI.Ribbon.InvalidateControl("btnActiveMatters");
            }
            if (Version.Equals(m_versionMajor2007))
            {
                m_btnActiveMatters.Enabled = IsActiveMattersEnabled;
            }
        }

        /// <summary>
        /// Navigate to the uri specified and react to any errors.
        /// </summary>
        /// <param name="uri">The URI to navigate to in string format.</param>
        public static void NavigateCallbackToolBar(string uri)
        {
            NavigateCallbackToolBar(new Uri(uri));
        }

        /// <summary>
        /// Navigate to the uri specified and react to any errors.
        /// </summary>
        /// <param name="uri">The URI to navigate to.</param>
        public static void NavigateCallbackToolBar(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            try
            {
                Process.Start(new ProcessStartInfo(uri.ToString()));
            }
            catch (InvalidOperationException ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        private object GetActiveOutlookWrapperItem(object context)
        {
            if (context is Microsoft.Office.Interop.Outlook.Explorer)
            {
                return Globals.OutlookAddIn.ExplorerWrappers.FirstOrDefault(explorer => explorer.Explorer == Globals.OutlookAddIn.Application.ActiveExplorer());
            }
            if (context is Microsoft.Office.Interop.Outlook.Inspector)
            {
                return Globals.OutlookAddIn.InspectorWrappers.FirstOrDefault(inspector => inspector.Inspector == Globals.OutlookAddIn.Application.ActiveInspector());
            }
            return null;
        }
        #endregion

        #region Shutdown

        /// <summary>
        /// Shuts down the add-in.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs containing the event data.</param>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            //Force garbage collection
            GC.Collect();
            GC.WaitForPendingFinalizers();
            CleanUpAddinResources();
        }

        /// <summary>
        /// Clean up any resources being used by Addin.
        /// </summary>
        private void CleanUpAddinResources()
        {
            if (m_IsShutdownCalled) return;
            try
            {
                RemoveCommandBars();
                AddInTrace.WriteLine("Outlook Add-in is shut down");
                if (Manager != null)
                {
                    var taskPaneServices = Helpers.GetProcessesByName("OfficeTaskPaneUIService");
                    if (taskPaneServices.Length > 0)
                    {
                        Facade.UnregisterMe(m_myId);
                    }
                    OfficeWindowManager.Commuter.UnregisterServiceProvider("enhancedPane");
                }
                Trace.Flush();
                if (m_objStream != null)
                {
                    m_objStream.Close();
                }

            }
            catch (ObjectDisposedException exc)
            {
                AddInTrace.WriteException(exc);
            }
            finally
            {
                m_IsShutdownCalled = true;
            }

        }


        private void OutlookAddIn_Quit()
        {
        }
        #endregion

        #region IClient Interfaces
        public void Activate()
        {
        }

        /// <summary>
        /// Manage Toolbar state when the folder is selected.
        /// </summary>
        private void Explorer_FolderSwitch()
        {
            if (Version.Equals(m_versionMajor2007))
            {
                Telbeno.Zalsatia.Common.IOfficeWindow window = null;
                if (Manager != null)
                {
                    window = Manager.GetOfficeWindow(null, true);
                }
                bool mailHasPdfFile = IsPdfExistInMail();
                ControlToolBarState(!(window == null), mailHasPdfFile);
            }
        }

        /// <summary>
        /// Manage the visibility of show panel toolbar button.
        /// </summary>
        /// <param name="isVisible">If true, visible button else vice-versa.</param>
        public void PaneVisibilityChanged(bool isVisible)
        {
            SetStateOfShowPanelControl(isVisible);
        }

        public object ActiveWindow
        {
            get
            {
                try
                {
                    return Application.ActiveWindow();
                }
                catch (COMException exception)
                {
                    AddInTrace.WriteException(exception);
                }
                return null;
            }
        }

        /// <summary>
        /// call InvalidateControl() to update state of Telbeno Show Panel control.
        /// </summary>
        /// <param name="tabCount">Number of open tabs.</param>
        public void OnTabCountChange(int tabCount)
        {
            if (m_ribbonUI != null)
            {
                m_ribbonUI.Invalidate("btnShowPane");
            }
            SetStateOfShowPanelControl(tabCount > 0);
            SetEnableShowPanelControl(tabCount > 0);
        }

        public void OnPinnedItemCountChange()
        {
            m_ribbonUI.InvalidatePinnedItem();
        }

        #endregion

        #region Pin Section Information.

        public void EmbedPinnedItems(Object window, string sendOption)
        {
            var inspector = window as Outlook.Inspector;
            if (inspector != null)
            {
                Outlook.MailItem item = inspector.CurrentItem as Outlook.MailItem;

                if (item != null && (sendOption == OfficeWindow.EmbedAsLinks))
                {
                    SendMailAppendText(item, item);
                }

                if (item != null && Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                if (inspector != null && Marshal.IsComObject(inspector)) Marshal.ReleaseComObject(inspector);

                item = null;
                inspector = null;
            }
        }

        #endregion

        #region UTILITY Methods

        /// <summary>
        /// To check for guid in the current mail item. This Guid is present only in Telbeno 
        /// email pinned item.
        /// </summary>
        /// <param name="properties">the properties of the current outlook item.</param>
        /// <returns>return <c>Guid</c> of the current Email</returns>
        private static string CheckForLNOutlookID(Outlook.PropertyAccessor properties)
        {
            string[] prop = new string[1];
            prop[0] = AbstractRibbon.OutlookIdProperty;
            dynamic objProp = properties.GetProperties(prop);
            return Convert.ToString(objProp[0]);
        }


        /// <summary>
        /// This method is used to find the email based on guid passed
        /// </summary>
        /// <param name="id">Guid of the email to find</param>
        /// <returns>instance of email for matching guid</returns>
        private Outlook.MailItem FindEmailFromGuid(Guid id)
        {
            Outlook.MailItem embedMailItem = null;
            for (var i = 0; i < ComposeModeMails.Count; i++)
            {
                var item = ComposeModeMails[i];
                Outlook.PropertyAccessor itemProperties = item.PropertyAccessor;
                var itemGuid = CheckForLNOutlookID(itemProperties);
                if (!string.IsNullOrEmpty(itemGuid) && itemGuid != "-2147221233")
                {
                    string guid = itemProperties.GetProperty(AbstractRibbon.OutlookIdProperty);

                    var mailGuid = new Guid(guid);
                    if (mailGuid == id)
                    {
                        embedMailItem = item;
                        return embedMailItem;
                    }
                }
                if (itemProperties != null && Marshal.IsComObject(itemProperties)) Marshal.ReleaseComObject(itemProperties);
                itemProperties = null;
            }
            return embedMailItem;
        }

        /// <summary>
        /// In Outlook 2007 Toolbar we have pdf convert button which was used to do same result,
        /// instead of that, we have button in Ribbon of outlook 2010 called insert pdf content 
        /// which calls this function to do the same thing.
        /// </summary>
        /// <returns>true if a pdf document found in mail.</returns>
        public bool IsPdfExistInMail()
        {
            var currentMailItems = new List<Outlook.MailItem>();
            var newExplorer = Application.ActiveExplorer();

            var explorerWrapper = ExplorerWrappers.FirstOrDefault(explorer => explorer.Explorer == newExplorer);
            if (explorerWrapper != null)
            {
                if (explorerWrapper.Explorer.Selection.Count == 1)
                {
                    var selectedMail = explorerWrapper.Explorer.Selection[1];
                    var currentMailItem = selectedMail as Microsoft.Office.Interop.Outlook.MailItem;
                    if (currentMailItem == null)
                    {
                        if (selectedMail != null && Marshal.IsComObject(selectedMail))
                        {
                            Marshal.ReleaseComObject(selectedMail);
                        }
                        return false;
                    }
                    currentMailItems.Add(currentMailItem);

                    try
                    {
                        foreach (var mailitem in currentMailItems)
                        {
                            var att = mailitem.Attachments;
                            for (var i = 1; i <= att.Count; i++)
                            {
                                var fileName = string.Empty;
                                try
                                {
                                    fileName = att[i].FileName;
                                }
                                catch (COMException)
                                {
                                    //Swallow the exception here, because currently this function is only called on folder switch
                                }

                                if (string.IsNullOrEmpty(fileName)) continue;
                                if (Path.GetExtension(fileName).ToUpper(CultureInfo.CurrentCulture) == ".PDF")
                                {
                                    if (mailitem != null)
                                    {
                                        if (mailitem != null && Marshal.IsComObject(mailitem)) Marshal.ReleaseComObject(mailitem);
                                        if (newExplorer != null && Marshal.IsComObject(newExplorer)) Marshal.ReleaseComObject(newExplorer);
                                        newExplorer = null;
                                    }
                                    return true;
                                }

                            }
                            if (att != null && Marshal.IsComObject(att))
                            {
                                Marshal.ReleaseComObject(att);
                                att = null;
                            }
                            if (mailitem != null && Marshal.IsComObject(mailitem)) Marshal.ReleaseComObject(mailitem);
                        }
                    }
                    catch (COMException comEx)
                    {
                        AddInTrace.WriteException(comEx);
                    }
                }
            }
            if (newExplorer != null && Marshal.IsComObject(newExplorer)) Marshal.ReleaseComObject(newExplorer);
            newExplorer = null;
            return false;
        }

        #endregion

        #region Outlook 2007 Toolbar State

        /// <summary>
        /// Updates the caption and tooltip of the Client ID toolbar button.
        /// </summary>
        /// <param name="clientIdValue">The client id to show.</param>
        public void UpdateClientIdLabel(string clientIdValue)
        {
            if (!string.IsNullOrEmpty(clientIdValue))
            {
                string caption = clientIdValue;
                if (caption.Length > 10)
                {
                    caption = caption.Substring(0, 10) + "... ";
                }
                m_btnClientId.Caption = caption;
                m_btnClientId.TooltipText = clientIdValue;
            }
            else
            {
                m_btnClientId.TooltipText = "Click to Set Client";
                m_btnClientId.Caption = "None";
            }
        }

        /// <summary>
        /// Enables or disables the Outlook 2007 toolbar controls.
        /// </summary>
        /// <param name="enable">If true the controls are enabled.</param>
        /// <param name="mailHasPdfFile">If true the Pdf convert button is enabled.</param>
        private void ControlToolBarState(bool enable, bool mailHasPdfFile)
        {
            Outlook.Explorer explorer = Application.ActiveExplorer();

            var btnBackground = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonBackgroundTag, missing) as CommandBarButton;
            if (btnBackground != null)
            {
                if (!enable)
                {
                    btnBackground.State = MsoButtonState.msoButtonUp;
                }
                btnBackground.Enabled = enable;
            }

            var btnSuggest = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonSuggestTag, missing) as CommandBarButton;
            if (btnSuggest != null)
            {
                btnSuggest.Enabled = enable;
            }

            var cmbSearch = explorer.CommandBars.FindControl(missing, missing, m_toolBarComboSearchTag, missing) as CommandBarComboBox;
            if (cmbSearch != null)
            {
                cmbSearch.Enabled = enable;
            }

            var txtSearch = explorer.CommandBars.FindControl(missing, missing, m_toolBarTextBoxSearchTag, missing) as CommandBarComboBox;
            if (txtSearch != null)
            {
                txtSearch.Enabled = enable;
            }

            var btnSearch = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonSearchTag, missing) as CommandBarButton;
            if (btnSearch != null)
            {
                btnSearch.Enabled = enable;
            }

            var btnPdfConvert = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonPdfConvertTag, missing) as CommandBarButton;
            if (btnPdfConvert != null)
            {
                btnPdfConvert.Enabled = mailHasPdfFile;
            }

            var btnShowPane = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonShowPaneTag, missing) as CommandBarButton;
            if (btnShowPane != null && explorer.CurrentFolder.DefaultItemType != Outlook.OlItemType.olMailItem)
            {
                btnShowPane.Enabled = false;
            }
        }

        /// <summary>
        /// Shows or hides the Pdf convert button depending on the user entitlement.
        /// </summary>
        private void AddOrRemovePdfCommandBar()
        {
            string userEntitlement = GetUserEntitlement();
            if (string.IsNullOrWhiteSpace(userEntitlement))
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

            CommandBars commandBars = m_OutlookApp.ActiveExplorer().CommandBars;
            m_noahToolBar = commandBars[TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel")];
            if (m_noahToolBar == null)
            {
                return;
            }

            XDocument xml = null;
            using (var fstream = new FileStream(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TelbenoConfiguration.xml", FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                xml = XDocument.Load(fstream);
            }

            var pdfConverterElement = xml.Descendants("ToolbarButtonPdfConverter").FirstOrDefault();
            string tag = string.Empty;
            if (pdfConverterElement != null && pdfConverterElement.Attribute("Tag") != null)
            {
                tag = pdfConverterElement.Attribute("Tag").Value;
            }

            m_PdfConvertAttachment = (CommandBarButton)m_noahToolBar.FindControl(MsoControlType.msoControlButton, Type.Missing, tag, false, true);
            if (m_PdfConvertAttachment == null)
            {
                return;
            }
            if (userEntitlement.Equals("Law School"))
            {
                m_PdfConvertAttachment.Visible = false;
            }
            else
            {
                m_PdfConvertAttachment.Visible = true;
            }
        }

        #endregion

        #region FOR Explorer Events

        /// <summary>
        /// called when the selection in an Explorer has been changed
        /// </summary>
        private void OutlookAddIn_SelectionChange()
        {
            var mailSelected = false;
            var mailHasPdfFile = false;
            if (Application != null && Application.ActiveExplorer() != null)
            {
                var newExplorer = Application.ActiveExplorer();
                var newExplorerWrapper = ExplorerWrappers.FirstOrDefault(explorer => explorer.Explorer == newExplorer);
                //Check for outbox folder
                var currentFolder = newExplorerWrapper.Explorer.CurrentFolder;
                //To get the current folder we are in.
                var outboxFolder = Application.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderOutbox);
                var isOutboxFolder = currentFolder.EntryID == outboxFolder.EntryID; //To find out whether the folder assigned is the outbox folder
                if (outboxFolder != null && Marshal.IsComObject(outboxFolder)) Marshal.ReleaseComObject(outboxFolder);
                if (isOutboxFolder) return;
                //if any item is selected, check whether the first one is a mail
                if (Application.ActiveExplorer().Selection.Count > 0)
                {
                    var selection = Application.ActiveExplorer().Selection[1];
                    var item = selection as Microsoft.Office.Interop.Outlook.MailItem;

                    if (item != null)
                    {
                        mailSelected = true;
                        mailHasPdfFile = IsPdfExistInMail();
                    }
                    else
                    {
                        mailSelected = false; //Controlling Pdf Convert button in selection change event
                    }
                }
            }
            ControlToolBarState(mailSelected, mailHasPdfFile);
            Cursor.Current = Cursors.Default;
        }

        #endregion

        #region ConfigInfo

        /// <summary>
        /// Load the crawl configuration information for Labels, Position, default Selection from the
        /// ConfigXml file
        /// </summary>
        private void LoadConfigInfo()
        {
            XDocument xml = null;
            XDocument xmlConfig = null;
            using (var fstream = new FileStream(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TelbenoConfiguration.xml", FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                xml = XDocument.Load(fstream);
            }

            using (var fstream = new FileStream(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "Config.xml", FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                xmlConfig = XDocument.Load(fstream);
            }

            var searchOptionsElement = xmlConfig.Descendants("search-options").FirstOrDefault();

            //initialize configuration info
            m_toolBarComboSearchItems = new List<string>();
            m_toolBarComboSearchValues = new Dictionary<string, string>();

            var ver = xml.Descendants("VersionMajor2007").FirstOrDefault();
            if (ver != null && ver.Attribute("Version") != null)
            {
                m_versionMajor2007 = ver.Attribute("Version").Value;
            }
            if (Version.Equals(m_versionMajor2007))
            {
                LoadInfoSearchTools(xml, searchOptionsElement);
                LoadInfoShow(xml);
                LoadInfoOtherTabs(xml);
            }
        }

        /// <summary>
        /// Loads all Informations in the ToolbarOtherTabs in the xml config file.
        /// </summary>
        /// <param name="configInfo">Config file.</param>
        private void LoadInfoOtherTabs(XDocument configInfo)
        {
            var xmlNodeList = configInfo.Descendants("ToolbarButtonPreferences").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonPreferencesCaption = xmlNodeList.Attribute("Caption").Value;
            }
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonPreferencesTag = xmlNodeList.Attribute("Tag").Value;
            }

            xmlNodeList = configInfo.Descendants("ToolbarButtonPdfConverter").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonPdfConvertCaption = xmlNodeList.Attribute("Caption").Value;
            }
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonPdfConvertTag = xmlNodeList.Attribute("Tag").Value;
            }
            xmlNodeList = configInfo.Descendants("ToolbarButtonClientId").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonClientIdCaption = xmlNodeList.Attribute("Caption").Value;
            }
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonClientIdTag = xmlNodeList.Attribute("Tag").Value;
            }

            xmlNodeList = configInfo.Descendants("ToolbarButtonHelp").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonHelpCaption = xmlNodeList.Attribute("Caption").Value;
            }
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonHelpTag = xmlNodeList.Attribute("Tag").Value;
            }
        }

        /// <summary>
        /// Loads all Information regarding Show plane binding.
        /// </summary>
        /// <param name="configInfo">Config file object.</param>
        private void LoadInfoShow(XDocument configInfo)
        {
            XElement xmlNodeList = configInfo.Descendants("ToolbarButtonActiveMatters").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonActiveMattersCaption = xmlNodeList.Attribute("Caption").Value;
            }
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonActiveMattersTag = xmlNodeList.Attribute("Tag").Value;
            }

            xmlNodeList = configInfo.Descendants("ToolbarButtonShowPane").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonShowPaneCaption = xmlNodeList.Attribute("Caption").Value;
            }
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonShowPaneTag = xmlNodeList.Attribute("Tag").Value;
            }

            xmlNodeList = configInfo.Descendants("ToolbarButtonShowBrowser").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonShowBrowserCaption = xmlNodeList.Attribute("Caption").Value;
            }
            if (xmlNodeList != null)
            {
                if (xmlNodeList != null && xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonShowBrowserTag = xmlNodeList.Attribute("Tag").Value;
            }
        }

        /// <summary>
        /// Loads all Informations in Search toolbar in the xml file.
        /// </summary>
        /// <param name="configInfo">Xml file for extracting information.</param>
        /// <param name="searchOptionsElement">The Search option element.</param>
        private void LoadInfoSearchTools(XDocument configInfo, XElement searchOptionsElement)
        {

            var xmlNodeList = configInfo.Descendants("ToolbarButtonSuggest").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonSuggestCaption = xmlNodeList.Attribute("Caption").Value;
                if (xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonSuggestTag = xmlNodeList.Attribute("Tag").Value;
            }

            xmlNodeList = configInfo.Descendants("ToolbarButtonBackground").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonBackgroundCaption = xmlNodeList.Attribute("Caption").Value;
                if (xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonBackgroundTag = xmlNodeList.Attribute("Tag").Value;
            }
            xmlNodeList = configInfo.Descendants("ToolbarComboSearch").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList.Attribute("DropDownWidth") != null)
                    m_toolBarComboSearchDropDownWidth = Int32.Parse(xmlNodeList.Attribute("DropDownWidth").Value, CultureInfo.CurrentCulture);
                if (xmlNodeList.Attribute("Tag") != null)
                    m_toolBarComboSearchTag = xmlNodeList.Attribute("Tag").Value;
            }
            if (searchOptionsElement != null)
            {
                var searchOptionElements = searchOptionsElement.Descendants("search-option").ToList();
                if (searchOptionElements.Count > 0)
                {
                    foreach (var element in searchOptionElements)
                    {
                        m_toolBarComboSearchValues.Add(element.Attribute("title").Value, element.Attribute("Page").Value);
                        m_toolBarComboSearchItems.Add(element.Attribute("title").Value);
                    }
                }
            }

            xmlNodeList = configInfo.Descendants("ToolbarTextSearch").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList.Attribute("DropDownWidth") != null)
                    m_toolBarTextBoxSearchWidth = Int32.Parse(xmlNodeList.Attribute("DropDownWidth").Value, CultureInfo.CurrentCulture);
                if (xmlNodeList.Attribute("Tag") != null)
                    m_toolBarTextBoxSearchTag = xmlNodeList.Attribute("Tag").Value;
            }

            xmlNodeList = configInfo.Descendants("ToolbarButtonSearch").FirstOrDefault();
            if (xmlNodeList != null)
            {
                if (xmlNodeList.Attribute("Caption") != null)
                    m_toolBarButtonSearchCaption = xmlNodeList.Attribute("Caption").Value;
                if (xmlNodeList.Attribute("Tag") != null)
                    m_toolBarButtonSearchTag = xmlNodeList.Attribute("Tag").Value;
            }
        }

        #endregion

        /// <summary>
        /// Method used to create a mask of the original image
        /// </summary>
        /// <param name="original">Original image</param>
        /// <returns>Image mask</returns>
        private static Bitmap CreateMask(Bitmap original)
        {
            Bitmap mask = new Bitmap(16, 16);
            Color pixelColor = original.GetPixel(0, 0);
            for (int x = original.Width - 1; x >= 0; x--)
            {
                for (int y = original.Height - 1; y >= 0; y--)
                {
                    try
                    {
                        if (original.GetPixel(x, y) == pixelColor)
                        {
                            mask.SetPixel(x, y, Color.White);
                        }
                        else
                        {
                            mask.SetPixel(x, y, Color.Black);
                        }
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        return original;
                    }
                    catch (Exception)
                    {
                        return original;
                    }
                }
            }
            return mask;
        }

        /// <summary>
        /// Get the search value associated to the key.
        /// </summary>
        /// <param name="itemKey">item key to look for.</param>
        /// <returns>page to be searched.</returns>
        private string GetSearchValue(string itemKey)
        {
            return m_toolBarComboSearchValues[itemKey];
        }

        /// <summary>
        /// Called when text box search combo clicked.Invokes the PerfomSearch method
        /// </summary>
        /// <param name="Ctrl">The tool bar text box on the outlook</param>
        private void txtSearch_Change(_CommandBarComboBox Ctrl)
        {
            if (!string.Equals(m_searchString, Ctrl.Text))
            {
                PerformSearch();
            }
        }

        #region Toolbar Controls Events
        /// <summary>
        /// Unloads all the Command Bar objects added to the Outlook interface
        /// </summary>
        private void RemoveCommandBars()
        {
            if (Version.Equals(m_versionMajor2007))
            {
                try
                {
                    if (m_noahToolBar != null)
                    {
                        m_noahToolBar.Delete();
                    }
                }
                catch (NullReferenceException ne)
                {
                    AddInTrace.WriteException(ne);
                }
            }
        }

        #region Outlook2007 Show Pane
        void ShowPaneCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            try
            {
                AddInTrace.WriteLine("Outlook 2007 Show Pane executing");

                var downStatus = false;
                Telbeno.Zalsatia.Common.IOfficeWindow window = Manager.GetOfficeWindow(null, true);
                Outlook.Explorer explorer = Application.ActiveExplorer();
                var btnShowPane = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonShowPaneTag, missing) as CommandBarButton;
                if (btnShowPane != null && window != null)
                {
                    downStatus = (btnShowPane.State == MsoButtonState.msoButtonDown);
                    if (window.TabCount == 0) return;
                    window.IsShowPanePressed = !downStatus;
                    if (window != null)
                    {
                        window.ShowWaitCursor();
                    }
                    RibbonHelper.ShowPaneClicked(window);

                    if (!downStatus)
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShowPane.ToString(), null, OfficeAppType.Outlook.ToString(), null));
                        btnShowPane.State = MsoButtonState.msoButtonDown;
                    }
                    else
                    {
                        btnShowPane.State = MsoButtonState.msoButtonUp;
                    }
                }
            }
            catch (COMException exception)
            {
                MessageBox.Show("Error occurred while running Show Panel command", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")),
                                 MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Manage Show Panel State in Light of Running Application.
        /// </summary>
        /// <param name="isVisible">If true state down else vice-versa.</param>
        private void SetStateOfShowPanelControl(bool isVisible)
        {
            var paneFound = false;
            Microsoft.Office.Tools.CustomTaskPane paneOutlook = null;
            if (Version.Equals(m_versionMajor2007))
            {
                try
                {
                    Outlook.Explorer explorer = Application.ActiveExplorer();
                    // Step1: Find the custom task pane belonging to the current explorer in this collection
                    if (CustomTaskPanes != null)
                    {
                        foreach (Microsoft.Office.Tools.CustomTaskPane taskPane in CustomTaskPanes)
                        {
                            if (taskPane.Window is Outlook._Explorer)
                            {
                                paneFound = true;
                                paneOutlook = taskPane;
                                break;
                            }
                            if (Marshal.IsComObject(taskPane))
                            {
                                Marshal.ReleaseComObject(taskPane);
                            }
                        }
                    }
                    //If there is no Telbeno pane for this Explorer, we can simply return
                    if (!paneFound) return;

                    var findButton = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonShowPaneTag, missing) as CommandBarButton;

                    if (isVisible && paneOutlook.Visible)
                    {
                        if (findButton != null)
                        {
                            findButton.State = MsoButtonState.msoButtonDown;
                            findButton.SetFocus();
                        }
                    }
                    else if (!paneOutlook.Visible)
                    {
                        findButton.State = MsoButtonState.msoButtonUp;
                    }
                    m_searchString = string.Empty;
                }
                catch (COMException comexc)
                {
                    AddInTrace.WriteException(comexc);
                }
            }

        }

        /// <summary>
        /// Manage Show Panel State in Light of Running Application.
        /// </summary>
        /// <param name="isEnable">If true button will be enabled else disabled.</param>
        private void SetEnableShowPanelControl(bool isEnable)
        {
            var contains = false;
            if (Version.Equals(m_versionMajor2007))
            {
                try
                {
                    Outlook.Explorer explorer = Application.ActiveExplorer();
                    // Step1: Find the custom task pane belonging to the current explorer in this collection
                    if (CustomTaskPanes != null)
                    {
                        foreach (Microsoft.Office.Tools.CustomTaskPane taskPane in CustomTaskPanes)
                        {
                            if (taskPane.Window is Outlook._Explorer)
                            {
                                contains = true;
                                break;
                            }
                        }
                    }
                    //If there is no Telbeno pane for this Explorer, we can simply return
                    if (!contains) return;

                    CommandBarButton findButton;
                    if (explorer != null)
                    {
                        findButton = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonShowPaneTag, missing) as CommandBarButton;
                        if (isEnable)
                        {
                            if (findButton != null)
                            {
                                findButton.Enabled = true;
                                findButton.State = MsoButtonState.msoButtonDown;
                                findButton.SetFocus();
                            }
                        }
                        else
                        {
                            findButton.State = MsoButtonState.msoButtonUp;
                            findButton.Enabled = false;
                        }
                    }
                    m_searchString = string.Empty;
                }
                catch (COMException comexc)
                {
                    AddInTrace.WriteException(comexc);
                }
            }
        }
        #endregion

        #region Toolbar Convert to Word
        /// <summary>
        /// Create a PdfFile temp folder or clean all existing pdf files.
        /// </summary>
        /// <returns>Returns temp folder path.</returns>
        private static string CreateOrCleanTempPdfFilesFolder()
        {
            var destLocation = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TempPdfFiles\\";
            //check to see if the directory already exists
            if (Directory.Exists(destLocation))
            {
                //get all the files in the directory
                var allFiles = Directory.GetFiles(destLocation);

                //delete the files
                foreach (string file in allFiles)
                {
                    if (file.Split('.').Last().ToLower(CultureInfo.CurrentCulture) == "pdf")
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (IOException ioException)
                        {
                            AddInTrace.WriteException(ioException);
                        }
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(destLocation);//create the directory if does not exists
            }
            return destLocation;
        }

        /// <summary>
        /// Copies all PDF Files attached to the email into the TEMPPDFFILES folder for Web Service implementation
        /// </summary>
        private void ConvertPdfAttachments()
        {
            CreateOrCleanTempPdfFilesFolder();
            // Show a message box if Pdf converter is not installed.
            if (!PDFManager.IsPdfConverterInstalled())
            {
                MessageBox.Show("Pdf converter is not installed on your system.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            PDFManager.Activate();
            string[] fileNames = SaveAttachmentsToTempFolder();

            if (fileNames == null)
                return;

            //To copy the PDF files from attachments to TempPDFFile folder and return for Web Service implementation
            List<string> pdfFileArray = new List<string>();
            foreach (var fileName in fileNames)
            {
                pdfFileArray.Add(fileName);
            }

            //Call dialog box with web service implementation
            if (pdfFileArray.Count > 0)
            {
                //A WPF Control to handle the rendering of Display Webservices
                var pdfWebServiceDisplayDialog = new ConvertPdfsToMSWord(pdfFileArray);
                pdfWebServiceDisplayDialog.FileNames = AttachedFileNames;
                pdfWebServiceDisplayDialog.ShowDialog();
            }
            else
            {
                MessageBox.Show(Resources.NoPdfSelected, Resources.ZalsaRenCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Saves All Pdf Attachments in the selected outlook mail to TempPdfFiles Folder. all files with formats other than pdf will be ignored.
        /// </summary>
        /// <returns>String Array containing all Pdf Files Path.</returns>
        public string[] SaveAttachmentsToTempFolder()
        {
            var mailItems = new List<Outlook.MailItem>();
            var attachments = new List<Outlook.Attachments>();

            //Filtering all the selected items in the outlook and return only the MailItems
            foreach (var item in Application.ActiveExplorer().Selection)
            {
                if (item is Outlook.MailItem)
                {
                    attachments.Add(((Outlook.MailItem)item).Attachments);
                }
            }

            if (mailItems == null)
                return null;

            var totalCountOfPdfAttachments = 0;
            for (var i = 0; i < attachments.Count; i++)
            {
                var attachment = attachments[i];
                if (attachment != null)
                {
                    for (var j = 1; j <= attachment.Count; j++)
                    {
                        //Get the name of the file attached and split it with delimiter FullStop
                        var fileName = attachment[j].FileName;
                        if (String.IsNullOrEmpty(fileName))
                            return null;

                        var splittedFileName = fileName.Split('.');
                        var noOfElements = splittedFileName.Length;
                        //The count check is used to check whether the extension is .pdf or not
                        if (splittedFileName[noOfElements - 1].ToLower(CultureInfo.CurrentCulture) == "pdf")
                        {
                            totalCountOfPdfAttachments++;
                        }
                    }
                    attachment = null;
                }
            }
            var destFiles = new string[totalCountOfPdfAttachments]; //Array for the number of pdf files attached.

            var destFolder = 0;
            var destLocation = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TempPdfFiles\\";
            if (!File.Exists(destLocation)) //if destLocation is not exists, create one
            {
                Directory.CreateDirectory(destLocation);
            }

            var count = 1;
            for (var i = 0; i < attachments.Count; i++)
            {
                var attachment = attachments[i];
                if (attachment != null)
                {
                    for (var j = 1; j <= attachment.Count; j++)
                    {
                        //Get the name of the file attached and split it with delimiter FullStop
                        var fileName = attachment[j].FileName;
                        if (String.IsNullOrEmpty(fileName))
                            return null;

                        var splittedFileName = fileName.Split('.');
                        var noOfElements = splittedFileName.Length;
                        var pdfExtension = splittedFileName[noOfElements - 1].ToLower(CultureInfo.CurrentCulture);

                        var sourceLocation = String.Empty;
                        if (pdfExtension == "pdf")   //Check whether it is PDF or not
                        {
                            sourceLocation = destLocation + fileName;
                            destFiles[destFolder] = fileName;
                            while (File.Exists(sourceLocation))    //while a file with that name exists, use a numbered name
                            {
                                destFiles[destFolder] = fileName.Substring(0, fileName.Length - (pdfExtension.Length + 1)) + count.ToString(CultureInfo.CurrentCulture) + "." + pdfExtension;
                                sourceLocation = destLocation + destFiles[destFolder];
                                count++;
                            }
                            if (!String.IsNullOrWhiteSpace(sourceLocation))
                            {
                                attachment[j].SaveAsFile(sourceLocation);
                            }
                            destFolder = destFolder + 1;
                        }
                    }
                    attachment = null;
                }
            }
            AttachedFileNames = destFiles;    //making file names available for Retry option
            return destFiles;
        }
        #endregion

        #region Toolbar Outlook 2007 Preference

        /// <summary>
        /// Preferenceses the CMD_ clicked.
        /// </summary>
        /// <param name="buttonControl">The button contrl.</param>
        /// <param name="cancelOption">if set to <c>true</c> [cancel option].</param>
        void PreferencesCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            try
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Preferences.ToString(), null, OfficeAppType.Outlook.ToString(), null));
                Facade.ShowPreferenceForm(PreferenceCallerType.Ribbon);
            }
            catch (NullReferenceException nullReferenceException)
            {
                MessageBox.Show("Error occurred while trying to show Preferences dialog", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(nullReferenceException);
            }
        }
        #endregion

        #region Toolbar Outlook 2007 Convert Pdf To Word
        /// <summary>
        /// Pdfs the convert CMD_ clicked.
        /// </summary>
        /// <param name="buttonControl">The button contrl.</param>
        /// <param name="cancelOption">if set to <c>true</c> [cancel option].</param>
        void PdfConvertCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            try
            {
                AddInTrace.WriteLine("Outlook 2007 Suggest executing");

                if (!Facade.ValidateAndOpenForms())
                    return;
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsertPdfContent.ToString(), null, OfficeAppType.Outlook.ToString(), null));

                ConvertPdfAttachments();
            }
            catch (TelbenoServiceException telbenoServiceException)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(telbenoServiceException.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = telbenoServiceException.Message;
                }
                AddInTrace.WriteException(telbenoServiceException);
            }
            catch (NullReferenceException nullReferenceException)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(nullReferenceException.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = nullReferenceException.Message;
                }
                AddInTrace.WriteException(nullReferenceException);
            }
            catch (ArgumentNullException exc)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(exc.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = exc.Message;
                }
                AddInTrace.WriteException(exc);
            }
            finally
            {
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    MessageBox.Show(ProgressBarStatus.ProgressMessageText, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ProgressBarStatus.ProgressMessageText = string.Empty;
                IntPtr currentWindow = Process.GetCurrentProcess().MainWindowHandle;
                NativeMethods.SetForegroundWindow(currentWindow);
            }
        }

        #endregion

        #region Clent button triggering event and find the clicks on both clients (Toolbar and ribbon).

        ///<summary>
        /// Shows the client id dialog.
        /// </summary>
        /// <param name="buttonControl">The button contrl.</param>
        /// <param name="cancelOption">if set to <c>true</c> [cancel option].</param>
        private void ClientIdCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            try
            {
                AddInTrace.WriteLine("Client ID is clicked");
                if (Facade.ValidateAndOpenForms(true))
                {
                    Facade.ShowClientIdForm();
                }
                else
                {
                    m_btnClientId.State = MsoButtonState.msoButtonUp;
                }
            }
            catch (NullReferenceException nullReferenceException)
            {
                MessageBox.Show("Error occurred while trying to show Client dialog", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(nullReferenceException);
            }
            catch (ArgumentNullException argumentNullException)
            {
                MessageBox.Show("Error occurred while trying to show Client dialog", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(argumentNullException);
            }
        }

        #endregion


        #region Toolbar Outlook 2007 ResearchBrowser

        /// <summary>
        /// Researchs the browser CMD_ clicked.
        /// </summary>
        /// <param name="buttonControl">The button contrl.</param>
        /// <param name="cancelOption">if set to <c>true</c> [cancel option].</param>
        private void ResearchBrowserCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            try
            {
                if (!Facade.ValidateAndOpenForms())
                {
                    m_btnResearchBrowser.State = MsoButtonState.msoButtonUp;
                    return;
                }

                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ResearchBrowser.ToString(), null, OfficeAppType.Outlook.ToString(), null));

                if (!IsRBAlreadyOpen())
                {
                    Process.Start(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"\ResearchBrowser.exe");
                }
                else
                {
                    Facade.ExecuteShowResearchBrowser();
                }
            }
            catch (InvalidOperationException invalidOperationException)
            {
                MessageBox.Show("Error occurred while trying to show Client dialog", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(invalidOperationException);
            }
        }

        /// <summary>
        /// Determines if RB windows is open 
        /// </summary>
        /// <returns>True if the research browser is running.</returns>
        private bool IsRBAlreadyOpen()
        {
            if (Helpers.GetProcessesByName("ResearchBrowser").Count() > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Command called when Search is clicked in the ribbon UI of outlook 2007
        /// </summary>
        /// <param name="buttonControl">Button on which the search command perfomed upon 
        /// </param>
        /// <param name="cancelOption">overrides any default behaviour of the command click</param>
        private void SearchCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            PerformSearch();
        }
        /// <summary>
        /// Called when Search is clicked 
        /// </summary>
        private void PerformSearch()
        {
            try
            {
                AddInTrace.WriteLine("Outlook 2007 Search executing");
                var searchText = string.Empty;
                if (!Facade.ValidateAndOpenForms())
                    return;
                Outlook.Explorer explorer = Application.ActiveExplorer();
                var boxControl =
                    explorer.CommandBars.FindControl(missing, missing, m_toolBarTextBoxSearchTag, missing) as CommandBarComboBox;
                if (string.IsNullOrEmpty(boxControl.Text))
                {
                    return;
                }

                Telbeno.Zalsatia.Common.IOfficeWindow window = null;
                if (Manager != null)
                {
                    window = Manager.GetOfficeWindow(null, true);
                }
                if (window != null)
                {
                    if (boxControl != null) searchText = boxControl.Text;
                    if (string.IsNullOrWhiteSpace(searchText))
                    {
                        m_searchString = string.Empty;
                        return;
                    }
                    string newPage = GetSearchValue(m_cmbSearch.Text);
                    RibbonHelper.InstrumentSearchLog(newPage, null, OfficeAppType.Outlook.ToString(), m_cmbSearch.Text);
                    window.Notifier.Search(searchText, newPage);
                    window.ShowCustomTaskPane();
                    m_searchString = searchText;
                }
                else
                {
                    ControlToolBarState(false, false);
                    MessageBox.Show("Please select any email while running Search command",
                                    TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (COMException exception)
            {
                AddInTrace.WriteException(exception);
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show("Error occurred while running Search command", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")),
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = exception.Message;
                }
                AddInTrace.WriteException(exception);
            }
            finally
            {
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    MessageBox.Show(ProgressBarStatus.ProgressMessageText, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ProgressBarStatus.ProgressMessageText = string.Empty;
                IntPtr currentWindow = Process.GetCurrentProcess().MainWindowHandle;
                NativeMethods.SetForegroundWindow(currentWindow);
            }
        }

        /// <summary>
        /// Called when SearchCombo value is changed.
        /// </summary>
        /// <param name="Ctrl">Toolbar search combo box.</param>
        private void SearchCombo_Changed(CommandBarComboBox Ctrl)
        {
            m_searchString = string.Empty;
        }
        #endregion
        /// <summary>
        /// Perform Background toggle button function on the connect email on telbeno Link.
        /// </summary>
        /// <param name="buttonControl">Command Bar Button control.</param>
        /// <param name="cancelOption">Cancel Options.</param>
        private void BackgroundCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            Telbeno.Zalsatia.Common.IOfficeWindow officeWindow = null;
            Outlook.Explorer explorer = Application.ActiveExplorer();
            CommandBarButton btnBackground = explorer.CommandBars.FindControl(missing, missing, m_toolBarButtonBackgroundTag, missing) as CommandBarButton;
            try
            {
                AddInTrace.WriteLine("Outlook 2007 Background executing");
                if (!Facade.ValidateAndOpenForms())
                {
                    m_btnBackground.State = MsoButtonState.msoButtonUp;
                    return;
                }
                officeWindow = Manager.GetOfficeWindow(null, true);

                if (btnBackground != null && officeWindow != null)
                {
                    if (btnBackground.State != MsoButtonState.msoButtonDown) //to check whether the button state is down or not
                    {
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Analyze.ToString(), null, OfficeAppType.Outlook.ToString(), null));
                        btnBackground.State = MsoButtonState.msoButtonDown;

                        var progressBar = new MarqueeProgressBar();
                        progressBar.DoWork += ProgressBar_DoWork;
                        progressBar.WorkCompleted += ProgressBar_WorkCompleted;
                        progressBar.Argument = new { Researcher = officeWindow, IsPressed = true };
                        progressBar.ShowDialog();

                        officeWindow.Notifier.HideMarqueeProgressBarOnRightPane();
                        if (officeWindow.EntitiesCount == 0 && officeWindow.CitationsCount == 0)
                        {
                            btnBackground.State = MsoButtonState.msoButtonUp;
                            MessageBox.Show("No citations, people, terms of art, companies, or firms were identified.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        btnBackground.State = MsoButtonState.msoButtonUp;
                        officeWindow.Notifier.ShowUndoMarqueeProgressBarOnRightPane();
                        RibbonHelper.ExecuteUndoAnalyze(officeWindow);
                        officeWindow.Notifier.HideUndoMarqueeProgressBarOnRightPane();
                    }
                }
            }
            catch (TelbenoServiceException telbenoServiceException)
            {
                if (officeWindow != null)
                {
                    if (btnBackground.State != MsoButtonState.msoButtonDown)
                    {
                        officeWindow.Notifier.HideMarqueeProgressBarOnRightPane();
                    }
                    else
                    {
                        officeWindow.Notifier.HideUndoMarqueeProgressBarOnRightPane();
                    }
                }					
                MessageBox.Show(telbenoServiceException.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(telbenoServiceException);
            }
            catch (NullReferenceException nullReferenceException)
            {
                if (officeWindow != null)
                {
                    if (btnBackground.State != MsoButtonState.msoButtonDown)
                    {
                        officeWindow.Notifier.HideMarqueeProgressBarOnRightPane();
                    }
                    else
                    {
                        officeWindow.Notifier.HideUndoMarqueeProgressBarOnRightPane();
                    }
                }
                MessageBox.Show("Error occurred while analyzing the current document", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(nullReferenceException);
            }
            finally
            {
                if (officeWindow != null)
                {
                    if (btnBackground.State != MsoButtonState.msoButtonDown)
                    {
                        officeWindow.Notifier.HideMarqueeProgressBarOnRightPane();
                    }
                    else
                    {
                        officeWindow.Notifier.HideUndoMarqueeProgressBarOnRightPane();
                    }
                }
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    MessageBox.Show(ProgressBarStatus.ProgressMessageText, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ProgressBarStatus.ProgressMessageText = string.Empty;
            }
        }

        /// <summary>
        /// Perform suggest button function on the connect email on telbeno Link.
        /// </summary>
        /// <param name="buttonControl">Command Bar Button control.</param>
        /// <param name="cancelOption">Cancel Options.</param>
        private void SuggestCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            try
            {
                AddInTrace.WriteLine("Outlook 2007 Suggest executing");
                if (!Facade.ValidateAndOpenForms())
                    return;

                Telbeno.Zalsatia.Common.IOfficeWindow window = Manager.GetOfficeWindow(null, true);
                if (window != null)
                {
                    if (string.IsNullOrEmpty(window.SelectedText))
                    {
                        MessageBox.Show("Please select text in the document before clicking the Suggest button.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")),
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    if (window.SelectedText.Length > 400)
                    {
                        MessageBox.Show(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("SuggestCharLimitErrorMsg"), TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Suggest.ToString(), null, OfficeAppType.Outlook.ToString(), null));

                    RibbonHelper.ExecuteSuggest(window);
                }
            }
            catch (TelbenoServiceException telbenoServiceException)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show(telbenoServiceException.Message, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = telbenoServiceException.Message;
                }
                AddInTrace.WriteException(telbenoServiceException);
            }
            catch (COMException exception)
            {
                if (!ProgressBarStatus.IsShowing)
                {
                    MessageBox.Show("Error occurred while running Suggest command", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    ProgressBarStatus.ProgressMessageText = exception.Message;
                }
                AddInTrace.WriteException(exception);
            }
            finally
            {
                if (!string.IsNullOrEmpty(ProgressBarStatus.ProgressMessageText) && ProgressBarStatus.ProgressMessageText.Trim().Length > 0)
                {
                    MessageBox.Show(ProgressBarStatus.ProgressMessageText, TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                ProgressBarStatus.ProgressMessageText = string.Empty;
                IntPtr currentWindow = Process.GetCurrentProcess().MainWindowHandle;
                NativeMethods.SetForegroundWindow(currentWindow);
            }
        }

        /// <summary>
        /// Performs the Help Click event. 
        /// </summary>
        /// <param name="buttonControl">Button control.</param>
        /// <param name="cancelOption">The cancel option.</param>
        private void HelpCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            try
            {
                AddInTrace.WriteLine("Outlook 2007 Help executing");
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Help.ToString(), null, OfficeAppType.Outlook.ToString(), null));
                if (m_helpForm != null)//Help dialog is already open
                {
                    if (m_helpForm.Visible)
                    {
                        return;
                    }
                    m_helpForm.ShowDialog();
                }//Help dialog not open, so create new object
                else
                {
                    m_helpForm = new HelpForm();
                    m_helpForm.OfficeAppType = OfficeAppType.Outlook;
                    m_helpForm.InitHelpForm();
                    m_helpForm.ShowDialog();
                }
            }
            catch (InvalidOperationException exception)
            {
                MessageBox.Show("Help URL is not currently available", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                AddInTrace.WriteException(exception);
            }
        }


        /// <summary>
        /// launches the sharepoint Site
        /// </summary>
        /// <param name="buttonControl">the Button control</param>
        /// <param name="cancelOption">The status of the operation being completed or not</param>
        private void ActiveMattersCmd_Clicked(CommandBarButton buttonControl, ref bool cancelOption)
        {
            try
            {
                AddInTrace.WriteLine("Outlook 2007 Active Matters executing");
                if (!Facade.ValidateAndOpenForms())
                    return;
                Telbeno.Zalsatia.Common.IOfficeWindow window = Manager.GetOfficeWindow(null, true);
                if (window != null)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ActiveMatters.ToString(), null, OfficeAppType.Outlook.ToString(), null));
                    window.Notifier.ShowSharepointSite();
                }
            }
            catch (NullReferenceException exception)
            {
                MessageBox.Show("Error occurred while processing Active Matters command", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption")), MessageBoxButtons.OK, MessageBoxIcon.Error);
                AddInTrace.WriteException(exception);
            }
        }
        private string GetUserEntitlement()
        {
            m_userEntitlement = Telbeno.Zalsatia.Helper.Preferences.Current.TelbenoUserEntitlement;
            return m_userEntitlement;
        }

        void ProgressBar_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var worker = (MarqueeProgressBar)sender;
            dynamic obj = e.Argument;
            Telbeno.Zalsatia.Client.OfficeWindow window = obj.Researcher;
            bool pressed = obj.IsPressed;
            RibbonHelper.ExecuteAnalyze(window, true, worker.worker, null);
            e.Result = new { Researcher = window, IsPressed = pressed };
        }

        void ProgressBar_WorkCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            MarqueeProgressBar progressBarWindow = null;
            dynamic result = e.Error == null ? e.Result : null;
            Telbeno.Zalsatia.Client.OfficeWindow window = result?.Researcher;

            try
            {
                progressBarWindow = (MarqueeProgressBar)sender;
                if (e.Error != null)
                    ProgressBarStatus.ProgressMessageText = e.Error.Message;
                else if (e.Cancelled || progressBarWindow.CancelToken.IsCancellationRequested)
                {
                    if (window.Notifier.IsCancelClicked == true)
                    {
                        window.Notifier.IsCancelClicked = false;
                        window.IsBackgroundClicked = false;
                    }
                }

            }
            finally
            {
                progressBarWindow.DoWork -= ProgressBar_DoWork;
                progressBarWindow.WorkCompleted -= ProgressBar_WorkCompleted;
                progressBarWindow.Close();
            }
        }
        #endregion

        #endregion

        #region VSTO generated code

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.OutlookAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeCachedData()
        {
            if (this.DataHost == null)
            {
                return;
            }
            if (((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).IsCacheInitialized)
            {
                ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).FillCachedData(this);
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeData()
        {
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void BindToData()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void StartCaching(string MemberName)
        {
            ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).StartCaching(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void StopCaching(string MemberName)
        {
            ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).StopCaching(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private bool IsCached(string MemberName)
        {
            return ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).IsCached(this, MemberName);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void InitializeComponents()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private bool NeedsFill(string MemberName)
        {
            return ((Microsoft.Office.Tools.ICachedDataProvider)this.DataHost).NeedsFill(this, MemberName);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        #endregion
    }
}
