namespace Telbeno.Zalsatia.Client
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Telbeno.Zalsatia.ClientProxy;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.ExceptionHandler;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Ribbon;

    /// <summary>
    /// Carries the results of the document tools of one window to its research pane, and takes them back off the
    /// pane and the document (the Undo steps).
    /// </summary>
    public class Notifier
    {
        /// <summary>The tab of the analysis results.</summary>
        public const string AnalysisTab = "Analysis";

        /// <summary>The tab of the cited documents.</summary>
        public const string CitedCasesTab = "Cited Cases";

        /// <summary>The tab of the search results.</summary>
        public const string SearchTab = "Search";

        /// <summary>The tab of the suggestions.</summary>
        public const string SuggestionsTab = "Suggestions";

        /// <summary>The tab of the pinned items.</summary>
        public const string PinnedItemsTab = "Pinned Items";

        /// <summary>The tab of the practice advice.</summary>
        public const string PracticeAdviceTab = "Practice Advice";

        /// <summary>The tab of the active matters.</summary>
        public const string ActiveMattersTab = "Active Matters";

        /// <summary>The tab of the work folders.</summary>
        public const string WorkFoldersTab = "Work Folders";

        /// <summary>The window of the notifier.</summary>
        private readonly OfficeWindow m_window;

        /// <summary>The pane control.</summary>
        private readonly ResearchPaneControl m_paneControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="Notifier"/> class.
        /// </summary>
        /// <param name="window">The window of the notifier.</param>
        public Notifier(OfficeWindow window)
        {
            m_window = window;
            m_paneControl = new ResearchPaneControl();
            // The pane only sets the flag. A running job has to read IsCancelClicked to stop.
            m_paneControl.CancelClicked += (sender, e) => IsCancelClicked = true;
            m_paneControl.TabCountChanged += (sender, e) => m_window.OnTabCountChanged(m_paneControl.TabCount);
            m_paneControl.ItemOpened += (sender, e) => OpenItem(e.Item);
            m_paneControl.ItemPinned += (sender, e) => PinItem(e.Item);
            m_paneControl.EmbedClicked += (sender, e) => m_window.Manager.Client.EmbedPinnedItems(m_window.OutlookWindow, m_window.SendMailOption);
        }

        /// <summary>Gets or sets a value indicating whether the user cancelled the running job from the pane.</summary>
        public bool IsCancelClicked { get; set; }

        /// <summary>Gets the number of tabs of the pane.</summary>
        public int TabCount
        {
            get { return m_paneControl.TabCount; }
        }

        /// <summary>Gets the control shown in the task pane.</summary>
        public ResearchPaneControl PaneControl
        {
            get { return m_paneControl; }
        }

        /// <summary>
        /// Runs a pane update on the thread of the pane (a job may run on a worker thread).
        /// </summary>
        /// <param name="action">The update.</param>
        public void Post(Action action)
        {
            // Invoke is only used once the control has a handle. Without one there is no thread to
            // marshal to, so the update runs on the caller's thread. Invoke waits until the update
            // has run.
            if (m_paneControl.IsHandleCreated && m_paneControl.InvokeRequired)
            {
                m_paneControl.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Shows the analysis results of the window (citations with their signals, and entities).
        /// </summary>
        /// <param name="context">The results; null when the analysis found nothing to ask.</param>
        public void ContextChanged(Context context)
        {
            // An analysis with nothing to show removes the tab instead of leaving an empty list.
            if (context == null || (context.Citations.Count == 0 && context.Entities.Count == 0))
            {
                PaneControl.RemoveList(AnalysisTab);
                return;
            }

            var items = new List<object>();
            items.AddRange(context.Citations.Select(c => (object)new CitationItem(c)));
            // Entities are shown as plain "Kind: Text" lines, not CitationItem objects, so they
            // cannot be opened or pinned.
            items.AddRange(context.Entities.Select(e => (object)(e.Kind + ": " + e.Text)));
            PaneControl.ShowList(AnalysisTab, items, -1);
        }

        /// <summary>
        /// Shows the cited documents of the window, with one of them selected, and the pane.
        /// </summary>
        /// <param name="citation">The selected citation.</param>
        /// <param name="index">The 1-based position of the selected citation.</param>
        /// <param name="context">The results.</param>
        /// <param name="count">The number of cited documents.</param>
        public void ShowCitedCases(ICitation citation, int index, Context context, int count)
        {
            if (context == null)
            {
                return;
            }

            // Only citations that were found are listed; the others stay in the context.
            List<object> items = context.Citations.Where(c => c.IsFound).Select(c => (object)new CitationItem(c)).ToList();
            // Turns the 1-based index into a list position, capped at count. For example, index 5
            // with count 3 selects position 2, and index 0 gives -1.
            PaneControl.ShowList(CitedCasesTab, items, Math.Min(index, count) - 1);
            AddInTrace.WriteLine("Cited cases shown: " + count + (citation == null ? string.Empty : ", first " + citation.Name));
        }

        /// <summary>
        /// Takes the cited documents off the pane and their signals off the document.
        /// </summary>
        public void UndoShowCitedCases()
        {
            m_paneControl.RemoveList(CitedCasesTab);

            // Removing the cited cases also takes their signals off the document.
            UndoShepardize();
        }

        /// <summary>
        /// Takes the Shepard's signals off the document and the citations off the results.
        /// </summary>
        /// <param name="sender">The sender of the event that asked it, if any.</param>
        /// <param name="e">The event data, if any.</param>
        public void UndoShepardize(object sender = null, EventArgs e = null)
        {
            // The signals and hyperlinks are taken off the document while the context still holds
            // them. Only then are the citations cleared.
            Context context = m_window.Context;
            DocumentMarkup.RemoveSignals(m_window.Document, context.SignalPositions);
            DocumentMarkup.RemoveHyperlinks(context.Hyperlinks);
            context.ClearCitations();
            m_window.IsLinkShepSignalsClicked = false;
            // The analysis tab is redrawn only if it is open, so an undo never brings back a tab
            // the user closed.
            RefreshAnalysis();
        }

        /// <summary>
        /// Takes the entity colouring off the document and the entities off the results.
        /// </summary>
        public void UndoAnalyzeEntities()
        {
            // Fonts are restored before the saved fonts are cleared. A second undo then has
            // nothing left to restore.
            DocumentMarkup.RestoreFonts(m_window.Document, m_window.AnalyzedRangeFonts);
            m_window.AnalyzedRangeFonts.Clear();
            m_window.Context.Entities.Clear();
            RefreshAnalysis();
        }

        /// <summary>
        /// Takes the whole analysis off the document and the pane.
        /// </summary>
        public void UndoAnalyze()
        {
            // Each undo step refreshes the analysis tab on its own. The window counts as not
            // analysed only after both steps have run.
            UndoShepardize();
            UndoAnalyzeEntities();
            m_window.IsAnalyzed = false;
            m_paneControl.RemoveList(AnalysisTab);
        }

        /// <summary>
        /// Shows on the pane that an analysis runs.
        /// </summary>
        public void ShowMarqueeProgressBarOnRightPane()
        {
            // Clears any earlier cancel so it cannot stop the new analysis.
            IsCancelClicked = false;
            PaneControl.SetStatus("Analysing the document...", true);
        }

        /// <summary>
        /// Hides the analysis progress of the pane.
        /// </summary>
        public void HideMarqueeProgressBarOnRightPane()
        {
            HideProgressBarOnRightPane();
        }

        /// <summary>
        /// Shows on the pane that an analysis is being undone.
        /// </summary>
        public void ShowUndoMarqueeProgressBarOnRightPane()
        {
            PaneControl.SetStatus("Removing the analysis...", false);
        }

        /// <summary>
        /// Hides the undo progress of the pane.
        /// </summary>
        public void HideUndoMarqueeProgressBarOnRightPane()
        {
            HideProgressBarOnRightPane();
        }

        /// <summary>
        /// Hides any progress of the pane.
        /// </summary>
        public void HideProgressBarOnRightPane()
        {
            m_paneControl.SetStatus(null, false);
        }

        /// <summary>
        /// Searches the research service and shows the results.
        /// </summary>
        /// <param name="searchText">The search words.</param>
        /// <param name="page">The source to search.</param>
        public void Search(string searchText, string page)
        {
            // The window keeps an empty string for a null search, but the search itself gets the
            // text as passed.
            m_window.SearchText = searchText ?? string.Empty;
            List<DTCitations> results = ResearchServiceClient.Search(searchText, page);
            ShowResults(SearchTab, results, "No documents match \"" + searchText + "\".");
            m_window.ShowCustomTaskPane();
        }

        /// <summary>
        /// Shows the suggested documents for a passage.
        /// </summary>
        /// <param name="suggestions">The suggestions.</param>
        public void ShowSuggestions(List<DTCitations> suggestions)
        {
            ShowResults(SuggestionsTab, suggestions, "No suggestions for the selected text.");
            m_window.ShowCustomTaskPane();
        }

        /// <summary>
        /// Shows the pinned items of the mail.
        /// </summary>
        public void ShowPinnedItems()
        {
            // Pins belong to a mail id, which is created here if the mail has none yet.
            Guid mailId = m_window.GetOrCreateMailId();
            var items = m_window.Manager.ClientFacade.UserStorageArea.GetPinnedItems(mailId, string.Empty, false);
            // Null means the store could not be read. An empty list is valid and shows an empty
            // tab with nothing selected.
            if (items == null)
            {
                throw new TelbenoServiceException("The pinned items cannot be read.");
            }

            // A preview is added after " - " only when there is one, as in "Title - note". The
            // first item is selected when there are any.
            PaneControl.ShowList(PinnedItemsTab, items.Select(p => (object)(p.Title + (string.IsNullOrEmpty(p.NotesPreview) ? string.Empty : " - " + p.NotesPreview))), items.Count > 0 ? 0 : -1);
            m_window.ShowCustomTaskPane();
        }

        /// <summary>
        /// Shows the active matters site of the user.
        /// </summary>
        public void ShowSharepointSite()
        {
            string site = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ActiveMattersUrl");
            // The configured address is shown as a plain line of text.
            PaneControl.ShowList(ActiveMattersTab, new object[] { string.IsNullOrEmpty(site) ? "No Active Matters site is configured." : site }, -1);
            m_window.ShowCustomTaskPane();
        }

        /// <summary>
        /// Opens the research pane for a search.
        /// </summary>
        /// <param name="paneVisible">Whether the pane is already visible (it then keeps its place).</param>
        public void OpenRhp(bool paneVisible)
        {
            // Selected text takes priority. It is searched, and Search shows the pane whatever
            // paneVisible says.
            if (!string.IsNullOrEmpty(m_window.SelectedText))
            {
                Search(m_window.SelectedText, string.Empty);
                return;
            }

            // Shows the current search list again, which brings the Search tab forward.
            PaneControl.ShowList(SearchTab, PaneControl.GetItems(SearchTab), -1);
            if (!paneVisible)
            {
                m_window.ShowCustomTaskPane();
            }
        }

        /// <summary>
        /// Opens the research pane on the practice advice.
        /// </summary>
        /// <param name="paneVisible">Whether the pane is already visible.</param>
        public void OpenLPARhp(bool paneVisible)
        {
            ShowPracticeAdvice(string.Empty, "LPABrowse");
            if (paneVisible)
            {
                return;
            }

            m_window.ShowCustomTaskPane();
        }

        /// <summary>
        /// Shows the practice advice for a text, or all of it to browse.
        /// </summary>
        /// <param name="searchText">The text, empty to browse.</param>
        /// <param name="mode">"PracticeAdvice" to search, "LPABrowse" to browse.</param>
        public void ShowPracticeAdvice(string searchText, string mode)
        {
            // Browsing ignores the text and searches with an empty string. The source is always
            // PracticeAdvice.
            List<DTCitations> results = ResearchServiceClient.Search(mode == "LPABrowse" ? string.Empty : searchText, "PracticeAdvice");
            ShowResults(PracticeAdviceTab, results, "No practice advice found.");
            m_window.ShowCustomTaskPane();
        }

        /// <summary>
        /// Shows the work folders of the user (the folders under WorkFolders of the user folder).
        /// </summary>
        public void OpenWorkFolders()
        {
            // The user folder path is joined without a separator, so it has to end with one.
            string root = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "WorkFolders";
            // Creates the folder on first use; an existing folder is left as it is. GetDirectories
            // can then read it.
            Directory.CreateDirectory(root);
            List<object> folders = Directory.GetDirectories(root).Select(d => (object)Path.GetFileName(d)).OrderBy(d => d).ToList();
            if (folders.Count == 0)
            {
                // The placeholder is a plain string, so opening or pinning it does nothing.
                folders.Add("No work folders yet.");
            }

            PaneControl.ShowList(WorkFoldersTab, folders, -1);
            m_window.ShowCustomTaskPane();
        }

        /// <summary>
        /// Shows a result list, or a line saying it is empty.
        /// </summary>
        /// <param name="tab">The tab.</param>
        /// <param name="results">The results.</param>
        /// <param name="emptyText">The line shown when there are none.</param>
        private void ShowResults(string tab, List<DTCitations> results, string emptyText)
        {
            List<object> items = results.Select(c => (object)new CitationItem(c)).ToList();
            if (items.Count == 0)
            {
                // An empty result shows one explanatory line, which is a string and cannot be
                // opened or pinned.
                items.Add(emptyText);
            }

            PaneControl.ShowList(tab, items, -1);
        }

        /// <summary>
        /// Shows the analysis tab again after a part of the analysis was undone.
        /// </summary>
        private void RefreshAnalysis()
        {
            if (m_paneControl.TabTitles.Contains(AnalysisTab))
            {
                ContextChanged(m_window.Context);
            }
        }

        /// <summary>
        /// Shows the text of the document of a list item.
        /// </summary>
        /// <param name="item">The item.</param>
        private void OpenItem(object item)
        {
            // Entity lines, placeholders and citations that were not found are ignored.
            CitationItem citationItem = item as CitationItem;
            if (citationItem == null || !citationItem.Citation.IsFound)
            {
                return;
            }

            string html = ResearchServiceClient.GetText(citationItem.Citation.DocumentUrl);
            // Closing block tags and line breaks become new lines before the other tags are
            // stripped, so paragraphs stay apart. Entities are decoded last, so a decoded "<" is
            // never taken for a tag. For example, "<p>A &amp; B</p><p>C</p>" gives "A & B", a new
            // line, then "C"; Trim drops the final new line.
            string text = Regex.Replace(html, "</(title|h1|h2|p|div)>|<br */?>", Environment.NewLine, RegexOptions.IgnoreCase);
            PaneControl.ShowDocumentText(System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", string.Empty)).Trim());
        }

        /// <summary>
        /// Pins the document of a list item to the mail.
        /// </summary>
        /// <param name="item">The item.</param>
        private void PinItem(object item)
        {
            CitationItem citationItem = item as CitationItem;
            if (citationItem == null || !citationItem.Citation.IsFound)
            {
                return;
            }

            Guid mailId = m_window.GetOrCreateMailId();
            // The citation is pinned with its own text and empty notes.
            m_window.Manager.ClientFacade.UserStorageArea.Pin(mailId, Context.ToCitation(citationItem.Citation), citationItem.Citation.CitationText, string.Empty);
        }

        /// <summary>
        /// A citation shown in a list of the pane.
        /// </summary>
        public class CitationItem
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="CitationItem"/> class.
            /// </summary>
            /// <param name="citation">The citation.</param>
            public CitationItem(DTCitations citation)
            {
                Citation = citation;
            }

            /// <summary>Gets the citation.</summary>
            public DTCitations Citation { get; private set; }

            /// <summary>
            /// Shows the signal, the case name and the citation.
            /// </summary>
            /// <returns>The line of the list.</returns>
            public override string ToString()
            {
                // The signal prefix is shown only when the signal is non-zero and has a name. The
                // line then reads "[name] " followed by the citation's own text.
                string signal = Citation.Signal == 0 || string.IsNullOrEmpty(Citation.SignalName) ? string.Empty : "[" + Citation.SignalName + "] ";
                return signal + Citation;
            }
        }
    }
}
