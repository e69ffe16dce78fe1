/*
 * Implements the Outlook side of the add-in as a partial VSTO add-in class. The host first calls
 * Initialize and FinishInitialization. CreateRibbonExtensibilityObject then builds the ribbon and
 * starts a load timer, and ThisAddInStartup sets up logging, UI-thread synchronization, the window
 * manager, task panes and event handlers before the timer is stopped. After that, Outlook events
 * reach the handlers here (selection changes, new inspectors, reply and forward actions, item
 * send, attachment updates), which update per-window wrapper state such as the background-pressed
 * flag and then invalidate ribbon controls so their callbacks are queried again. The handlers
 * share the m_IsPinAttached flag, m_currentMailItemEntryId and the explorer and inspector wrapper
 * collections, and most of them release the COM objects they fetch with Marshal.ReleaseComObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Diagnostics.Service;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;
using Telbeno.Zalsatia.Manager;
using Telbeno.Zalsatia.Outlook.Wrappers;
using Telbeno.Zalsatia.Ribbon;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Outlook;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Linq;
using Microsoft.Office.Tools;
using System.Globalization;
using System.IO;
using System.Reflection;
using Dialog = Telbeno.Zalsatia.Dialogs;
using Exception = System.Exception;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Zalsatia.WordRake;
using System.Threading;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Telbeno.Zalsatia.Outlook
{
    using System.Security.Permissions;
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [global::Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObject(0)]
    public sealed partial class OutlookAddIn : global::Microsoft.Office.Tools.Outlook.OutlookAddInBase, IClient
    {
        /// <summary>
        /// Get Tool Document of Word Rake doc in agnostic manner
        /// </summary>
        /// <param name="doc">Word Document whose Tool document is requested</param>
        /// <returns>Currently always null</returns>

        public Microsoft.Office.Tools.Word.Document GetToolDocument(Microsoft.Office.Interop.Word.Document doc)
        {
            // Returns null from inside the try block whatever document is passed, so callers
            // always get null; the catch only logs.
            try
            {
                return null;
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
                return null;
            }

        }

        /// <summary>
        /// To facilitate outhouse manager to get all mail dictionary
        /// </summary>
        public Dictionary<string, MailItem> DictionaryOfMailItems
        {
            // Hands out the live dictionary field itself, not a copy, so callers that add or
            // remove entries change the add-in's own map of mail items.
            get
            {
                return this._dictionaryOfMailItems;
            }
        }

        /// <summary>
        /// Shared flag that MailItem_Action and MailItem_Forward set to true; FindParentMessage
        /// returns straight away while it is true.
        /// </summary>
        public bool IsPinAttached
        {
            get
            {
                return this.m_IsPinAttached;
            }
            set
            {
                this.m_IsPinAttached = value;
            }
        }

        /// <summary>
        /// To decide if TelbenoLink needs to skip
        /// </summary>
        public bool skipTelbenoLink
        {
            // Set by ApplicationItemSend from the first target attribute found in a mail's HTML
            // body; when true, that handler removes all links from the Word editor document before
            // the item is sent.
            get { return _skipTelbenoLink; }
            set { _skipTelbenoLink = value; }
        }


        /// <summary>
        /// Field to track Inspectors During Compose mode
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public List<Microsoft.Office.Interop.Outlook.MailItem> ComposeModeMails
        {
            // Exposes the backing list itself, so callers mutate the shared collection of
            // compose-mode mails directly.
            get { return _composeModeMails; }
        }


        /// <summary>
        /// To facilitate Toolbar to Offline manager, act as CallBack
        /// </summary>
        public Action<string> NavigateDelegateToolBar
        {
            get
            {
                return this._navigateDelegateToolBar;
            }
            set
            {
                this._navigateDelegateToolBar = value;
            }
        }

        /// <summary>
        /// Collection of all Explorer wrappers
        /// </summary>
        public Collection<ExplorerWrapper> ExplorerWrappers
        {
            // Live collection; the selection handler and IsPdfExistInMail find a wrapper in it by
            // comparing each wrapper's Explorer with Application.ActiveExplorer() by reference.
            get { return this._explorerWrappers; }
        }


        /// <summary>
        /// Collection of all Inspector wrappers
        /// </summary>
        public Collection<InspectorWrapper> InspectorWrappers
        {
            // Live collection that OnNewInspector adds to and wrapper_OnInspectorWrapperClosing
            // removes from, one wrapper per inspector.
            get { return this._inspectorWrappers; }
        }

        /// <summary>
        /// To provide version to LMO
        /// </summary>
        public string Version
        {
            // Holds only the major part of the Outlook version string, computed in
            // ThisAddInStartup; it stays unset if startup returned at the configuration-folder
            // check.
            get { return this.m_version; }
        }

        /// <summary>
        /// To provide Appplication Type to LMO
        /// </summary>
        public OfficeAppType AppType
        {
            get { return OfficeAppType.Outlook; }
        }

        /// <summary>
        /// Unlike Version, returns the full, untruncated version string straight from the running
        /// Outlook application each time it is read.
        /// </summary>
        public string OfficeVersion => Globals.OutlookAddIn.Application.Version;

        /// <summary>
        /// To instantiate the ribbon
        /// </summary>
        /// <returns></returns>
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // Creates the ribbon object for the host and stores it in both m_ribbonUI and Ribbon.
            // It returns null when Globals.OutlookAddIn isn't set yet or when anything throws; the
            // exception is logged.
            try
            {
                //starting counter here as we need to track maximum time taken for loading. 
                //time taken for loading add-ins is the one that happens first.
                if (_sWatch == null)
                {
                   // The null guard means only the first call starts the timer, so a repeated call
                   // can't reset the load time that ThisAddInStartup later stops and reports.
                   _sWatch = Stopwatch.StartNew();
                }

                if (Globals.OutlookAddIn == null)
                    return null;

                // The ribbon gets the full version string here, while the static
                // OutlookRibbon.Version is later given only the truncated major version in
                // ThisAddInStartup.
                m_ribbonUI = new OutlookRibbon(Globals.OutlookAddIn.Application.Version);
                this.Ribbon = m_ribbonUI;
                return this.m_ribbonUI;
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
                return null;
            }
        }

        /// <summary>
        /// Startup handler. It sets up logging first so every later step can trace, and creates a
        /// per-load id shared with AbstractRibbon. It captures the UI-thread dispatcher and
        /// synchronization context. Only if a configuration folder path is set does it go on to
        /// record the version and hook up the window manager, task panes, ribbon, event handlers
        /// and window hook. Only NullReferenceException and COMException are caught and logged; any
        /// other exception leaves the method. The early return for a missing folder path exits the
        /// whole method, so in that case the load time is neither stopped nor reported.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "addinProcess")]
        private void ThisAddInStartup(object sender, System.EventArgs e)
        {
            try
            {
                // Setup Logging services                
                this.SetupLogging();

                

                // A new GUID per load identifies this add-in instance; AbstractRibbon receives the
                // same value, and InitialiseCustomTaskPanes passes it on to the window manager.
                this.m_myId = Guid.NewGuid().ToString();
                AbstractRibbon.m_myId = m_myId;

                // Getting hold of the dispatcher and synchronization context to be used by the basewindow class
                // for for thread-safe calls to UI-thread
                UIThreadSynchronization.Dispatcher = Dispatcher.CurrentDispatcher;
                // This check only writes a log line; startup continues either way.
                if (UIThreadSynchronization.Dispatcher == null)
                {
                    AddInTrace.WriteInfo("In ThisAddIn_Startup(), current dispatcher is null");
                }
                UIThreadSynchronization.Context = SynchronizationContext.Current;

                // When the startup thread has no synchronization context, a new
                // DispatcherSynchronizationContext is stored instead, so code that posts to the UI
                // thread still has a context to use.
                if (UIThreadSynchronization.Context == null)
                {
                    UIThreadSynchronization.Context = new DispatcherSynchronizationContext();
                    AddInTrace.WriteInfo("In ThisAddIn_Startup(), current synchronization context is null, " +
                        "using new DispatcherSynchronizationContext()");
                }

                // Without a configured folder path the method returns here, and none of the
                // remaining setup happens: no version, window manager, task panes, event handlers
                // or hook.
                if (string.IsNullOrWhiteSpace(
                    TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath))
                {
                    return;
                }

                // Keeps the text before the first dot, e.g. a version string "AA.B.C" becomes
                // "AA"; a version string without any dot leaves Version empty.
                this.m_version = (Application.Version.Contains(".")) ? Application.Version.Substring(0,
                    Application.Version.IndexOf(".", StringComparison.CurrentCulture)) : string.Empty;

                // Only assigns the application when it wasn't set earlier, so an existing
                // reference is kept.
                if (m_OutlookApp == null)
                {
                    this.m_OutlookApp = Globals.OutlookAddIn.Application;
                }

                // Make the client manage the current window.
                this.Manager = OfficeWindowManager.Current;
                // Task pane initialization runs on a thread-pool task, so it may still be running
                // while the ribbon, event handlers and hook below are set up; nothing here waits
                // for it.
                Task.Factory.StartNew(() => InitialiseCustomTaskPanes());
                // OutlookRibbon.Version gets the truncated major version computed above, so this
                // line has to stay after that computation.
                OutlookRibbon.Version = this.Version;

                // Notify the manager of the application's ribbon.
                this.Manager.Ribbon = this.Ribbon;

                // Event handlers and the window hook are installed last, after the manager and
                // ribbon are known; ThisAddInShutdown clears the same hook.
                this.SetApplicationEventHandlers();
                this.winHook.SetHook();

                // Trace AddIn Information
                AddInTrace.WriteInfo("Outlook Add-in is loaded");
            }
            catch (NullReferenceException ex)
            {
                AddInTrace.WriteException(ex);
            }
            catch (COMException ex)
            {
                AddInTrace.WriteException(ex);
            }

            // Reached after the try block completes or after a caught exception. The stopwatch
            // started in CreateRibbonExtensibilityObject is stopped here, so the elapsed time
            // spans ribbon creation through startup.
            if (_sWatch != null)
            {
                _sWatch.Stop();

                //if performance dialog needs to be displayed, post that data
                //also write the time to output in case logging has been enabled.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ShowPerformanceDialog").ToBool())
                {
                    // Written only when the ShowPerformanceDialog configuration value converts to
                    // true; the elapsed time is given in seconds.
                    AddInTrace.WritePerformanceInfo("Total time taken by LMO to load: " + _sWatch.Elapsed.TotalSeconds);
                }
            }

        }

        /// <summary>
        /// Passes the task pane collection, this add-in and the per-load id to the window manager;
        /// ThisAddInStartup calls this from a background task.
        /// </summary>
        private void InitialiseCustomTaskPanes()
        {
            OfficeWindowManager.Current.Init(CustomTaskPanes, this, m_myId);
        }

        /// <summary>
        /// The main log file is set up once, because of the guard on _objStream. The optional
        /// second listener further down has no such guard, so each call adds another listener while
        /// its flag is on.
        /// </summary>
        private void SetupLogging()
        {
			if (_objStream == null)
            {
                string traceLevel = CommonFunctions.GetConfigValue("TraceLevel");

                // A missing or empty TraceLevel setting leaves AddInTrace at whatever level it
                // already has.
                if (traceLevel != null && traceLevel.Length > 0)
                {
                    AddInTrace.AddInTraceLevel = traceLevel;
                }

                // Opened in append mode, so each session adds to the same log file in the user's
                // log folder. The stream is kept in _objStream and disposed in ThisAddInShutdown.
                this._objStream =
                    new System.IO.FileStream(
                        TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderLogPath + "OutlookLog.txt",
                        FileMode.Append, FileAccess.Write);

                TextWriterTraceListener txtWriter = new System.Diagnostics.TextWriterTraceListener(this._objStream);
                Trace.Listeners.Add(txtWriter);

                // AutoFlush makes every trace write reach the file immediately instead of waiting
                // in a buffer.
                Trace.AutoFlush = true;

                AddInTrace.WriteInfo("Outlook Add-in Version " + Assembly.GetExecutingAssembly().GetName().Version +
                    " loaded.");
            }

            // Convert.ToBoolean returns false for a null setting and throws FormatException for
            // text other than true or false; nothing in this method catches that.
            if (Convert.ToBoolean(CommonFunctions.GetConfigValue("PostSharpLoggingOn")))
            {
                string postsharpLoggingLevel = CommonFunctions.GetConfigValue("PostSharpLoggingLevel");
                TextWriterTraceListener postsharpTraceListener = new TextWriterTraceListener(TelbenoConfiguration.
                    TelbenoConfigurationInstance.TelbenoUserFolderLogPath + "OutlookPostSharpLog.txt");
                // The EventTypeFilter only passes events allowed by the SourceLevels parsed from
                // the configured level, so this second file gets a filtered subset of the trace
                // output.
                postsharpTraceListener.Filter = new EventTypeFilter(CommonFunctions.ParseSourceLevel(postsharpLoggingLevel));
                Trace.Listeners.Add(postsharpTraceListener);
                Trace.AutoFlush = true;
            }
        }

        /// <summary>
        /// Starts the PDF helper executable from PDFManager.InstallLocation to open the given file.
        /// A null argument returns without doing anything; any other object is turned into text
        /// with ToString. The name is wrapped in double quotes after a fixed option, so a path with
        /// spaces stays one argument: "a b.pdf" becomes the argument text -o1 "a b.pdf". Any
        /// failure to start is logged, not thrown.
        /// </summary>
        [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes")]
        public static void StartPDF(Object ObjFileName)
        {
            try
            {
                if (ObjFileName == null)
                {
                    return;
                }
                var cFileName = ObjFileName.ToString();
                var start = new ProcessStartInfo();
                start.FileName = PDFManager.InstallLocation + "NPDFAssist.exe";
                start.Arguments = "-o1 " + "\"" + cFileName + "\"";

                // The using block disposes the returned Process handle right away; it does not
                // wait for the helper to exit, and a null return from Process.Start is harmless
                // here.
                using (var pRocESs = Process.Start(start))
                {
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

        }

        /// <summary>
        /// Runs when the active explorer's selection changes. It invalidates the ribbon, finds the
        /// wrapper for the active explorer and ignores selections in the Outbox. For a selected
        /// mail item it compares the EntryID with the last one seen in m_currentMailItemEntryId. A
        /// changed id copies the background state from a matching inspector wrapper, if there is
        /// one. An unchanged id releases objects and returns, and the very first id is just
        /// remembered. With nothing selected, the wrapper's background flag is cleared. Any
        /// exception is logged and swallowed.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2001:AvoidCallingProblematicMethods",
            MessageId = "System.GC.Collect")]
        public void OnActiveExplorerSelectionChange()
        {
            try
            {
                CommandBarButton button = null;
                Explorer newExplorer = Application.ActiveExplorer();
                // Matches by reference between each wrapper's Explorer and the object just
                // returned by ActiveExplorer; when no wrapper matches, only the ribbon
                // invalidation and the explorer release below happen.
                ExplorerWrapper explorerWrapper = ExplorerWrappers.FirstOrDefault(explorer => explorer.Explorer == newExplorer);
               
                if(m_ribbonUI.Ribbon != null)
                {
                   m_ribbonUI.Ribbon.Invalidate();
                }

                if (explorerWrapper != null)
                {
                    MAPIFolder mailfolder= explorerWrapper.Explorer.CurrentFolder;
                    // The default Outbox is looked up through the MAPI namespace on every
                    // selection change and compared by EntryID with the explorer's current folder.
                    MAPIFolder outboxFolder = Application.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderOutbox);

                    bool isInOutbox = mailfolder.EntryID == outboxFolder.EntryID;
                   
                    Marshal.ReleaseComObject(outboxFolder);

                    // To address LMO-6801 - Error on send in LMO Outlook rename dialog with summarisation enabled
                    if (isInOutbox)
                        return;
                    // Only the first selected item is examined (Outlook collections start at 1),
                    // so with several items selected the rest are ignored.
                    if (explorerWrapper.Explorer.Selection.Count > 0)
                    {
                        object selection = (explorerWrapper.Explorer.Selection[1]);

                        Microsoft.Office.Interop.Outlook.MailItem mailItem = selection as Microsoft.Office.Interop.Outlook.MailItem;
                        if (mailItem != null)
                        {
                            #region for LMO-4533
                            IsPdfExistInMail();
                            #endregion

                            // m_currentMailItemEntryId remembers the last selected mail across
                            // calls. Three cases follow: an empty value (first mail seen) just
                            // stores the id; a different id updates it and syncs the background
                            // state; the same id releases objects and returns without the forced
                            // collection below.
                            if (!String.IsNullOrEmpty(m_currentMailItemEntryId))
                            {
                                if (m_currentMailItemEntryId != mailItem.EntryID)
                                {
                                    m_currentMailItemEntryId = mailItem.EntryID;

                                    try
                                    {
                                        // An inspector wrapper with the same EntryID means the
                                        // mail is also open in its own window, and its
                                        // background-pressed state is copied to the explorer
                                        // wrapper.
                                        if (InspectorWrappers != null && InspectorWrappers.Count > 0)
                                        {
                                            // Checking explorer is in read mode or compose mode . If explorer is in
                                            // compose mode toggle background should be false.
                                            InspectorWrapper inspectorWrapper =
                                                InspectorWrappers.FirstOrDefault(
                                                    entryid => entryid.EntryId == m_currentMailItemEntryId);
                                            if (inspectorWrapper != null)
                                            {
                                                explorerWrapper.IsBackgroundPressed =
                                                    inspectorWrapper.IsBackgroundPressed;

                                                // A mail whose Sent property is false always gets
                                                // the background flag cleared, overriding the value
                                                // just copied.
                                                if (mailItem.Sent == false)
                                                {
                                                    explorerWrapper.IsBackgroundPressed = false;
                                                }

                                                if (m_ribbonUI != null && m_ribbonUI.Ribbon != null)
                                                    m_ribbonUI.Ribbon.Invalidate();

                                                ReleaseObjects(ref newExplorer, ref mailItem);

                                                return;
                                            }
                                        }
                                    }
                                    catch (COMException exp)
                                    {
                                        AddInTrace.WriteException(exp);
                                    }

                                    // Reached when no inspector wrapper matches the new id, or
                                    // after a logged COM error: the explorer's background flag is
                                    // reset and the ribbon refreshed.
                                    UntoggleBackgroundButtonOn2007(button, explorerWrapper);
                                }
                                else
                                {
                                    selection = null;

                                    ReleaseObjects(ref newExplorer, ref mailItem);

                                    return;
                                }
                            }
                            else
                            {
                                m_currentMailItemEntryId = mailItem.EntryID;
                            }

                            // selection and mailItem refer to the same object, so this one release
                            // covers both. The two collect-and-finalize rounds that follow clean
                            // up the remaining runtime wrappers.
                            Marshal.ReleaseComObject(selection);
                            selection = null;
                            mailItem = null;

                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                        else
                        {
                            Marshal.ReleaseComObject(selection);
                            selection = null;

                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                    }
                    else
                    {
                        // With an empty selection, the background toggle is cleared so it doesn't
                        // stay pressed for a mail that is no longer selected.
                        explorerWrapper.IsBackgroundPressed = false;
                    }

                }
                // Reached on every path that doesn't return early; the early returns release the
                // explorer through ReleaseObjects instead.
                Marshal.ReleaseComObject(newExplorer);
                newExplorer = null;

                if (null != button)
                {
                    if (Marshal.IsComObject(button))
                    {
                        Marshal.ReleaseComObject(button);
                        button = null;
                    }
                }
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }


        }

        /// <summary>
        /// Clears the background-pressed flag on the given explorer wrapper and refreshes the whole
        /// ribbon. A null wrapper makes this a no-op, and errors are only logged.
        /// </summary>
        private void UntoggleBackgroundButtonOn2007(_CommandBarButton button, ExplorerWrapper ExplorerWrapper)
        {
            try
            {
                if (ExplorerWrapper != null)
                {
                    ExplorerWrapper.IsBackgroundPressed = false;

                    if (m_ribbonUI != null && m_ribbonUI.Ribbon != null)
                        m_ribbonUI.Ribbon.Invalidate();

                }
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Releases the mail item and the explorer, then sets both caller variables to null through
        /// the ref parameters so the caller can't reuse the released objects. Two
        /// collect-and-finalize rounds follow. Any exception is logged.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2001:AvoidCallingProblematicMethods",
            MessageId = "System.GC.Collect")]
        private static void ReleaseObjects(ref Explorer newExplorer,
                                           ref Microsoft.Office.Interop.Outlook.MailItem mailItem)
        {
            try
            {
                Marshal.ReleaseComObject(mailItem);

                if (newExplorer != null)
                {
                    Marshal.ReleaseComObject(newExplorer);
                    newExplorer = null;
                }

                mailItem = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Wraps each new inspector, subscribes to its closing and first-activation events, and
        /// adds the wrapper to InspectorWrappers first, so later handlers can find it. A wrapper
        /// without a mail item triggers a full ribbon refresh. When Outlook has no active explorer,
        /// VerifyInspectorWrapperForTelbenoLinks is also called right away with a new
        /// InspectorEventArgs for this wrapper.
        /// </summary>
        private void OnNewInspector(Inspector inspector)
        {
            try
            {
                InspectorWrapper inspectorWrapper = new InspectorWrapper(inspector);                
                inspectorWrapper.OnInspectorWrapperClosing += wrapper_OnInspectorWrapperClosing;
                inspectorWrapper.OnFirstActivate += VerifyInspectorWrapperForTelbenoLinks;

                InspectorWrappers.Add(inspectorWrapper);

                if(inspectorWrapper.MailItem == null)
                {
                    this.Ribbon.Invalidate();
                }

                if (Application.ActiveExplorer() == null)
                {
                    VerifyInspectorWrapperForTelbenoLinks(null, new InspectorEventArgs(inspectorWrapper));
                }
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Recomputes OutlookRibbon.IsConvertAttachmentsVisible from all attachments of the mail
        /// that owns the updated attachment. The flag ends true as soon as one file name has a .pdf
        /// extension in any letter case, and false otherwise. Attachments without a file name are
        /// skipped. A parent that isn't a MailItem leaves the flag untouched. A null argument
        /// throws inside the try and is only logged.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public void OutlookAddIn_AttachmentUpdated(Microsoft.Office.Interop.Outlook.Attachment Attachment)
        {
            try
            {
                if (Attachment.Parent != null && Attachment.Parent is MailItem)
                {
                    MailItem mailitem = Attachment.Parent as MailItem;
                    Attachments attachments = mailitem.Attachments;

                    OutlookRibbon.IsConvertAttachmentsVisible = false;
                    for (int attcount = 1; attcount <= attachments.Count; attcount++)
                    {
                        string fileName = attachments[attcount].FileName;
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // Example: "Report.Pdf" gives ".Pdf", upper-cased to ".PDF", so it
                            // matches; "notes.pdf.txt" gives ".TXT" and doesn't.
                            if ((Path.GetExtension(fileName).ToUpper(CultureInfo.CurrentCulture) == ".PDF"))
                            {
                                OutlookRibbon.IsConvertAttachmentsVisible = true;
                                break;
                            }

                            OutlookRibbon.IsConvertAttachmentsVisible = false;
                        }
                    }
                    // Invalidating the ribbon makes the host query the control callbacks again
                    // after the flag has changed.
                    m_ribbonUI.Ribbon.Invalidate();
                    Marshal.ReleaseComObject(attachments);
                    attachments = null;
                    Marshal.ReleaseComObject(mailitem);
                    mailitem = null;
                }
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Drops a closing inspector's wrapper from the shared collection and invalidates only
        /// three named ribbon controls rather than the whole ribbon. A sender that isn't an
        /// InspectorWrapper throws InvalidCastException, which is logged.
        /// </summary>
        private void wrapper_OnInspectorWrapperClosing(object sender, EventArgs e)
        {
            try
            {
                Globals.OutlookAddIn.InspectorWrappers.Remove((InspectorWrapper)sender);
                Globals.OutlookAddIn.Ribbon.Invalidate("btnAnalyze");
                Globals.OutlookAddIn.Ribbon.Invalidate("btnShowPane");
                Globals.OutlookAddIn.Ribbon.Invalidate("txtSearch");
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Handles a reply-type action on a mail item. A response that isn't a MailItem, or one
        /// without an inspector, returns at once with cancel false. Otherwise FindParentMessage
        /// runs first, while m_IsPinAttached may still be false. Then all links are removed from
        /// the inspector's Word document, the flag is set, and the matching inspector wrapper's
        /// background flag is cleared. The finally block releases the item, inspector and document.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        public void MailItem_Action(Object response, ref Boolean cancel)
        {
            // cancel is set to false first, so every exit path lets Outlook carry on with the
            // action.
            cancel = false;

            Inspector objInspector = null;
            Microsoft.Office.Interop.Outlook.MailItem objParent = response as Microsoft.Office.Interop.Outlook.MailItem;

            if (objParent != null) objInspector = objParent.GetInspector;
            if (objInspector == null) return;

            //check if a ConversationIndex is present in the mail which is being replied
            FindParentMessage(objParent);

            // WordEditor is read before the try block, so a COM error here reaches the caller
            // instead of being logged.
            Microsoft.Office.Interop.Word.Document wordDocument = objInspector.WordEditor;
            try
            {
                // Without a Word editor the locals are set to null, so the finally block finds
                // nothing to release on this path.
                if (null == wordDocument)
                {
                    if (objParent != null && Marshal.IsComObject(objParent))
                    {
                        objParent = null;
                    }

                    if (objInspector != null && Marshal.IsComObject(objInspector))
                    {
                        objInspector = null;
                    }

                    return;
                }
                //remove any existing TelbenoLinks
                TelbenoLinkManager.RemoveAllTelbenoLinks(wordDocument);
                m_IsPinAttached = true;               

                if (m_ribbonUI != null && m_ribbonUI.Ribbon != null)
                {
                    if (objParent != null)
                    {
                        // Matches wrappers by reference equality with the response item.
                        InspectorWrapper inspectorWrapper = InspectorWrappers.FirstOrDefault(wrapper => wrapper.MailItem == objParent);

                        if (inspectorWrapper != null)
                        {
                            inspectorWrapper.IsBackgroundPressed = false;
                        }
                    }

                    // Only btnAnalyze is invalidated, so only that control's callbacks are queried
                    // again.
                    m_ribbonUI.Ribbon.InvalidateControl("btnAnalyze");
                }
            }

            catch (COMException exp)
            {
                AddInTrace.WriteException(exp);
            }

            finally
            {
                if (objParent != null)
                {
                    Marshal.ReleaseComObject(objParent);
                }

                if (objInspector != null)
                {
                    Marshal.ReleaseComObject(objInspector);
                }

                if (wordDocument != null)
                {
                    Marshal.ReleaseComObject(wordDocument);
                }
            }
        }

        /// <summary>
        /// Forward counterpart of MailItem_Action. The response is cast directly, so a non-mail
        /// object throws InvalidCastException here, outside any try block. After removing links and
        /// setting m_IsPinAttached, it deletes the custom ID property from the item when
        /// CheckForLNOutlookID reports a value. It then clears the matching wrapper's background
        /// flag and refreshes btnAnalyze.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
        public void MailItem_Forward(Object response, ref Boolean cancel)
        {
            MailItem objParent = (MailItem)response;
            cancel = false;

            Inspector objInspector = null;
            if (objParent != null) objInspector = objParent.GetInspector;
            // No inspector means nothing else happens; cancel is already false.
            if (objInspector == null) return;

            //check if a ConversationIndex is present in the mail which is being replied
            FindParentMessage(objParent);

            Microsoft.Office.Interop.Word.Document wordDocument = objInspector.WordEditor;
            if (null == wordDocument)
            {
                return;
            }

            //remove any existing TelbenoLinks
            TelbenoLinkManager.RemoveAllTelbenoLinks(wordDocument);
            // The flag is set only after FindParentMessage above has run, because
            // FindParentMessage does nothing once the flag is true.
            m_IsPinAttached = true;
            try
            {
                if (objParent != null)
                {
                    Microsoft.Office.Interop.Outlook.PropertyAccessor pa = objParent.PropertyAccessor;
                    string str_LNOutlookID = CheckForLNOutlookID(pa);

                    // A null or empty value means no ID. The one fixed numeric string is treated
                    // as no ID as well, the same test used in GuidExists, SendMailFullText and
                    // SendMailAppendText.
                    if (!string.IsNullOrEmpty(str_LNOutlookID) && str_LNOutlookID != "-2147221233")
                    {
                        pa.DeleteProperty("http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID");
                    }

                    Marshal.ReleaseComObject(pa);

                    if (m_ribbonUI != null && m_ribbonUI.Ribbon != null)
                    {
                        if (objParent != null)
                        {
                            InspectorWrapper inspectorWrapper = InspectorWrappers.FirstOrDefault(wrapper => wrapper.MailItem == objParent);

                            if (inspectorWrapper != null)
                            {
                                inspectorWrapper.IsBackgroundPressed = false;
                            }
                        }

                        m_ribbonUI.Ribbon.InvalidateControl("btnAnalyze");
                    }
                }
            }


            catch (SystemException exp)
            {
                AddInTrace.WriteException(exp);
            }
            finally
            {
                if (objParent != null)
                {
                    Marshal.ReleaseComObject(objParent);
                }

                if (objInspector != null)
                {
                    Marshal.ReleaseComObject(objInspector);
                }

                if (wordDocument != null)
                {
                    Marshal.ReleaseComObject(wordDocument);
                }
            }
        }

        /// <summary>
        /// Reports whether the inspector's current item carries the custom ID property. It first
        /// calls AbstractRibbon.removeGUIDfromUserProperties on the item, then reads the property
        /// with CheckForLNOutlookID; a null or empty value, or the fixed numeric string, counts as
        /// absent. CurrentItem is cast directly to MailItem, so any other item type throws
        /// InvalidCastException to the caller. The property accessor and the item are released
        /// before either return.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        private static bool GuidExists(Microsoft.Office.Interop.Outlook.Inspector parentInspector)
        {
            Microsoft.Office.Interop.Outlook.MailItem objParent = (MailItem)parentInspector.CurrentItem;

            if (objParent != null)
            {
                ///for LMO-5553
                AbstractRibbon.removeGUIDfromUserProperties(objParent);

                //if inspector's object has a Guid then there is awindow associated with it. so open that or create a new one
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = objParent.PropertyAccessor;
                string str_LNOutlookID = CheckForLNOutlookID(pa);

                if (!(string.IsNullOrEmpty(str_LNOutlookID)) && str_LNOutlookID != "-2147221233")
                {
                    Marshal.ReleaseComObject(pa);
                    Marshal.ReleaseComObject(objParent);
                    objParent = null;
                    return true;
                }
                Marshal.ReleaseComObject(pa);
                Marshal.ReleaseComObject(objParent);
                objParent = null;
            }
            return false;
        }


        /// <summary>
        /// Parses refreshXml and returns the root element's text only when the root's name equals
        /// tag; otherwise, or when parsing fails, it returns an empty string. Example:
        /// "&lt;link&gt;abc&lt;/link&gt;" with tag "link" gives "abc", and with tag "url" gives "".
        /// XmlException derives from SystemException, so malformed XML is logged and yields the
        /// empty string.
        /// </summary>
        private static string ExtractLink(string refreshXml, string tag)
        {
            string str = String.Empty;
            try
            {
                XElement xelement = XElement.Parse(refreshXml);

                if (xelement != null && xelement.Name == tag)
                {
                    str = xelement.Value;
                }
            }
            catch (SystemException ex)
            {
                AddInTrace.WriteException(ex);
            }
            return str;
        }

        /// <summary>
        /// Only acts when the parent mail has an inspector and GuidExists reports the custom ID. It
        /// then reads the ID again and parses it as a GUID, and returns if the result is the empty
        /// GUID. new Guid throws FormatException for text that isn't a GUID, and this method has no
        /// catch for it.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "restart")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        [SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes")]
        public void SendMailFullText(Microsoft.Office.Interop.Outlook._MailItem objParent, Microsoft.Office.Interop.Outlook._MailItem obj)
        {
            if (objParent == null || obj == null) return;

            Inspector objInspector = objParent.GetInspector;
            //if the guid exists
            if (objInspector != null)
            {
                if (GuidExists(objInspector))
                {
                    Guid parentLinksFinderId = new Guid();
                    if (objParent != null)
                    {
                        PropertyAccessor pa = objParent.PropertyAccessor;
                        string str_LNOutlookID = CheckForLNOutlookID(pa);

                        if (!(string.IsNullOrEmpty(str_LNOutlookID)) && str_LNOutlookID != "-2147221233")
                        {
                            string outlookLinksIdStr = pa.GetProperty("http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID");
                            parentLinksFinderId = new Guid(outlookLinksIdStr);
                        }
                        Marshal.ReleaseComObject(pa);
                        pa = null;
                    }

                    if (parentLinksFinderId == new Guid())
                        return;
                }
                Marshal.ReleaseComObject(objInspector);
                objInspector = null;
            }

            return;
        }

        /// <summary>
        /// Decides whether a send may go ahead while a pinned-item attachment is still in progress.
        /// It acts only when the progress form is visible and m_PinnedItemDocAttachmentInProgress
        /// is true. The SendForm dialog is created on first use and reused afterwards; if it is
        /// already showing, the method returns so a second modal dialog isn't opened. OK cancels
        /// the attachment task and lets the send continue. Cancel sets cancel to true and stops the
        /// send. Any other result changes nothing.
        /// </summary>
        private void MailItemSend(ref bool cancel)
        {
            try
            {
                // If the progress form isn't showing, nothing is done and cancel keeps its
                // incoming value.
                if (this._mailAttachmentProgress.Visible == false)
                    return;


                if (m_PinnedItemDocAttachmentInProgress)
                {
                    if (this._sendFormOption != null)
                    {
                        if (this._sendFormOption.Visible)
                            return;
                        switch (this._sendFormOption.ShowDialog())
                        {
                            case DialogResult.OK:
                                {
                                    this._mailAttachmentProgress.CancelTask();
                                    break;
                                }
                            case DialogResult.Cancel:
                                {
                                    cancel = true;
                                    break;
                                }

                        }
                    }
                    else
                    {
                        this._sendFormOption = new Dialog.SendForm();
                        switch (this._sendFormOption.ShowDialog())
                        {
                            case DialogResult.OK:
                                {
                                    this._mailAttachmentProgress.CancelTask();
                                    break;
                                }
                            case DialogResult.Cancel:
                                {
                                    cancel = true;
                                    break;
                                }

                        }
                    }

                }
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// On close, marks the attachment progress form as cancelled, cancels its task and closes
        /// the form. cancel is never changed here, so this method never stops the close.
        /// </summary>
        private void MailItemClose(ref bool cancel)
        {
            try
            {
                if (_mailAttachmentProgress != null)
                {
                    _mailAttachmentProgress.CancelOperation = true;
                    _mailAttachmentProgress.CancelTask();
                    _mailAttachmentProgress.Close();
                }


            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Reads the child item's Word document and, when there is one, checks whether the parent
        /// carries the custom ID and parses it as a GUID. An empty GUID ends the method before the
        /// child is shown; otherwise the child item is displayed with Display, and its inspector
        /// and document are released. A missing Word document skips the parent check and goes
        /// straight to Display.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public void SendMailAppendText(Microsoft.Office.Interop.Outlook._MailItem objParent, Microsoft.Office.Interop.Outlook._MailItem obj)
        {
            if (objParent == null || obj == null) return;

            Inspector childEditor = obj.GetInspector;
            Microsoft.Office.Interop.Word.Document childDoc = childEditor.WordEditor as Microsoft.Office.Interop.Word.Document;

            if (childDoc != null)
            {
                //if the guid exists
                Inspector parentInspector = objParent.GetInspector;
                if (GuidExists(parentInspector))
                {
                    Guid parentLinksFinderId = new Guid();
                    if (objParent != null)
                    {
                        Microsoft.Office.Interop.Outlook.PropertyAccessor pa = objParent.PropertyAccessor;
                        string str_LNOutlookID = CheckForLNOutlookID(pa);
                        if (!string.IsNullOrEmpty(str_LNOutlookID) && str_LNOutlookID != "-2147221233")
                        {
                            string outlookLinksIdStr = pa.GetProperty("http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID");
                            // The property must hold GUID text; new Guid throws FormatException
                            // for anything else, and this method has no catch, so the exception
                            // reaches the caller.
                            parentLinksFinderId = new Guid(outlookLinksIdStr);
                        }
                        Marshal.ReleaseComObject(pa);
                    }


                    if (parentLinksFinderId == new Guid())
                        return;
                }

                Marshal.ReleaseComObject(parentInspector);
                parentInspector = null;
            }

            obj.Display(System.Type.Missing);

            if (childEditor != null)
            {
                Marshal.ReleaseComObject(childEditor);
                childEditor = null;
            }

            if (childDoc != null)
            {
                Marshal.ReleaseComObject(childDoc);
                childDoc = null;
            }
        }

        /// <summary>
        /// Turns a Word colour into a System.Drawing colour name. The enum is formatted as eight
        /// hex digits, and the bytes are read from the right: the lowest byte is red, then green,
        /// then blue, and the top byte is ignored. Example: 0x00FF8040 formats as "00FF8040",
        /// giving red 0x40 (64), green 0x80 (128) and blue 0xFF (255). FromArgb with three values
        /// uses alpha 255, and Name on such a colour is its ARGB hex text, here "ff4080ff". Any
        /// failure is logged and returns null.
        /// </summary>
        private static string ConvertColorFormatToString(Microsoft.Office.Interop.Word.WdColor docColor)
        {
            try
            {
                string redGreenBlue = docColor.ToString("X");
                string red = redGreenBlue.Substring(6, 2);
                string green = redGreenBlue.Substring(4, 2);
                string blue = redGreenBlue.Substring(2, 2);

                int redIndex = int.Parse(red, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture);
                int greenIndex = int.Parse(green, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture);
                int blueIndex = int.Parse(blue, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture);
                System.Drawing.Color docColorname = System.Drawing.Color.FromArgb(redIndex, greenIndex, blueIndex);

                return docColorname.Name;
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
                return null;
            }

        }

        /// <summary>
        /// Returns at once while m_IsPinAttached is true. Otherwise it reads ConversationIndex and
        /// cuts the last ten characters into a local, e.g. a 44-character index gives a
        /// 34-character prefix. An index shorter than ten characters makes Substring throw, and the
        /// exception is only logged.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        private void FindParentMessage(Microsoft.Office.Interop.Outlook.MailItem obj)
        {
            try
            {
                if (m_IsPinAttached)
                {
                    return;
                }

                String cIndex = obj.ConversationIndex;
                String tempCIndex = cIndex.Substring(0, cIndex.Length - 10);
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }
       
        public void EnableActiveMatters()
        {
            try
            {
                // Asks the ribbon to query btnActiveMatters again; does nothing while the ribbon
                // object or its Ribbon isn't created yet.
                if (null != m_ribbonUI && m_ribbonUI.Ribbon != null)
                {
                    m_ribbonUI.Ribbon.InvalidateControl("btnActiveMatters");
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// To navigate toolbar to web
        /// </summary>
        /// <param name="uri"></param>
        public static void NavigateCallbackToolBar(string uri)
        {
            // Converts the text to a Uri and delegates to the Uri overload. A null string,
            // malformed text or a failure to start the target all end in this catch and are only
            // logged, so callers never see an exception from this overload.
            try
            {
                NavigateCallbackToolBar(new Uri(uri));
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Opens the URI through Process.Start with the URI text as the file name, so the shell
        /// picks the handler registered for its scheme. A null uri throws ArgumentNullException to
        /// the caller. Only InvalidOperationException is caught and logged here; other start
        /// failures propagate.
        /// </summary>
        public static void NavigateCallbackToolBar(Uri uri)
        {
            if (null == uri)
            {
                throw new ArgumentNullException("uri");
            }

            try
            {
                Process.Start(new ProcessStartInfo(uri.ToString()));
            }
            catch (InvalidOperationException exp)
            {
                AddInTrace.WriteException(exp);
                return;
            }
        }

        /// <summary>
        /// Application-level send handler for mail, meeting and appointment items. It finds the
        /// item's inspector, reaching a meeting's through its associated appointment, and gets the
        /// Word editor document. For mail it updates skipTelbenoLink from the HTML body and removes
        /// links when the flag is set. Outside the VitalLaw adaptation it then asks whether to drop
        /// pending suggestions. Only COMException is caught; the finally block releases every COM
        /// object obtained and runs one collect-and-finalize round.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2001:AvoidCallingProblematicMethods",
            MessageId = "System.GC.Collect")]
        private void ApplicationItemSend(Object item, ref Boolean cancel)
        {
            Inspector objInspector = null;
            MailItem mailItem = item as MailItem;
            AppointmentItem appItem = null;
            MeetingItem meetingItem = null;
            Microsoft.Office.Interop.Word.Document wordDocument = null;
            try
            {
                if (mailItem != null)
                {
                    objInspector = mailItem.GetInspector;
                }
                else
                {
                    meetingItem = item as MeetingItem;
                    if (meetingItem != null)
                    {
                        // GetAssociatedAppointment(false) gets the appointment without adding it
                        // to the calendar.
                        appItem = meetingItem.GetAssociatedAppointment(false);
                        if (appItem != null)
                        {
                            objInspector = appItem.GetInspector;
                        }
                    }
                    else
                    {
                        appItem = item as AppointmentItem;
                        if (appItem != null)
                        {
                            objInspector = appItem.GetInspector;
                        }
                    }
                }

                // Items of other types, or items without an inspector, return here; cancel keeps
                // its incoming value and the send goes ahead.
                if (objInspector == null)
                    return;

                wordDocument = objInspector.WordEditor;
                if (null == wordDocument)
                {
                    return;
                }

                string patternCitation = @"target=\""(.*?)\""";
                // Regex.Match never returns null, so a mail with no target attribute gives an
                // unsuccessful match with an empty Value, and skipTelbenoLink becomes false. match
                // is null only for meeting and appointment items, and then skipTelbenoLink keeps
                // whatever value it had before.
                Match match = mailItem != null ? Regex.Match(mailItem.HTMLBody, patternCitation, RegexOptions.Multiline) : null;
                if (match != null)
                    skipTelbenoLink = match.Value.Contains("LX://TYPE=CIT;") || match.Value.Contains("LX://TYPE=ENT;") ? true : false;

                // LMO-5441 Citation link tag (&lt;a target..........) is getting sent in body 
                // when shortcut link attached in Outlook with LMO added into it.
                if (skipTelbenoLink)
                    TelbenoLinkManager.RemoveAllTelbenoLinks(wordDocument);

                // The prompt appears only when the adaptation is not VitalLaw and
                // WordRakeOutlookManager.Current reports pending suggestions for this inspector.
                // Yes rejects all suggestions and the send continues. No returns and the item is
                // sent with the suggestions left in place. Cancel sets cancel to true and stops
                // the send.
                if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.VitalLaw) &&
                    objInspector != null &&
                    WordRakeOutlookManager.Current.HasPendingSuggestion(objInspector))
                {
                    DialogResult answer = MessageBox.Show(string.Format("Do you want to remove the Rake suggestions?"), "Microsoft Word", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                    if (answer == DialogResult.Yes)
                    {
                        WordRakeOutlookManager.Current.RejectAll();
                    }
                    else if (answer == DialogResult.No)
                    {
                        return;
                    }
                    else if (answer == DialogResult.Cancel)
                    {
                        cancel = true;
                    }

                }
            }
            catch (COMException exp)
            {
                AddInTrace.WriteException(exp);
            }
            finally
            {
                // The finally block also runs after the early returns inside the try, so objects
                // obtained before such a return are still released.
                if (objInspector != null)
                {
                    Marshal.ReleaseComObject(objInspector);
                    objInspector = null;
                }

                if (wordDocument != null)
                {
                    Marshal.ReleaseComObject(wordDocument);
                    wordDocument = null;
                }


                if (mailItem != null)
                {
                    Marshal.ReleaseComObject(mailItem);
                    mailItem = null;
                }

                if (appItem != null && Marshal.IsComObject(appItem))
                {
                    Marshal.ReleaseComObject(appItem);
                    appItem = null;
                }

                if (meetingItem != null && Marshal.IsComObject(meetingItem))
                {
                    Marshal.ReleaseComObject(meetingItem);
                    meetingItem = null;
                }

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Undoes analysis markup for the window tied to the ribbon control's Context, then clears
        /// that window's background-clicked flag. A null control falls back to a new object as the
        /// lookup key, and nothing happens when HaveOfficeWindow returns null.
        /// </summary>
        public void undoMarkup(IRibbonControl ctrl)
        {
            object contextId = new object();

            if (ctrl != null)
            {
                contextId = ctrl.Context;
            }

            IOfficeWindow iOfficeWindow = this.Manager.HaveOfficeWindow(contextId);
            if (iOfficeWindow != null)
            {
                RibbonHelper.ExecuteUndoAnalyze(iOfficeWindow);
                iOfficeWindow.IsBackgroundClicked = false;
            }
        }

        /// <summary>
        /// Returns true only when the user picks Cancel in the prompt; every other path returns
        /// false. The prompt appears only when the manager has a window for the control's context,
        /// Outlook has an active inspector, and WordRakeOutlookManager.Current reports pending
        /// suggestions for it. Yes rejects all suggestions and clears the window's
        /// IsWordRakeClicked flag; No leaves everything as it is.
        /// </summary>
        public bool undoRake(IRibbonControl ctrl)
        {
            object contextId = new object();

            if (ctrl != null)
            {
                contextId = ctrl.Context;
            }

            IOfficeWindow iOfficeWindow = this.Manager.HaveOfficeWindow(contextId);
            if (iOfficeWindow != null)
            {
                // Relies on m_OutlookApp, which ThisAddInStartup sets only after the
                // configuration-folder check passes.
                Inspector inspector = m_OutlookApp.Application.ActiveInspector();
                if (inspector != null)
                {
                    if (WordRakeOutlookManager.Current.HasPendingSuggestion(inspector))
                    {
                        DialogResult answer = MessageBox.Show(string.Format("Do you want to remove the Rake suggestions?"), "Microsoft Word", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                        if (answer == DialogResult.Yes)
                        {
                            WordRakeOutlookManager.Current.RejectAll();
                            iOfficeWindow.IsWordRakeClicked = false;
                            return false;
                        }
                        else if (answer == DialogResult.No)
                        {
                            return false;
                        }
                        else if (answer == DialogResult.Cancel)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }

            return false;
        }

        private string SendFormatted(MailItem mail)
        {
            string formattedBody = null;

            if (!string.IsNullOrEmpty(mail.HTMLBody) && mail.HTMLBody.ToLower().Contains("</body>"))
            {
                var matches = Regex.Matches(mail.HTMLBody, "<img.*?src=[\"'](.+?)[\"'].*?>",
                                            RegexOptions.IgnoreCase);

                // A body with no img tags gives an empty collection, so the loop doesn't run and
                // the body is returned unchanged.
                if (matches != null)
                {
                    var localImagePaths = new string[matches.Count];

                    for (int i = 0; i < localImagePaths.Length; i++)
                    {
                        var guid = Guid.NewGuid().ToString();

                        if (!matches[i].Groups[1].Value.Contains("cid:") && matches[i].Groups[1].Value.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
                        {
                            mail.Attachments.Add(Uri.UnescapeDataString(matches[i].Groups[1].Value.Substring(8)), OlAttachmentType.olByValue, 0, System.Type.Missing);
                            // The attachment just added is taken to be the last one, so the GUID
                            // is written to the attachment at index Count.
                            mail.Attachments[mail.Attachments.Count].PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E", guid);
                            // Replace rewrites every occurrence of this src text in the current
                            // body, not only the matched tag.
                            mail.HTMLBody = mail.HTMLBody.Replace(matches[i].Groups[1].Value, "cid:" + guid);
                        }
                    }
                }
                formattedBody = mail.HTMLBody;
            }

            return formattedBody;

        }

        /// <summary>
        /// Clears the window hook installed at startup, records a shutdown instrumentation entry
        /// and forces one collection round. The finally block runs even after the return, so the
        /// log file stream opened in SetupLogging is always disposed and the field reset to null.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Reliability",
            "CA2001:AvoidCallingProblematicMethods",
            MessageId = "System.GC.Collect")]
        private void ThisAddInShutdown(object sender, System.EventArgs e)
        {
            try
            {
                this.winHook.ClearHook();

                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData("shutdown", null,
                    OfficeAppType.Outlook.ToString()));
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return;
            }
            catch (Exception ex)
            {
                Telbeno.Zalsatia.Logger.AddInTrace.WriteException(ex);
            }
            finally
            {
                if (this._objStream != null)
                {
                    this._objStream.Dispose();
                    this._objStream = null;
                }
            }
        }

        private void OutlookAddInQuit()
        {
        }

        public void Activate()
        {
        }

        /// <summary>
        /// Returns the latest Window instance that 
        /// is outlook inspector.currentitem is viewable in
        /// </summary>
        public object ActiveWindow
        {
            // Returns Outlook's active window, explorer or inspector, or null when the COM call
            // fails.
            get
            {
                try
                {
                    //no window available for this item; put in the current active window.
                    return Application.ActiveWindow();
                }
                catch (COMException exp)
                {
                    AddInTrace.WriteException(exp);
                }

                return null;
            }
        }

        /// <summary>
        /// To detect change of wdTabs's count
        /// </summary>
        /// <param name="tabCount"></param>
        public void OnTabCountChange(int tabCount)
        {
            // Any change in the tab count, whatever the new value, makes the ribbon query
            // btnShowPane again; errors are logged.
            try
            {
                if (m_ribbonUI != null)
                {
                    m_ribbonUI.Invalidate("btnShowPane");
                }
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Reads the single custom named property with one GetProperties call, which returns one
        /// value per requested name, and converts element 0 with Convert.ToString. The result is
        /// dynamic, so the indexing is resolved at run time. Callers treat a null or empty result,
        /// and one fixed numeric string, as no ID.
        /// </summary>
        private static string CheckForLNOutlookID(PropertyAccessor properties)
        {
            string[] names = new[] { "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID" };
            dynamic result = properties.GetProperties(names);
            return Convert.ToString(result[0]);
        }

        /// <summary>
        /// Converts PDF attachments of the selected mails. It logs instrumentation, empties the
        /// temp PDF folder, and stops with a message if the converter isn't installed. It then
        /// activates the converter, saves the PDFs, and opens the conversion dialog with the saved
        /// names. A null result from SaveAttachmentsToTempFolder ends the method without a message;
        /// an empty array shows the no-PDF message.
        /// </summary>
        private void ConvertPdfAttachments()
        {
            //Instrumentation record
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(
                InstrumentationFunctionality.ConvertPDFAttachments.ToString(), InstrumentationCategory.PDFToDocx.ToString(),
                OfficeAppType.Outlook.ToString()));

            // Cleaning runs before saving so PDFs left over from an earlier run don't trigger the
            // numbered-suffix renaming in SaveAttachmentsToTempFolder.
            CreateOrCleanTempPdfFilesFolder();

            if (!PDFManager.IsPdfConverterInstalled())
            {
                MessageBox.Show(CommonFunctions.GetFromResource("PdfConverterNotInstalledMsg"), CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            PDFManager.Activate();

            String[] makedPDFFiles = SaveAttachmentsToTempFolder();
            if (makedPDFFiles == null)
            {
                return;
            }
            List<String> strTemp = new List<String>();
            foreach (String file in makedPDFFiles)
            {
                strTemp.Add(file);
            }

            if (strTemp.Count <= 0)
            {
                MessageBox.Show(Resources.NoPdfSelected, CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The dialog gets both the list and AttachedFileNames, which
            // SaveAttachmentsToTempFolder has just set to the same names, and is shown modally.
            new ConvertPdfsToMSWord(strTemp) { FileNames = this.AttachedFileNames }.ShowDialog();
        }

        /// <summary>
        /// Saves every PDF attachment of the selected mail items into the temp PDF folder and
        /// returns their file names (names only, not full paths). It makes two passes over the same
        /// attachment collections: the first counts PDFs to size the result array and the second
        /// saves them, so both passes must use the same test. Any attachment without a file name
        /// makes the whole call return null, as does any exception, which is logged. The result is
        /// also stored in AttachedFileNames.
        /// </summary>
        public String[] SaveAttachmentsToTempFolder()
        {
            try
            {
                List<MailItem> outlookSelectedMailItems = new List<MailItem>();
                List<Attachments> attachmentsList = new List<Attachments>();

                // Only MailItem selections contribute; other item types in the selection are
                // skipped.
                foreach (object selection in Application.ActiveExplorer().Selection)
                {
                    if (selection is Microsoft.Office.Interop.Outlook.MailItem)
                    {
                        attachmentsList.Add(((MailItem)selection).Attachments);
                    }
                }

                if (outlookSelectedMailItems == null)
                    return null;

                int attachedPdfCount = 0;
                for (int i = 0; i < attachmentsList.Count; i++)
                {
                    Attachments attachments = attachmentsList[i];
                    if (attachments != null)
                    {
                        for (int attcount = 1; attcount <= attachments.Count; attcount++)
                        {
                            string fileName = attachments[attcount].FileName;
                            if (string.IsNullOrEmpty(fileName))
                            {
                                return null;
                            }

                            // The extension is the text after the last dot, compared in lower
                            // case: "Q1.report.PDF" counts, while a name with no dot such as
                            // "readme" is compared whole and doesn't.
                            String[] strArray = fileName.Split('.');
                            int intcout = strArray.Length;
                            if (strArray[intcout - 1].ToLower(CultureInfo.CurrentCulture) == "pdf")
                            {
                                attachedPdfCount++;
                            }
                        }
                        attachments = null;
                    }
                }

                String[] makedPDFFiles = new String[attachedPdfCount];

                int fileIndx = 0;
                String tempPath = CommonFunctions.GetTempPdfLocation() + "\\";
                // Makes sure the folder exists before any SaveAsFile call; CreateDirectory leaves
                // an existing folder as it is.
                if (!File.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                //Avoid file overwriting when attachments have the same name
                int suffix = 1;
                // suffix is shared by all files in this call, not counted per name: if a.pdf and
                // b.pdf both already exist, they are saved as a1.pdf and b2.pdf.
                for (int i = 0; i < attachmentsList.Count; i++)
                {
                    Attachments attachments = attachmentsList[i];
                    if (attachments != null)
                    {
                        for (int attcount = 1; attcount <= attachments.Count; attcount++)
                        {
                            string fileName = attachments[attcount].FileName;
                            if (string.IsNullOrEmpty(fileName))
                            {
                                return null;
                            }

                            fileName = Path.GetFileName(fileName);
                            if (string.IsNullOrEmpty(fileName))
                            {
                                return null;
                            }

                            String[] strArray = fileName.Split('.');
                            int intcout = strArray.Length;
                            string extension = strArray[intcout - 1].ToLower(CultureInfo.CurrentCulture);
                            string filePath = string.Empty;
                            if (extension == "pdf")
                            {
                                filePath = tempPath + fileName;
                                makedPDFFiles[fileIndx] = fileName;

                                // Example: if a.pdf is already in the folder and suffix is 1, the
                                // name becomes a1.pdf (base name, suffix, dot, extension) and
                                // suffix moves to 2; only the plain name is tested, not the
                                // suffixed one.
                                if (File.Exists(filePath))
                                {
                                    makedPDFFiles[fileIndx] = fileName.Substring(0, fileName.Length - (extension.Length + 1)) + suffix.ToString(CultureInfo.CurrentCulture) + "." + extension;
                                    filePath = tempPath + makedPDFFiles[fileIndx];
                                    suffix++;
                                }

                                if (!string.IsNullOrWhiteSpace(filePath))
                                {
                                    attachments[attcount].SaveAsFile(filePath);
                                }

                                // fileIndx advances only for PDFs, the same count the first pass
                                // made, so every slot of the array gets filled.
                                fileIndx++;
                            }
                        }
                        attachments = null;
                    }
                }

                this.AttachedFileNames = makedPDFFiles;
                return makedPDFFiles;
            }
            catch (System.Exception exp)
            {
                AddInTrace.WriteException(exp);
                return null;
            }
        }

        /// <summary>
        /// Removes .pdf files from the temp PDF folder, or creates the folder if it's missing, and
        /// returns the folder path with a trailing backslash. Only files whose text after the last
        /// dot is pdf, in any case, are deleted. A locked file's IOException is logged and the loop
        /// continues, while other exceptions reach the caller.
        /// </summary>
        private static string CreateOrCleanTempPdfFilesFolder()
        {
            string tempPath = CommonFunctions.GetTempPdfLocation() + "\\";
            if (Directory.Exists(tempPath))
            {
                string[] files = Directory.GetFiles(tempPath);
                for (int i = 0; i < files.Length; i++)
                {
                    // The split is on the full path, but only the last segment after the final dot
                    // is compared, so dots in folder names don't turn a file into a match.
                    string[] strArray = files[i].Split('.');
                    int intcout = strArray.Length;
                    if (strArray[intcout - 1].ToLower(CultureInfo.CurrentCulture) == "pdf")
                    {
                        try
                        {
                            File.Delete(files[i]);
                        }
                        catch (IOException ex)
                        {
                            AddInTrace.WriteException(ex);
                        }
                    }
                }
            }
            else
            {
                Directory.CreateDirectory(tempPath);
            }
            return tempPath;
        }

        /// <summary>
        /// for LMO-4533: checks whether the single selected mail has a PDF attachment
        /// </summary>
        /// <returns></returns>
        public bool IsPdfExistInMail()
        {
            
           
            // Returns true only when the active explorer has a wrapper, exactly one item is
            // selected, that item is a MailItem, and one of its attachments has a .pdf extension
            // in any case. The list only ever holds that one item. Non-mail selections, multiple
            // selections and a missing wrapper all return false.
            List<Microsoft.Office.Interop.Outlook.MailItem> mailItems = new List<MailItem>();
            Explorer newExplorer = Application.ActiveExplorer();
            ExplorerWrapper explorerWrapper = ExplorerWrappers.FirstOrDefault(explorer => explorer.Explorer == newExplorer);

            if (explorerWrapper != null)
            {
                if (explorerWrapper.Explorer.Selection.Count == 1)
                {
                    object selection = (explorerWrapper.Explorer.Selection[1]);
                    Microsoft.Office.Interop.Outlook.MailItem mailItem = selection as Microsoft.Office.Interop.Outlook.MailItem;
                    if (mailItem == null)
                    {
                        if (selection != null && Marshal.IsComObject(selection))
                        {
                            Marshal.ReleaseComObject(selection);
                        }
                        return false;
                    }
                    mailItems.Add(mailItem);

                    try
                    {
                        foreach (Microsoft.Office.Interop.Outlook.MailItem mailItem_ in mailItems)
                        {
                            Attachments attachments = mailItem_.Attachments;

                            for (int attcount = 1; attcount <= attachments.Count; attcount++)
                            {
                                string fileName = String.Empty;
                                
                                //Check if the file preview is bein attempted by attempt to get filename.
                                // In that scenario, it throws COM error.
                                try
                                {
                                    fileName = attachments[attcount].FileName;                                    
                                }
                                catch(System.Runtime.InteropServices.COMException)
                                {
                                    
                                }

                                // An attachment whose FileName threw keeps the empty string and is
                                // skipped instead of ending the check.
                                if (!string.IsNullOrEmpty(fileName))
                                {
                                    if ((Path.GetExtension(fileName).ToUpper(CultureInfo.CurrentCulture) == ".PDF"))
                                    {
                                        if (mailItem_ != null)
                                        {
                                            Marshal.ReleaseComObject((object)mailItem_);
                                            Marshal.ReleaseComObject((object)newExplorer);
                                            newExplorer = null;
                                        }

                                        // Returns on the first PDF found, after releasing the mail
                                        // item and the explorer.
                                        return true;
                                    }
                                }
                            }

                            if (attachments != null && Marshal.IsComObject(attachments))
                            {
                                Marshal.ReleaseComObject(attachments);
                                attachments = null;
                            }
                            Marshal.ReleaseComObject((object)mailItem_);
                        }
                    }
                    catch (COMException exp)
                    {
                        AddInTrace.WriteException(exp);
                    }
                }

            }
            Marshal.ReleaseComObject((object)newExplorer);
            newExplorer = null;
            return false;
        }

        #region LMO-7495
        /// <summary>
        /// The method body is empty, so calling it has no effect.
        /// </summary>
        public void RemoveDocumentFromDocList(Microsoft.Office.Interop.Word.Document doc)
        {

        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            // The Application object and Globals.OutlookAddIn are set before cached data, controls
            // and components are initialized, so those later steps can already use
            // Globals.OutlookAddIn.
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.OutlookAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            // InternalStartup runs before OnStartup, so whatever InternalStartup sets up is in
            // place when startup begins.
            this.InternalStartup();
            this.OnStartup();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            // Data binding runs between BeginInitialization and EndInitialization, which bracket
            // both the add-in and CustomTaskPanes with BeginInit and EndInit.
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            // Without a data host nothing is filled; with one, cached data is filled only when its
            // cache is already initialized.
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            // Delegates to DataHost for this add-in, so DataHost must be set when this is called.
            this.DataHost.StartCaching(this, MemberName);
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            // Delegates to DataHost for this add-in, so DataHost must be set when this is called.
            this.DataHost.StopCaching(this, MemberName);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            // Asks DataHost whether the named member is cached for this add-in; DataHost must be
            // set.
            return this.DataHost.IsCached(this, MemberName);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            // Begins initialization on the add-in before the task pane collection;
            // EndInitialization ends them in the reverse order.
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            // Creates the task pane collection that InitialiseCustomTaskPanes hands to the window
            // manager and that OnShutdown disposes.
            this.CustomTaskPanes = ((Microsoft.Office.Tools.Factory)(Globals.Factory)).CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            // Asks DataHost whether the named member needs filling; DataHost must be set.
            return this.DataHost.NeedsFill(this, MemberName);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "16.0.0.0")]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            // Disposes the task pane collection before the base shutdown runs.
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }
        #endregion

    }
}
