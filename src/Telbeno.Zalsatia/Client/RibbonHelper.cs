namespace Telbeno.Zalsatia.Client
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Telbeno.LMO.Manager.Client;
    using Telbeno.Zalsatia.ClientProxy;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Diagnostics;
    using Telbeno.Zalsatia.Dialogs;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Ribbon;
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// The document tool jobs the ribbon and the Outlook 2007 toolbar start on an office window.
    /// </summary>
    public static class RibbonHelper
    {
        /// <summary>
        /// Runs the background analysis of the mail of a window (or undoes it): finds the citations and entities,
        /// asks their signals and documents, marks the document and shows the results on the pane.
        /// </summary>
        /// <param name="window">The office window.</param>
        /// <param name="isPressed">True to analyse, false to undo the analysis.</param>
        /// <param name="worker">The worker running the job, whose cancellation stops it; null when run directly.</param>
        /// <param name="selectedRange">The range to analyse instead of the whole document, if any.</param>
        public static void ExecuteAnalyze(IOfficeWindow window, bool isPressed, BackgroundWorker worker, Word.Range selectedRange)
        {
            if (window == null || window.Document == null)
            {
                return;
            }

            // Undone first so a second analysis does not stack marks on the first. When isPressed
            // is false, this undo is the whole job.
            ExecuteUndoAnalyze(window);
            if (!isPressed)
            {
                return;
            }

            // Pane updates go through Notifier.Post because the job can run on the worker's
            // thread.
            window.Notifier.Post(() => window.Notifier.ShowMarqueeProgressBarOnRightPane());
            // Set before the try so the finally clears it on every exit: cancellation, exception
            // or success.
            window.IsProcessing = true;
            try
            {
                Word.Range range = selectedRange ?? window.Document.Content;
                TelbenoDocument document = window.TelbenoDocument;
                // The document is told where the analysed text starts in the whole body.
                document.SetRange(range.Start, range.Text);
                List<DTCitations> citations = ResearchServiceClient.FindCitations(document.Text);
                foreach (DTCitations citation in citations)
                {
                    // The service returns offsets into the range's text. Adding range.Start turns
                    // them into document positions, e.g. a selection at 120 with a citation found
                    // at 5 gives 125.
                    citation.Start += range.Start;
                }

                // Checked between the service calls. An early return leaves IsAnalyzed false, as
                // the undo above set it, and the document unmarked.
                if (IsCancelled(window, worker))
                {
                    return;
                }

                BackgroundFunction.GetCitationQueryString(citations);
                Context context = new AnalyzeManager().Analyze(DakotaServiceClient.CitationsAndEntities, window.Context, document, citations);
                if (IsCancelled(window, worker))
                {
                    return;
                }

                var background = new BackgroundFunction(DocumentWindowManager.GetDocumentWindow(window.Document));
                background.ExecuteAnalyze(new AnalyzeEventArgs { Context = context, IsDTCitation = true }, null, false);
                OfficeWindow officeWindow = window as OfficeWindow;
                if (officeWindow != null)
                {
                    // The original fonts are kept so a later undo can restore the coloured ranges.
                    officeWindow.AnalyzedRangeFonts = background.m_analyzedRangeFonts;
                }

                window.IsAnalyzed = true;
                // Background stays pressed only when the analysis found at least one citation or
                // entity.
                window.IsBackgroundClicked = background.CitationsCount > 0 || background.EntitiesCount > 0;
                window.Notifier.Post(() => window.Notifier.ContextChanged(context));
            }
            finally
            {
                window.IsProcessing = false;
            }
        }

        /// <summary>
        /// Takes the analysis of a window off its document and pane.
        /// </summary>
        /// <param name="window">The office window.</param>
        public static void ExecuteUndoAnalyze(IOfficeWindow window)
        {
            if (window == null)
            {
                return;
            }

            window.Notifier.Post(() => window.Notifier.UndoAnalyze());
            window.IsBackgroundClicked = false;
            window.IsAnalyzed = false;
        }

        /// <summary>
        /// Shows the documents the research service suggests for the selected text of a window.
        /// </summary>
        /// <param name="window">The office window.</param>
        public static void ExecuteSuggest(IOfficeWindow window)
        {
            if (window == null)
            {
                return;
            }

            string text = window.SelectedText;
            if (string.IsNullOrEmpty(text))
            {
                DialogService.ShowDialog("Please select text in the document before clicking the Suggest button.",
                    TelbenoConfiguration.TelbenoConfigurationInstance.BrandName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            window.Notifier.ShowSuggestions(ResearchServiceClient.Suggest(text));
        }

        /// <summary>
        /// Logs a search of the Outlook 2007 toolbar.
        /// </summary>
        /// <param name="page">The source searched.</param>
        /// <param name="category">The instrumentation category, if any.</param>
        /// <param name="officeApplication">The Office application.</param>
        /// <param name="searchOption">The search option chosen.</param>
        public static void InstrumentSearchLog(string page, string category, string officeApplication, string searchOption)
        {
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData("Search:" + page, category, officeApplication, "SearchOption:" + searchOption));
        }

        /// <summary>
        /// Shows or hides the pane of a window as its Show Pane button is pressed or released.
        /// </summary>
        /// <param name="window">The office window.</param>
        public static void ShowPaneClicked(IOfficeWindow window)
        {
            if (window == null)
            {
                return;
            }

            if (window.IsShowPanePressed)
            {
                window.ShowCustomTaskPane();
            }
            else
            {
                window.HideCustomTaskPane();
            }

            window.ShowNormalCursor();
        }

        /// <summary>
        /// Shows the pinned items of the mail of a window on its pane.
        /// </summary>
        /// <param name="window">The office window.</param>
        /// <param name="showPane">Whether the pane is brought forward.</param>
        public static void ExecuteShowPinnedItemList(IOfficeWindow window, bool showPane)
        {
            if (window == null)
            {
                return;
            }

            window.Notifier.ShowPinnedItems();
            window.IsPinnedItemsPressed = true;
            if (showPane)
            {
                window.ShowCustomTaskPane();
            }

            AddInTrace.WriteLine("Pinned items shown");
        }

        /// <summary>
        /// Tells whether the user cancelled the running analysis.
        /// </summary>
        /// <param name="window">The office window.</param>
        /// <param name="worker">The worker running the job.</param>
        /// <returns>True when cancelled.</returns>
        private static bool IsCancelled(IOfficeWindow window, BackgroundWorker worker)
        {
            return window.Notifier.IsCancelClicked || (worker != null && worker.CancellationPending);
        }
    }
}
