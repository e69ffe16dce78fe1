namespace Telbeno.Zalsatia.Ribbon
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml.Linq;
    using Microsoft.Office.Core;
    using Telbeno.Zalsatia.Client;
    using Telbeno.Zalsatia.ClientProxy;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Helper.ViewModels;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.WordRake;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// The base of the add-in ribbons: the office window manager, the state shared by the ribbon callbacks
    /// (entitlement, client id, error flags) and the document tool steps every ribbon uses.
    /// </summary>
    [ComVisible(true)]
    public abstract class AbstractRibbon : IDisposable
    {
        /// <summary>
        /// The MAPI named property that holds the Telbeno id of a mail.
        /// </summary>
        public const string OutlookIdProperty = "http://schemas.microsoft.com/mapi/string/{FFF40745-D92F-4C11-9E14-92701F001EB3}/ZalsaRenOutlookID";

        /// <summary>
        /// The name of the old user property that held the Telbeno id before it moved to a MAPI property.
        /// </summary>
        private const string OldOutlookIdUserProperty = "ZalsaRenOutlookID";

        /// <summary>
        /// The worker that prepares a ribbon tab when it is first shown.
        /// </summary>
        protected BackgroundWorker _initTabWorker;

        /// <summary>
        /// The WordRake session of the ribbon: the add-in's WordRake manager.
        /// </summary>
        protected WordRakeOutlookManager wordRakeManager = WordRakeOutlookManager.Current;

        /// <summary>
        /// Whether the add-in tab has been shown once.
        /// </summary>
        public static bool tabselected;

        /// <summary>
        /// The time the current document tool job started, for the performance log.
        /// </summary>
        private DateTime m_jobStart = DateTime.Now;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractRibbon"/> class.
        /// </summary>
        protected AbstractRibbon()
        {
            // Manager is static. Every new ribbon sets it again, for all ribbons, to
            // OfficeWindowManager.Current.
            Manager = OfficeWindowManager.Current;
            // Starts from the stored entitlement, empty when none is stored, so the WordRake
            // checks never see null before the client sends one.
            UserEntitlement = Preferences.Current.TelbenoUserEntitlementValue ?? string.Empty;
            ClientIdValue = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractRibbon"/> class for an Office application.
        /// </summary>
        /// <param name="version">The version of the Office application.</param>
        /// <param name="appType">The Office application.</param>
        protected AbstractRibbon(string version, OfficeAppType appType)
            : this()
        {
            // this() has already run, so the manager, entitlement and client id are set before the
            // version and the application.
            OfficeVersion = version;
            CurAppType = appType;
        }

        /// <summary>
        /// Gets or sets the manager of the Office windows the ribbon works on.
        /// </summary>
        public static OfficeWindowManager Manager { get; set; }

        /// <summary>
        /// Gets or sets the Office application of the ribbon.
        /// </summary>
        public OfficeAppType CurAppType { get; set; }

        /// <summary>
        /// Gets or sets the version of the Office application.
        /// </summary>
        public string OfficeVersion { get; set; }

        /// <summary>
        /// Gets or sets the entitlement of the signed-in user (e.g. "WordRake", "Law School"); empty until the client sends it.
        /// </summary>
        public string UserEntitlement { get; set; }

        /// <summary>
        /// Gets or sets the client id the searches are billed to.
        /// </summary>
        public string ClientIdValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the last job failed because the session is no longer valid.
        /// </summary>
        public bool AuthenticationExceptionThrown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the last job was refused by the job server.
        /// </summary>
        public bool JobExceptionThrown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the last job failed.
        /// </summary>
        public bool ExceptionThrown { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether WordRake is pressed for the current item.
        /// </summary>
        public bool IsWordRakeClicked { get; set; }

        /// <summary>
        /// Removes the old user property that held the Telbeno id of a mail.
        /// </summary>
        /// <param name="mailItem">The mail.</param>
        public static void removeGUIDfromUserProperties(Outlook.MailItem mailItem)
        {
            if (mailItem == null)
            {
                return;
            }

            try
            {
                // With the second argument true, Find searches the custom properties; it returns
                // null when the property is absent.
                Outlook.UserProperty property = mailItem.UserProperties.Find(OldOutlookIdUserProperty, true);
                if (property != null)
                {
                    property.Delete();
                }
            }
            catch (COMException exception)
            {
                // A COM failure is only logged. The old property may stay, and the caller is never
                // told.
                AddInTrace.WriteException(exception);
            }
        }

        /// <summary>
        /// Reads the Telbeno id of a mail.
        /// </summary>
        /// <param name="accessor">The property accessor of the mail.</param>
        /// <returns>The id, the error code of the store when the mail has none, or null.</returns>
        public static string CheckForLNOutlookID(Outlook.PropertyAccessor accessor)
        {
            if (accessor == null)
            {
                return null;
            }

            // Returns one of three kinds of text: the stored id, a COM error code written as a
            // number, or null. Callers must tell an id from an error code.
            try
            {
                object value = accessor.GetProperty(OutlookIdProperty);
                return value == null ? null : value.ToString();
            }
            catch (COMException exception)
            {
                // COMException carries a failure HRESULT, whose high bit is set. As an int it is
                // negative, so this text starts with "-".
                return exception.ErrorCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (SystemException exception)
            {
                // Any other system failure is logged and gives null, like a missing accessor.
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        /// <summary>
        /// Invalidates the whole ribbon.
        /// </summary>
        public abstract void Invalidate();

        /// <summary>
        /// Invalidates one control of the ribbon.
        /// </summary>
        /// <param name="controlId">The id of the control.</param>
        public abstract void Invalidate(string controlId);

        /// <summary>
        /// Tells whether a toggle button is pressed for the window of the control.
        /// </summary>
        /// <param name="ctrl">The ribbon control.</param>
        /// <returns>True when the analysis of the window is on.</returns>
        public abstract bool GetPressed(IRibbonControl ctrl);

        /// <summary>
        /// Tells whether the add-in tab is visible for the window of the control.
        /// </summary>
        /// <param name="ctrl">The ribbon control.</param>
        /// <returns>True when the control belongs to an Outlook window.</returns>
        public virtual bool TabSelected(IRibbonControl ctrl)
        {
            // tabselected is static and set on every call, even when false is returned. Nothing
            // here clears it.
            tabselected = true;
            // Visible only when the control has a window context.
            return ctrl != null && ctrl.Context != null;
        }

        /// <summary>
        /// Runs or undoes the background analysis of the window of the control.
        /// </summary>
        /// <param name="ctrl">The ribbon control.</param>
        /// <param name="isPressed">Whether the toggle button is now pressed.</param>
        public abstract void OnBackgroundJobClick(IRibbonControl ctrl, bool isPressed);

        /// <summary>
        /// Tells whether the WordRake group is visible: only for users entitled to WordRake.
        /// </summary>
        /// <param name="ctrl">The ribbon control.</param>
        /// <returns>True when the user is entitled to WordRake.</returns>
        public abstract bool GetWordRakeVisible(IRibbonControl ctrl);

        /// <summary>
        /// Tells whether the WordRake context menu is visible: only for users entitled to WordRake.
        /// </summary>
        /// <param name="ctrl">The ribbon control.</param>
        /// <returns>True when the user is entitled to WordRake.</returns>
        public abstract bool GetContextMenuWordRakeVisibility(IRibbonControl ctrl);

        /// <summary>
        /// Tells whether the document of a window still has WordRake suggestions.
        /// </summary>
        /// <param name="oWindow">The office window.</param>
        /// <returns>True when a rake is open on the window.</returns>
        public abstract bool HasPendingWordRakeSuggestion(IOfficeWindow oWindow);

        /// <summary>
        /// Takes the client id the client sent and refreshes the ribbon.
        /// </summary>
        /// <param name="updatedValue">The new client id.</param>
        public virtual void UpdateClientIdValue(string updatedValue)
        {
            // Null is stored as empty. Invalidate makes Office call every get callback again, so
            // the ribbon shows the new value.
            ClientIdValue = updatedValue ?? string.Empty;
            AddInTrace.WriteLine("Client id updated");
            Invalidate();
        }

        /// <summary>
        /// Takes the entitlement the client sent and refreshes the ribbon.
        /// </summary>
        /// <param name="updatedValue">The new entitlement.</param>
        public virtual void UpdateEntitlement(string updatedValue)
        {
            UserEntitlement = updatedValue ?? string.Empty;
            // Also stored in the preferences, so a ribbon built later starts with this
            // entitlement.
            Preferences.Current.SetUserEntitlement(UserEntitlement);
            AddInTrace.WriteLine("Entitlement updated: " + UserEntitlement);
            Invalidate();
        }

        /// <summary>
        /// Takes the preferences the client sent: stores them and refreshes the ribbon.
        /// </summary>
        /// <param name="prefResponse">The preference response of the client.</param>
        public virtual void UpdatePreferences(UserPreferenceDataResponse prefResponse)
        {
            if (prefResponse == null)
            {
                // A null response changes nothing: the earlier preferences stay, and the ribbon is
                // not refreshed.
                return;
            }

            Preferences.Current.ApplyPreferences(prefResponse);
            Invalidate();
        }

        /// <summary>
        /// Fills the drop-downs of the ribbon definition that have no items with the search options of Config.xml.
        /// </summary>
        /// <param name="xRibbonDoc">The ribbon definition.</param>
        /// <param name="xRibbonXmlNamespace">The namespace of the ribbon definition.</param>
        protected void ReadDropDownItemsFromConfig(XDocument xRibbonDoc, string xRibbonXmlNamespace)
        {
            if (xRibbonDoc == null)
            {
                return;
            }

            // A null namespace falls back to no namespace, so only unqualified elements then
            // match.
            XNamespace ns = xRibbonXmlNamespace ?? string.Empty;
            // The list is fully built before the loop adds item elements, so the tree is never
            // changed while it is being enumerated.
            List<XElement> dropDowns = xRibbonDoc.Descendants(ns + "dropDown").Concat(xRibbonDoc.Descendants(ns + "comboBox")).ToList();
            // The folder path is joined without a separator, so it must end with one.
            string configPath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "Config.xml";
            // With no drop-down or no Config.xml, the definition is left unchanged and the file is
            // never opened.
            if (dropDowns.Count == 0 || !File.Exists(configPath))
            {
                return;
            }

            // Options are taken from anywhere in Config.xml, without a namespace, and loaded once
            // for all drop-downs. Malformed XML throws out of this method.
            List<XElement> options = XDocument.Load(configPath).Descendants("search-option").ToList();
            // Only drop-downs without items are filled. Items from the definition are kept, and a
            // second call adds nothing.
            foreach (XElement dropDown in dropDowns.Where(d => !d.Elements(ns + "item").Any()))
            {
                // The index counts only added items, so ids stay consecutive. Options "A", (no
                // title), "B" in drop-down "x" give "xItem0" and "xItem1". A drop-down without an
                // id gets "Item0".
                int index = 0;
                foreach (XElement option in options)
                {
                    string title = (string)option.Attribute("title");
                    if (string.IsNullOrEmpty(title))
                    {
                        continue;
                    }

                    dropDown.Add(new XElement(ns + "item", new XAttribute("id", (string)dropDown.Attribute("id") + "Item" + index++), new XAttribute("label", title)));
                }
            }
        }

        /// <summary>
        /// Records on the window that a document tool button is now pressed or released.
        /// </summary>
        /// <param name="isClicked">Whether the button is pressed.</param>
        /// <param name="docOperation">The operation of the button.</param>
        /// <param name="window">The office window.</param>
        protected void SetControlClicked(bool isClicked, DocumentOperation docOperation, IOfficeWindow window)
        {
            if (window == null)
            {
                return;
            }

            // Several operations share one flag, so releasing one also releases the others' button
            // state. For example, ANALYZE and Cite both set IsBackgroundClicked.
            switch (docOperation)
            {
                case DocumentOperation.ANALYZE:
                case DocumentOperation.FIND_ALL:
                case DocumentOperation.FIND_ALL_SELECTION:
                    // Analyze and both find-all operations press and release Background and
                    // Highlight All together.
                    window.IsBackgroundClicked = isClicked;
                    window.IsHighlightAllClicked = isClicked;
                    break;
                case DocumentOperation.COMPANIES:
                    window.IsHighlightCompaniesClicked = isClicked;
                    break;
                case DocumentOperation.LAWYERS:
                    window.IsHighlightLawyersClicked = isClicked;
                    break;
                case DocumentOperation.LEGALTERMS:
                case DocumentOperation.DEFINED_TERMS:
                    window.IsHighlightLegalTermsClicked = isClicked;
                    break;
                case DocumentOperation.LINK_SHEPS_SIGNALS:
                    window.IsLinkShepSignalsClicked = isClicked;
                    break;
                case DocumentOperation.LAWFIRMS:
                    window.IsLawFirmsClicked = isClicked;
                    break;
                case DocumentOperation.JUDGES:
                    window.IsJudgesClicked = isClicked;
                    break;
                case DocumentOperation.ORGANIZATIONS:
                    window.IsOrganizationsClicked = isClicked;
                    break;
                case DocumentOperation.ATTORNEYS:
                    window.IsAttorneysClicked = isClicked;
                    break;
                case DocumentOperation.LEGISLATION_TITLES:
                    window.IsLegislationtitlesClicked = isClicked;
                    break;
                case DocumentOperation.Cite:
                case DocumentOperation.Selection_Cite:
                    window.IsBackgroundClicked = isClicked;
                    window.IsLinkShepSignalsClicked = isClicked;
                    break;
                case DocumentOperation.CitedCases:
                case DocumentOperation.CitedCasesAnalyze:
                case DocumentOperation.BasicPullCite:
                case DocumentOperation.BasicPullCiteAnalyze:
                    window.IsCitedCasesPressed = isClicked;
                    break;
                case DocumentOperation.WordRake:
                    window.IsWordRakeClicked = isClicked;
                    // The ribbon copy holds the value of the last window set, not one per window.
                    IsWordRakeClicked = isClicked;
                    break;
                default:
                    // Any operation not listed counts as the Background button.
                    window.IsBackgroundClicked = isClicked;
                    break;
            }
        }

        /// <summary>
        /// Asks Office the state of every control again, after a job changed the pressed buttons.
        /// </summary>
        /// <param name="ribbon">The ribbon UI.</param>
        protected void ToggleControls(IRibbonUI ribbon)
        {
            if (ribbon != null)
            {
                // Office then calls every get callback again. A null ribbon is skipped.
                ribbon.Invalidate();
            }
        }

        /// <summary>
        /// Switches the task pane of the window of the control: shows it when hidden, hides it when shown.
        /// </summary>
        /// <param name="ctrl">The ribbon control.</param>
        /// <returns>True when the pane is to be opened (it was hidden), false when it was closed.</returns>
        protected bool SwitchPanesBetweenOldAndNew(IRibbonControl ctrl)
        {
            if (ctrl == null || Manager == null)
            {
                return false;
            }

            IOfficeWindow window = Manager.GetOfficeWindow(ctrl.Context, true);
            if (window == null)
            {
                return false;
            }

            // A pane that does not exist yet counts as hidden and is shown.
            if (window.Pane != null && window.Pane.Visible)
            {
                window.HideCustomTaskPane();
                return false;
            }

            window.ShowCustomTaskPane();
            return true;
        }

        /// <summary>
        /// Writes to the trace how long the document tool job of a window took and what it found.
        /// </summary>
        /// <param name="window">The office window.</param>
        protected void PerformanceLog(IOfficeWindow window)
        {
            if (window == null)
            {
                return;
            }

            // Time since the later of construction, SetPerformanceParameters, or the previous log.
            // The cast drops the fraction: 2500.9 ms is logged as 2500.
            TimeSpan elapsed = DateTime.Now - m_jobStart;
            AddInTrace.WriteLine(string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "Performance: {0} took {1} ms, {2} citations, {3} entities",
                string.IsNullOrEmpty(window.AnalyzeLabel) ? "job" : window.AnalyzeLabel,
                (long)elapsed.TotalMilliseconds,
                window.CitationsCount,
                window.EntitiesCount));
            // Reset, so the next log without SetPerformanceParameters measures only the time since
            // this one.
            m_jobStart = DateTime.Now;
        }

        /// <summary>
        /// Starts the performance timers of a job.
        /// </summary>
        protected void SetPerformanceParameters()
        {
            m_jobStart = DateTime.Now;
            InstrumentationHelper.SetPerformanceParameters();
        }

        /// <summary>
        /// Finds the citations of a whole document through the research service.
        /// </summary>
        /// <param name="wordDocumentInstance">The Word document.</param>
        /// <param name="lmoAPIFromOutlook">The automation object of the add-in that asks, if any.</param>
        /// <returns>The citations found, in document order.</returns>
        protected List<DTCitations> FindDTCitations(object wordDocumentInstance, object lmoAPIFromOutlook)
        {
            // Searches the whole document as CitedCases, with no analysed document and no progress
            // view.
            return FindDTCitations(wordDocumentInstance, null, DocumentOperation.CitedCases, null, null);
        }

        /// <summary>
        /// Finds the citations of a document, or of a selection of it, through the research service.
        /// </summary>
        /// <param name="wordDocumentInstance">The Word document.</param>
        /// <param name="telbenoDocument">The analysed document, whose range offsets are set to the searched range.</param>
        /// <param name="operation">The operation the citations are for.</param>
        /// <param name="progressScreen">The progress view to update, if any.</param>
        /// <param name="selectedRange">The selection to search instead of the whole document, if any.</param>
        /// <returns>The citations found, in document order, with document positions.</returns>
        protected List<DTCitations> FindDTCitations(object wordDocumentInstance, object telbenoDocument, DocumentOperation operation, ProgressFormViewModel progressScreen, Word.Range selectedRange)
        {
            Word.Document document = wordDocumentInstance as Word.Document;
            // Anything that is not a Word document gives an empty list, not an error.
            if (document == null)
            {
                return new List<DTCitations>();
            }

            if (progressScreen != null)
            {
                progressScreen.UpdateProgress("FindingCitations");
            }

            // A selection is searched instead of the whole document.
            Word.Range range = selectedRange ?? document.Content;
            string text = range.Text ?? string.Empty;
            // The service returns positions within the searched text. Adding the range start turns
            // them into document positions.
            int offset = range.Start;

            TelbenoDocument analysed = telbenoDocument as TelbenoDocument;
            if (analysed != null)
            {
                // Set before the search, so the analysed document holds the same range and text
                // the citations refer to.
                analysed.SetRange(offset, text);
            }

            List<DTCitations> citations = ResearchServiceClient.FindCitations(text);
            foreach (DTCitations citation in citations)
            {
                // A selection starting at 120 with a citation at 5 in its text gives 125.
                citation.Start += offset;
            }

            AddInTrace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1} citations found", operation, citations.Count));
            return citations;
        }

        /// <summary>
        /// Closes the WordRake suggestions of the window of the control, e.g. before the document is saved.
        /// </summary>
        /// <param name="ctrl">The ribbon control.</param>
        public void undoRake(IRibbonControl ctrl)
        {
            if (ctrl == null || Manager == null)
            {
                return;
            }

            IOfficeWindow window = Manager.HaveOfficeWindow(ctrl.Context);
            // There is nothing to undo unless WordRake is pressed on that window.
            if (window == null || !window.IsWordRakeClicked)
            {
                return;
            }

            UndoWordRake(window);
        }

        /// <summary>
        /// Closes the rake of a window and releases and refreshes the Rake button.
        /// </summary>
        /// <param name="researcher">The office window.</param>
        public abstract void UndoWordRake(IOfficeWindow researcher);

        /// <summary>
        /// Opens a feedback mail about a WordRake suggestion of the window.
        /// </summary>
        /// <param name="context">The Outlook window.</param>
        protected void OnWordRakeFeedbackClick(object context)
        {
            OpenFeedbackMail(context, "WordRake suggestion feedback");
        }

        /// <summary>
        /// Opens a feedback mail about the selected text of the window.
        /// </summary>
        /// <param name="context">The Outlook window.</param>
        protected void OnMenuFeedbackClick(object context)
        {
            OpenFeedbackMail(context, "Feedback");
        }

        /// <summary>
        /// Releases the tab worker.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize keeps a finalizer of a derived class from releasing again.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the tab worker.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The field is cleared, so a repeated Dispose does nothing.
            if (disposing && _initTabWorker != null)
            {
                _initTabWorker.Dispose();
                _initTabWorker = null;
            }
        }

        /// <summary>
        /// Opens a new mail to the feedback address of the brand, quoting the selected text of the window.
        /// </summary>
        /// <param name="context">The Outlook window.</param>
        /// <param name="subject">The subject of the mail.</param>
        private void OpenFeedbackMail(object context, string subject)
        {
            // The window may be null; the mail then gets an empty body.
            IOfficeWindow window = Manager == null ? null : Manager.GetOfficeWindow(context, false);
            Outlook.Application application = null;
            try
            {
                // Application is read late-bound. A context without it throws
                // RuntimeBinderException, which is logged, and no mail is made.
                application = ((dynamic)context).Application as Outlook.Application;
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException exception)
            {
                AddInTrace.WriteException(exception);
            }

            // A context of another Office application gives null through the cast, and no mail is
            // made.
            if (application == null)
            {
                return;
            }

            Outlook.MailItem mail = application.CreateItem(Outlook.OlItemType.olMailItem) as Outlook.MailItem;
            if (mail == null)
            {
                return;
            }

            // The recipient comes from the FeedbackEmail setting.
            mail.To = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("FeedbackEmail");
            // The subject is the brand name, a space, and the given subject.
            mail.Subject = TelbenoConfiguration.TelbenoConfigurationInstance.BrandName + " " + subject;
            // The selection is quoted and followed by a line break, so "abc" becomes "\"abc\"" and
            // a new line.
            mail.Body = window != null && !string.IsNullOrEmpty(window.SelectedText) ? "\"" + window.SelectedText + "\"" + Environment.NewLine : string.Empty;
            // False opens the mail non-modally, so this returns at once and Outlook stays usable.
            mail.Display(false);
        }
    }
}
