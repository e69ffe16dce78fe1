// The parts of OutlookAddIn that Visual Studio generates for a VSTO add-in (constructor, Globals, InternalStartup, the
// designer fields) and the ones the program takes from the other version's OutlookAddIn (OutlookAddIn.OtherVersion.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Ribbon;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Exception = System.Exception;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

namespace Telbeno.Zalsatia.Outlook
{
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Word = Microsoft.Office.Interop.Word;

    public sealed partial class OutlookAddIn
    {
        /// <summary>
        /// Gets or sets the add-in's ribbon.
        /// </summary>
        internal OutlookRibbon Ribbon { get; set; }

        /// <summary>
        /// Gets the conversation indexes of the mails whose pinned items were shown, by conversation index.
        /// </summary>
        internal Dictionary<string, string> PinnedItemGuidsByConversationIndex { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The window manager of the client, shared with the ribbon.
        /// </summary>
        private static OfficeWindowManager Manager
        {
            get { return AbstractRibbon.Manager; }
            set { AbstractRibbon.Manager = value; }
        }

        private readonly Collection<Wrappers.ExplorerWrapper> explorerWrappers = new Collection<Wrappers.ExplorerWrapper>();
        private readonly Collection<Wrappers.InspectorWrapper> inspectorWrappers = new Collection<Wrappers.InspectorWrapper>();
        private Dictionary<string, Outlook.MailItem> dictionaryOfMailItems;
        private List<Outlook.MailItem> composeModeMails;
        private Action<string> navigateDelegateToolBar;
        private object missing;
        private ILmoAPI m_lmoAPI;
        private OutlookRibbon m_ribbonUI;
        private Outlook.Application m_OutlookApp;
        private string m_myId;
        private string m_version;
        private string m_versionMajor2007;
        private string m_userEntitlement;
        private string m_searchString;
        private bool m_IsPinAttached;
        private bool m_IsShutdownCalled;
        private bool m_PinnedItemDocAttachmentInProgress;
        private bool continueOnFail;
        private bool docFailedToAttach;
        private int count;
        private int pinCount;
        private string wordFileName;
        private string fileName;
        private Word.Application wordApp;
        private FileStream m_objStream;
        private HelpForm m_helpForm;
        private RetryForm m_retryForm;
        private SendForm sendFormOption;
        private MailAttachmentProgressWindow mailAttachmentProgress;
        private Collection<PinnedItem> PinnedItemsCol = new Collection<PinnedItem>();
        private bool IsActiveMattersEnabled = true;
        private CommandBar m_noahToolBar;
        private CommandBarButton m_btnClientId;
        private CommandBarButton m_btnResearchBrowser;
        private CommandBarButton m_btnBackground;
        private CommandBarButton m_btnActiveMatters;
        private CommandBarButton m_PdfConvertAttachment;
        private CommandBarComboBox m_cmbSearch;
        private CommandBarComboBox m_txtSearch;
        private CommandBarButton m_btnSearch;
        private CommandBarButton m_btnSuggest;
        private CommandBarButton m_btnShowPane;
        private CommandBarButton m_btnPreferences;
        private CommandBarButton m_btnHelp;
        private List<string> m_toolBarComboSearchItems;
        private Dictionary<string, string> m_toolBarComboSearchValues;
        private int m_toolBarComboSearchDropDownWidth;
        private int m_toolBarTextBoxSearchWidth;
        private string m_toolBarComboSearchTag;
        private string m_toolBarTextBoxSearchTag;
        private string m_toolBarButtonSearchCaption;
        private string m_toolBarButtonSearchTag;
        private string m_toolBarButtonSuggestCaption;
        private string m_toolBarButtonSuggestTag;
        private string m_toolBarButtonBackgroundCaption;
        private string m_toolBarButtonBackgroundTag;
        private string m_toolBarButtonActiveMattersCaption;
        private string m_toolBarButtonActiveMattersTag;
        private string m_toolBarButtonShowPaneCaption;
        private string m_toolBarButtonShowPaneTag;
        private string m_toolBarButtonShowBrowserCaption;
        private string m_toolBarButtonShowBrowserTag;
        private string m_toolBarButtonPreferencesCaption;
        private string m_toolBarButtonPreferencesTag;
        private string m_toolBarButtonPdfConvertCaption;
        private string m_toolBarButtonPdfConvertTag;
        private string m_toolBarButtonClientIdCaption;
        private string m_toolBarButtonClientIdTag;
        private string m_toolBarButtonHelpCaption;
        private string m_toolBarButtonHelpTag;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        public OutlookAddIn(Microsoft.Office.Tools.Outlook.Factory factory, System.IServiceProvider serviceProvider) : 
                base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            // Initialization of dictionary of MailItem for FindInFiles clean up
            this.dictionaryOfMailItems = new Dictionary<string, MailItem>();
            this.m_myId = string.Empty;
            // Initalization of list for Storing ComposeMode Mails
            this.composeModeMails = new List<MailItem>();
            this.missing = System.Type.Missing;
            Globals.Factory = factory;
        }

        private void VerifyInspectorWrapperForTelbenoLinks(object sender, Wrappers.InspectorEventArgs e)
        {
            try
            {
                Wrappers.InspectorWrapper inspectorWrapper = e.InspectorWrapper;

                Microsoft.Office.Interop.Word.Document wordDocument = inspectorWrapper.Inspector.WordEditor as Microsoft.Office.Interop.Word.Document;

                if (wordDocument != null)
                {
                    if (TelbenoLinkManager.ContainsTelbenoLink(wordDocument))
                    {
                        inspectorWrapper.IsBackgroundPressed = true;
                    }
                    else
                    {
                        inspectorWrapper.IsBackgroundPressed = false;

                        if (TelbenoLinkManager.ContainsBrokenLink(wordDocument))
                        {
                            if (wordDocument.ProtectionType == WdProtectionType.wdAllowOnlyReading)
                            {
                                object password = System.Type.Missing;
                                ((Microsoft.Office.Interop.Word._Document)wordDocument).Unprotect(ref password);
                            }

                            TelbenoLinkManager.RemoveBrokenTelbenoLinks(wordDocument);
                        }
                    }

                    if (m_ribbonUI != null && m_ribbonUI.Ribbon != null)
                    {
                        m_ribbonUI.Ribbon.InvalidateControl("btnAnalyze");
                        m_ribbonUI.Ribbon.InvalidateControl("btnShowPane");
                    }
                }
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        #region Getting AttachedFilePath
        internal string[] AttachedFileNames;
        #endregion

        /// <summary>
        /// Hooks the add-in's Startup and Shutdown (VSTO generated).
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new EventHandler(ThisAddIn_Startup);
            this.Shutdown += new EventHandler(ThisAddIn_Shutdown);
        }

        /// <summary>
        /// Hooks the Outlook events whose handlers the add-in holds, and on Outlook 2007 builds the Telbeno toolbar.
        /// </summary>
        private void SetApplicationEventHandlers()
        {
            m_OutlookApp = Application;
            Application.Inspectors.NewInspector += OnNewInspector;
            Application.Inspectors.NewInspector += HookMailItemEvents;
            ((Outlook.ApplicationEvents_11_Event)Application).Quit += OutlookAddIn_Quit;
            Outlook.Explorer explorer = Application.ActiveExplorer();
            if (explorer != null)
            {
                explorerWrappers.Add(new Wrappers.ExplorerWrapper(explorer));
                explorer.SelectionChange += OutlookAddIn_SelectionChange;
                explorer.FolderSwitch += Explorer_FolderSwitch;
            }

            if (Version.Equals(m_versionMajor2007) && explorer != null)
            {
                AddToolBar(explorer);
                AddOrRemovePdfCommandBar();
                DisableOLToolBarButtonIfNoSelection();
            }
        }

        /// <summary>
        /// Hooks the send and close events of the mail an inspector opens; a reply to a mail with pinned items gets them.
        /// </summary>
        /// <param name="inspector">The new inspector.</param>
        private void HookMailItemEvents(Outlook.Inspector inspector)
        {
            var mailItem = inspector.CurrentItem as Outlook.MailItem;
            if (mailItem != null)
            {
                ((Outlook.ItemEvents_10_Event)mailItem).Send += MailItem_Send;
                ((Outlook.ItemEvents_10_Event)mailItem).Close += MailItem_Close;
                FindParentMessage(mailItem);
            }
        }

        /// <summary>
        /// Builds the Telbeno toolbar of Outlook 2007 from the captions and tags of TelbenoConfiguration.xml.
        /// </summary>
        /// <param name="explorer">The Outlook explorer.</param>
        private void AddToolBar(Outlook.Explorer explorer)
        {
            m_noahToolBar = explorer.CommandBars.Add(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"), MsoBarPosition.msoBarTop, missing, true);
            m_btnClientId = AddToolBarButton(m_toolBarButtonClientIdCaption, m_toolBarButtonClientIdTag, ClientIdCmd_Clicked);
            m_btnResearchBrowser = AddToolBarButton(m_toolBarButtonShowBrowserCaption, m_toolBarButtonShowBrowserTag, ResearchBrowserCmd_Clicked);
            m_cmbSearch = (CommandBarComboBox)m_noahToolBar.Controls.Add(MsoControlType.msoControlDropdown, missing, missing, missing, true);
            m_cmbSearch.Tag = m_toolBarComboSearchTag;
            m_cmbSearch.DropDownWidth = m_toolBarComboSearchDropDownWidth;
            m_toolBarComboSearchItems.ForEach(item => m_cmbSearch.AddItem(item, missing));
            m_cmbSearch.Text = m_toolBarComboSearchItems.Count > 0 ? m_toolBarComboSearchItems[0] : string.Empty;
            m_cmbSearch.Change += SearchCombo_Changed;
            m_txtSearch = (CommandBarComboBox)m_noahToolBar.Controls.Add(MsoControlType.msoControlEdit, missing, missing, missing, true);
            m_txtSearch.Tag = m_toolBarTextBoxSearchTag;
            m_txtSearch.Width = m_toolBarTextBoxSearchWidth;
            m_txtSearch.Change += txtSearch_Change;
            m_btnSearch = AddToolBarButton(m_toolBarButtonSearchCaption, m_toolBarButtonSearchTag, SearchCmd_Clicked);
            m_btnBackground = AddToolBarButton(m_toolBarButtonBackgroundCaption, m_toolBarButtonBackgroundTag, BackgroundCmd_Clicked);
            m_btnSuggest = AddToolBarButton(m_toolBarButtonSuggestCaption, m_toolBarButtonSuggestTag, SuggestCmd_Clicked);
            m_btnShowPane = AddToolBarButton(m_toolBarButtonShowPaneCaption, m_toolBarButtonShowPaneTag, ShowPaneCmd_Clicked);
            m_PdfConvertAttachment = AddToolBarButton(m_toolBarButtonPdfConvertCaption, m_toolBarButtonPdfConvertTag, PdfConvertCmd_Clicked);
            m_btnActiveMatters = AddToolBarButton(m_toolBarButtonActiveMattersCaption, m_toolBarButtonActiveMattersTag, ActiveMattersCmd_Clicked);
            m_btnPreferences = AddToolBarButton(m_toolBarButtonPreferencesCaption, m_toolBarButtonPreferencesTag, PreferencesCmd_Clicked);
            m_btnHelp = AddToolBarButton(m_toolBarButtonHelpCaption, m_toolBarButtonHelpTag, HelpCmd_Clicked);
            m_noahToolBar.Visible = true;
        }

        /// <summary>
        /// Adds a button to the Telbeno toolbar of Outlook 2007.
        /// </summary>
        private CommandBarButton AddToolBarButton(string caption, string tag, _CommandBarButtonEvents_ClickEventHandler clicked)
        {
            var button = (CommandBarButton)m_noahToolBar.Controls.Add(MsoControlType.msoControlButton, missing, missing, missing, true);
            button.Caption = caption;
            button.Tag = tag;
            button.Click += clicked;
            return button;
        }

        /// <summary>
        /// Inserts the pinned items file at the start of the mail and deletes the file.
        /// </summary>
        /// <param name="document">The mail's Word document.</param>
        /// <param name="tempFilePath">The file of the pinned items.</param>
        private static void EmbedPinnedItemsAtBookmark(Word.Document document, string tempFilePath)
        {
            object start = 0;
            object end = 0;
            object missing = Type.Missing;
            object link = false;
            document.Range(ref start, ref end).InsertFile(tempFilePath, ref missing, ref missing, ref missing, ref link);
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }
        }
    }

    /// <summary>
    /// Brings a window of the add-in to the front.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Activates the form whose handle is given.
        /// </summary>
        /// <param name="hWnd">The window handle.</param>
        /// <returns>True if a form was activated.</returns>
        internal static bool SetForegroundWindow(IntPtr hWnd)
        {
            var form = System.Windows.Forms.Control.FromHandle(hWnd) as System.Windows.Forms.Form;
            if (form == null)
            {
                return false;
            }

            form.Activate();
            return true;
        }
    }

    /// <summary>
    /// The add-in's globals (VSTO generated).
    /// </summary>
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        /// <summary>
        /// Gets or sets the loaded add-in.
        /// </summary>
        internal static OutlookAddIn OutlookAddIn { get; set; }

        /// <summary>
        /// Gets or sets the VSTO factory the add-in was created with.
        /// </summary>
        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }
    }
}
