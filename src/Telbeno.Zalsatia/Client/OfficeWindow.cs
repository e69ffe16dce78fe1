namespace Telbeno.Zalsatia.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Microsoft.Office.Tools;
    using Telbeno.Zalsatia.ClientProxy;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Dialogs;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// The state of the add-in for one mail shown in an Outlook window: its Word editor, the document tool results,
    /// the pressed buttons and labels, and its research task pane.
    /// </summary>
    public class OfficeWindow : IOfficeWindow
    {
        /// <summary>The send option that embeds the pinned items as links.</summary>
        public const string EmbedAsLinks = "Embed this list as links";

        /// <summary>The manager that owns the window.</summary>
        private readonly OfficeWindowManager m_manager;

        /// <summary>The research results of the window.</summary>
        private readonly Context m_context = new Context();

        /// <summary>The task pane, created when first shown.</summary>
        private CustomTaskPane m_pane;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfficeWindow"/> class.
        /// </summary>
        /// <param name="manager">The manager that owns the window.</param>
        /// <param name="key">The key of the mail.</param>
        /// <param name="outlookWindow">The explorer or inspector showing the mail.</param>
        /// <param name="mail">The mail.</param>
        public OfficeWindow(OfficeWindowManager manager, string key, object outlookWindow, Outlook.MailItem mail)
        {
            m_manager = manager;
            Key = key;
            // Created before Attach runs, because Attach finds this window's existing pane by
            // matching Notifier.PaneControl.
            Notifier = new Notifier(this);
            SendMailOption = EmbedAsLinks;
            AnalyzeButtonLabel = "Analyse";
            CasesandLegislationButtonLabel = "Cases and Legislation";
            GetCitedDocButtonLabel = "Get Cited Docs";
            AnalyzeLabel = string.Empty;
            LinktoCiteLabel = string.Empty;
            SearchText = string.Empty;
            AnalyzedRangeFonts = new List<AnalyzedRange>();
            // Must come last: Attach reads m_manager.TaskPanes and Notifier.PaneControl, so both
            // have to be set first.
            Attach(outlookWindow, mail);
        }

        /// <summary>Gets the key of the mail in the manager.</summary>
        public string Key { get; private set; }

        /// <summary>Gets the explorer or inspector that last showed the mail.</summary>
        public object OutlookWindow { get; private set; }

        /// <summary>Gets the mail.</summary>
        public Outlook.MailItem MailItem { get; private set; }

        /// <summary>Gets the manager that owns the window.</summary>
        public OfficeWindowManager Manager
        {
            get { return m_manager; }
        }

        /// <summary>Gets the Word editor of the mail.</summary>
        public Word.Document Document { get; private set; }

        /// <summary>Gets the document as the document tools read it (a new snapshot each time).</summary>
        public TelbenoDocument TelbenoDocument
        {
            // Each read wraps Document in a new TelbenoDocument, so a range set on one instance
            // (as ExecuteAnalyze does with SetRange) is not seen through a later read. Keep the
            // instance you configured.
            get { return new TelbenoDocument(Document); }
        }

        /// <summary>Gets the research results of the window.</summary>
        public Context Context
        {
            get { return m_context; }
        }

        /// <summary>Gets the notifier of the research pane.</summary>
        public Notifier Notifier { get; private set; }

        /// <summary>Gets the research task pane, null until first shown.</summary>
        public CustomTaskPane Pane
        {
            get { return m_pane; }
        }

        /// <summary>Gets or sets the progress form of the running job.</summary>
        public ProgressForm ProgressBar { get; set; }

        /// <summary>Gets or sets the range the running job works on.</summary>
        public Word.Range WordRange { get; set; }

        /// <summary>Gets or sets the original fonts of the ranges the analysis coloured.</summary>
        public List<AnalyzedRange> AnalyzedRangeFonts { get; set; }

        /// <summary>Gets the selected text of the mail body, empty when nothing is selected.</summary>
        public string SelectedText
        {
            get
            {
                // Document stays null until Attach finds a Word editor, and a document may have no
                // active window or selection.
                if (Document == null || Document.ActiveWindow == null || Document.ActiveWindow.Selection == null)
                {
                    return string.Empty;
                }

                // Selection.Text may be null. Trimming makes a whitespace-only selection count as
                // empty, so ExecuteSuggest shows its warning for it.
                return (Document.ActiveWindow.Selection.Text ?? string.Empty).Trim();
            }
        }

        /// <summary>Gets or sets the text of the last search.</summary>
        public string SearchText { get; set; }

        /// <summary>Gets or sets how the pinned items go with the mail when it is sent.</summary>
        public string SendMailOption { get; set; }

        /// <summary>Gets the number of known cited documents found by the analysis.</summary>
        public int CitationsCount
        {
            get { return m_context.CitationCount; }
        }

        /// <summary>Gets the number of entities found by the analysis.</summary>
        public int EntitiesCount
        {
            get { return m_context.Entities.Count; }
        }

        /// <summary>Gets the number of tabs of the research pane.</summary>
        public int TabCount
        {
            get { return Notifier.TabCount; }
        }

        /// <summary>Gets or sets the label of the Analyse button.</summary>
        public string AnalyzeButtonLabel { get; set; }

        /// <summary>Gets or sets the label of the running analysis.</summary>
        public string AnalyzeLabel { get; set; }

        /// <summary>Gets or sets the label of the Cases and Legislation button.</summary>
        public string CasesandLegislationButtonLabel { get; set; }

        /// <summary>Gets or sets the label of the Get Cited Docs button.</summary>
        public string GetCitedDocButtonLabel { get; set; }

        /// <summary>Gets or sets the label of the Link to Cite button.</summary>
        public string LinktoCiteLabel { get; set; }

        /// <summary>Gets or sets a value indicating whether the mail was analysed.</summary>
        public bool IsAnalyzed { get; set; }

        /// <summary>Gets or sets a value indicating whether a job runs on the window.</summary>
        public bool IsProcessing { get; set; }

        /// <summary>Gets or sets a value indicating whether the running job works on a selection.</summary>
        public bool IsRangeSelected { get; set; }

        /// <summary>Gets or sets a value indicating whether the background analysis is on.</summary>
        public bool IsBackgroundClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether the backstage view was opened.</summary>
        public bool IsBackStageClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether Get Cited Docs is on.</summary>
        public bool IsCitedCasesPressed { get; set; }

        /// <summary>Gets or sets a value indicating whether the pinned items list is shown.</summary>
        public bool IsPinnedItemsPressed { get; set; }

        /// <summary>Gets or sets a value indicating whether Show Pane is pressed.</summary>
        public bool IsShowPanePressed { get; set; }

        /// <summary>Gets or sets a value indicating whether WordRake is on.</summary>
        public bool IsWordRakeClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether WordRake is on (the other name of <see cref="IsWordRakeClicked"/>).</summary>
        public bool IsWordRakePressed
        {
            // Both names share one value, so setting either one changes the other.
            get { return IsWordRakeClicked; }
            set { IsWordRakeClicked = value; }
        }

        /// <summary>Gets or sets a value indicating whether attorneys are highlighted.</summary>
        public bool IsAttorneysClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether all entities are highlighted.</summary>
        public bool IsHighlightAllClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether companies are highlighted.</summary>
        public bool IsHighlightCompaniesClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether lawyers are highlighted.</summary>
        public bool IsHighlightLawyersClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether legal terms are highlighted.</summary>
        public bool IsHighlightLegalTermsClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether judges are highlighted.</summary>
        public bool IsJudgesClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether law firms are highlighted.</summary>
        public bool IsLawFirmsClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether legislation titles are highlighted.</summary>
        public bool IsLegislationtitlesClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether citations are linked with their signals.</summary>
        public bool IsLinkShepSignalsClicked { get; set; }

        /// <summary>Gets or sets a value indicating whether organizations are highlighted.</summary>
        public bool IsOrganizationsClicked { get; set; }

        /// <summary>
        /// Shows the research task pane of the window, creating it the first time.
        /// </summary>
        public void ShowCustomTaskPane()
        {
            if (m_pane == null)
            {
                // With no task pane collection nothing can be created. The call returns quietly
                // and the pane stays null.
                if (m_manager.TaskPanes == null)
                {
                    return;
                }

                // The pane is bound to the Outlook window current at creation. Attach looks up the
                // pane again when the mail moves to another window.
                m_pane = m_manager.TaskPanes.Add(Notifier.PaneControl, TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, OutlookWindow);
                // Subscribed only when the pane is created, so each pane has exactly one handler.
                // The handler reads Client on every change, so a client set later is still
                // notified.
                m_pane.VisibleChanged += (sender, e) =>
                {
                    if (m_manager.Client != null)
                    {
                        // Uses sender rather than m_pane, which Attach or Close may have replaced
                        // or cleared by the time the event fires.
                        m_manager.Client.PaneVisibilityChanged(((CustomTaskPane)sender).Visible);
                    }
                };
            }

            m_pane.Visible = true;
        }

        /// <summary>
        /// Hides the research task pane of the window.
        /// </summary>
        public void HideCustomTaskPane()
        {
            if (m_pane != null)
            {
                m_pane.Visible = false;
            }
        }

        /// <summary>
        /// Shows the wait cursor while a job runs.
        /// </summary>
        public void ShowWaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// Shows the normal cursor again.
        /// </summary>
        public void ShowNormalCursor()
        {
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Points the window at the Outlook window that now shows the mail, and at that window's pane of the mail, if any.
        /// </summary>
        /// <param name="outlookWindow">The explorer or inspector.</param>
        /// <param name="mail">The mail.</param>
        internal void Attach(object outlookWindow, Outlook.MailItem mail)
        {
            OutlookWindow = outlookWindow;
            MailItem = mail;
            // A pane is reused only if it belongs to this window and carries this mail's control.
            // Otherwise m_pane becomes null and the next ShowCustomTaskPane creates a pane in the
            // new window.
            m_pane = m_manager.TaskPanes == null ? null : m_manager.TaskPanes.FirstOrDefault(p => p.Window == outlookWindow && p.Control == Notifier.PaneControl);
            Outlook.Inspector inspector = outlookWindow as Outlook.Inspector;
            // An explorer has no Word editor of its own, so the editor comes from the mail's
            // inspector.
            object editor = inspector != null ? inspector.WordEditor : mail.GetInspector.WordEditor;
            Word.Document document = editor as Word.Document;
            // When the editor is not a Word document, Document keeps its previous value instead of
            // becoming null.
            if (document != null)
            {
                Document = document;
            }
        }

        /// <summary>
        /// Hides the task pane of the window and removes it from the add-in's task panes when the manager forgets it.
        /// </summary>
        internal void Close()
        {
            if (m_pane != null)
            {
                m_pane.Visible = false;
                // TaskPanes is not null-checked here; m_pane only ever comes from TaskPanes, so it
                // exists whenever m_pane does.
                m_manager.TaskPanes.Remove(m_pane);
                // Cleared so a second Close does nothing and a later ShowCustomTaskPane creates a
                // fresh pane.
                m_pane = null;
            }
        }

        /// <summary>
        /// Tells the client that the number of tabs of the pane changed.
        /// </summary>
        /// <param name="tabCount">The number of tabs.</param>
        internal void OnTabCountChanged(int tabCount)
        {
            if (m_manager.Client != null)
            {
                m_manager.Client.OnTabCountChange(tabCount);
            }
        }

        /// <summary>
        /// Gets the Telbeno id of the mail, giving the mail one when it has none.
        /// </summary>
        /// <returns>The id.</returns>
        internal Guid GetOrCreateMailId()
        {
            Outlook.PropertyAccessor accessor = MailItem.PropertyAccessor;
            string value = Ribbon.AbstractRibbon.CheckForLNOutlookID(accessor);
            Guid id;
            // A missing or unparsable stored value gets a new id written over it. The "D" form (32
            // hex digits in groups 8-4-4-4-12, with hyphens) is the same form UserStorageArea uses
            // for mail keys.
            if (!Guid.TryParse(value, out id))
            {
                id = Guid.NewGuid();
                accessor.SetProperty(Ribbon.AbstractRibbon.OutlookIdProperty, id.ToString("D", System.Globalization.CultureInfo.InvariantCulture));
            }

            return id;
        }
    }
}
