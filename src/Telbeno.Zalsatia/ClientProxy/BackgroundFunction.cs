namespace Telbeno.Zalsatia.ClientProxy
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Helper;
    using Telbeno.Zalsatia.Helper.ViewModels;
    using Telbeno.Zalsatia.Logger;
    using Telbeno.Zalsatia.Ribbon;
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// A document as the document tools read it: its text, or the text of the analysed range, and where that range starts.
    /// </summary>
    public class TelbenoDocument
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TelbenoDocument"/> class on the whole document.
        /// </summary>
        /// <param name="document">The Word document.</param>
        public TelbenoDocument(Word.Document document)
        {
            Document = document;
            // Content.Text can come back null, so Text is never null: a null document or an empty
            // body both give an empty string the tools can read without a check.
            Text = document == null ? string.Empty : document.Content.Text ?? string.Empty;
            // The whole document is one range starting at position 0.
            RangeOffsets = new List<int> { 0 };
        }

        /// <summary>Gets the Word document.</summary>
        public Word.Document Document { get; private set; }

        /// <summary>Gets the analysed text.</summary>
        public string Text { get; private set; }

        /// <summary>Gets the document positions the analysed ranges start at.</summary>
        public List<int> RangeOffsets { get; private set; }

        /// <summary>
        /// Narrows the analysis to a range of the document.
        /// </summary>
        /// <param name="offset">The document position of the range.</param>
        /// <param name="text">The text of the range.</param>
        public void SetRange(int offset, string text)
        {
            Text = text ?? string.Empty;
            // The offsets are replaced, not appended, so only one range is analysed at a time and
            // earlier offsets are dropped.
            RangeOffsets = new List<int> { offset };
        }
    }

    /// <summary>
    /// The Word document of an office window, as the background functions mark it.
    /// </summary>
    public class DocumentWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentWindow"/> class.
        /// </summary>
        /// <param name="document">The Word document.</param>
        /// <param name="officeWindow">The office window showing it, if known.</param>
        public DocumentWindow(Word.Document document, IOfficeWindow officeWindow)
        {
            Document = document;
            OfficeWindow = officeWindow;
        }

        /// <summary>Gets the Word document.</summary>
        public Word.Document Document { get; private set; }

        /// <summary>Gets the office window showing the document.</summary>
        public IOfficeWindow OfficeWindow { get; private set; }
    }

    /// <summary>
    /// Finds the document window of a Word document.
    /// </summary>
    public static class DocumentWindowManager
    {
        /// <summary>
        /// Gets the document window of a Word document.
        /// </summary>
        /// <param name="document">The Word document.</param>
        /// <returns>The document window.</returns>
        public static DocumentWindow GetDocumentWindow(Word.Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            // The office window is looked up once, here; the DocumentWindow keeps whatever was
            // found and does not look again.
            return new DocumentWindow(document, Client.OfficeWindowManager.Current.HaveOfficeWindow(document));
        }
    }

    /// <summary>
    /// Applies the results of an analysis to the document: Shepard's signals before the citations, links to the cited
    /// documents, colour on the entities; and records what it did so that the Undo steps can take it back.
    /// </summary>
    public class BackgroundFunction
    {
        /// <summary>
        /// The ranges the analysis coloured, with their colour before.
        /// </summary>
        public List<AnalyzedRange> m_analyzedRangeFonts = new List<AnalyzedRange>();

        /// <summary>
        /// The document window the results go to.
        /// </summary>
        private readonly DocumentWindow m_documentWindow;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundFunction"/> class.
        /// </summary>
        /// <param name="documentWindow">The document window the results go to.</param>
        public BackgroundFunction(DocumentWindow documentWindow)
        {
            if (documentWindow == null)
            {
                throw new ArgumentNullException("documentWindow");
            }

            m_documentWindow = documentWindow;
        }

        /// <summary>Gets the results applied.</summary>
        public Context Context { get; private set; }

        /// <summary>Gets the number of known cited documents marked.</summary>
        public int CitationsCount { get; private set; }

        /// <summary>Gets the number of entities marked.</summary>
        public int EntitiesCount { get; private set; }

        /// <summary>Gets the first known cited document.</summary>
        public ICitation FirstCitation
        {
            // GetCitation counts only citations with IsFound, so this is the first known citation,
            // not the first one found. It is null when no citation is known or nothing was
            // applied.
            get { return Context == null ? null : Context.GetCitation(0); }
        }

        /// <summary>
        /// Builds the query of an analysis from the citations found: one normalized citation a line.
        /// </summary>
        /// <param name="citations">The citations found.</param>
        public static void GetCitationQueryString(List<DTCitations> citations)
        {
            // Citations without a normalized form are dropped and repeats are asked once. For
            // example, "A", "B", "A" and "" give "A\nB". A null list sets the query to empty.
            DakotaServiceClient.CitationsAndEntities = citations == null
                ? string.Empty
                : string.Join("\n", citations.Select(c => c.NormalizedCitation).Where(c => !string.IsNullOrEmpty(c)).Distinct());
        }

        /// <summary>
        /// Applies a background analysis: signals and links on the known citations, colour on the entities.
        /// </summary>
        /// <param name="args">The analysis.</param>
        /// <param name="progress">The progress view to update, if any.</param>
        /// <param name="citationsOnly">Whether only citations are marked (practical guidance).</param>
        public void ExecuteAnalyze(AnalyzeEventArgs args, ProgressFormViewModel progress, bool citationsOnly)
        {
            // Signals and links are always applied here and never narrowed to negative ones;
            // citationsOnly only turns entity colouring off.
            Apply(args, progress, !citationsOnly, false, true, true);
        }

        /// <summary>
        /// Applies a Shepardize or Get Cited Documents job.
        /// </summary>
        /// <param name="args">The analysis.</param>
        /// <param name="progress">The progress view to update, if any.</param>
        /// <param name="includeEntities">Whether the entities are coloured too.</param>
        /// <param name="onlySignalsQualifyingAdverse">Whether only negative signals (warning, questioned, caution) are shown.</param>
        /// <param name="dontShowSignal">Whether no signal is shown.</param>
        /// <param name="includeHyperlink">Whether the citations are linked to their documents.</param>
        public void ExecuteShepardize(AnalyzeEventArgs args, ProgressFormViewModel progress, bool includeEntities, bool onlySignalsQualifyingAdverse, bool dontShowSignal, bool includeHyperlink)
        {
            // dontShowSignal is inverted into showSignals.
            Apply(args, progress, includeEntities, onlySignalsQualifyingAdverse, !dontShowSignal, includeHyperlink);
        }

        /// <summary>
        /// Puts the citations of the results in document order.
        /// </summary>
        public void SortAllCitations()
        {
            if (Context != null)
            {
                // SetCitations sorts into a new list, so anyone holding the old Citations list
                // keeps the old order.
                Context.SetCitations(Context.Citations);
            }
        }

        /// <summary>
        /// Marks the document with the results.
        /// </summary>
        /// <param name="args">The analysis.</param>
        /// <param name="progress">The progress view.</param>
        /// <param name="includeEntities">Whether the entities are coloured.</param>
        /// <param name="onlyAdverse">Whether only negative signals are shown.</param>
        /// <param name="showSignals">Whether signals are shown.</param>
        /// <param name="includeHyperlink">Whether citations are linked.</param>
        private void Apply(AnalyzeEventArgs args, ProgressFormViewModel progress, bool includeEntities, bool onlyAdverse, bool showSignals, bool includeHyperlink)
        {
            // With no args or no results, Context becomes null, both counts go to zero, and the
            // document is left untouched.
            Context = args == null ? null : args.Context;
            if (Context == null)
            {
                CitationsCount = 0;
                EntitiesCount = 0;
                return;
            }

            if (progress != null)
            {
                progress.UpdateProgress("ApplyingResults");
            }

            Word.Document document = m_documentWindow.Document;
            if (document.ProtectionType == Word.WdProtectionType.wdAllowOnlyReading)
            {
                // A received mail opens read-only: it is unprotected for the markup, as the add-in does to remove broken links.
                object password = Type.Missing;
                ((Word._Document)document).Unprotect(ref password);
            }

            // Only citations the service knows get links and signals; the others stay unmarked.
            List<DTCitations> known = Context.Citations.Where(c => c.IsFound).ToList();
            if (includeEntities)
            {
                // The saved colours are replaced on each run that colours entities. A run without
                // entities keeps the list from the earlier run.
                m_analyzedRangeFonts = DocumentMarkup.ColourEntities(document, Context.Entities);
            }

            if (includeHyperlink)
            {
                // These lists are appended to, so repeated runs on the same Context accumulate
                // entries until ClearCitations empties them.
                Context.Hyperlinks.AddRange(DocumentMarkup.AddHyperlinks(document, known));
            }

            // Signals go last. Each picture shifts the text after it by one character, so
            // colouring and links must use the positions before any picture is inserted.
            if (showSignals)
            {
                List<DTCitations> signalled = known.Where(c => !onlyAdverse || IsAdverse(c.Signal)).ToList();
                Context.SignalPositions.AddRange(DocumentMarkup.AddSignals(document, signalled));
            }

            CitationsCount = Context.CitationCount;
            // EntitiesCount is zero when entities were not coloured, even if some were found.
            EntitiesCount = includeEntities ? Context.Entities.Count : 0;
            AddInTrace.WriteLine("Analysis applied: " + Context);
        }

        /// <summary>
        /// Tells whether a signal is negative.
        /// </summary>
        /// <param name="signal">The signal code.</param>
        /// <returns>True for warning, questioned and caution.</returns>
        private static bool IsAdverse(int signal)
        {
            return signal == (int)ShepardSignal.Warning || signal == (int)ShepardSignal.Questioned || signal == (int)ShepardSignal.Caution;
        }
    }

    /// <summary>
    /// The marks the analysis puts in a Word document, and their removal.
    /// </summary>
    internal static class DocumentMarkup
    {
        /// <summary>
        /// The font colour of the entities (blue).
        /// </summary>
        private const Word.WdColor EntityColor = (Word.WdColor)16711680;

        /// <summary>
        /// Inserts the Shepard's signal picture before each citation.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="citations">The citations, with document positions.</param>
        /// <returns>The positions of the inserted pictures, after all insertions.</returns>
        public static List<int> AddSignals(Word.Document document, IEnumerable<DTCitations> citations)
        {
            var positions = new List<int>();
            List<DTCitations> ordered = citations.OrderBy(c => c.Start).ToList();
            var inserted = new List<int>();
            // This walks from the last citation to the first. A picture inserted at a later
            // position leaves the earlier Start values valid.
            for (int i = ordered.Count - 1; i >= 0; i--)
            {
                string picture = SignalList.GetImageLocation(ordered[i].Signal);
                string path = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + picture;
                // A signal with no picture, or whose file is missing, is skipped and gets no
                // position.
                if (string.IsNullOrEmpty(picture) || !File.Exists(path))
                {
                    continue;
                }

                Word.Range at = document.Range(ordered[i].Start, ordered[i].Start);
                document.InlineShapes.AddPicture(path, false, true, at);
                inserted.Add(i);
            }

            // Each picture takes one character: a picture ends up after the pictures inserted before it in the text.
            inserted.Sort();
            // inserted was filled in descending order, so it is sorted first. For example,
            // pictures before citations at 10 and 40 end up at 10 and 41.
            for (int n = 0; n < inserted.Count; n++)
            {
                positions.Add(ordered[inserted[n]].Start + n);
            }

            return positions;
        }

        /// <summary>
        /// Takes the signal pictures off the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="positions">The positions of the pictures.</param>
        public static void RemoveSignals(Word.Document document, IEnumerable<int> positions)
        {
            if (document == null)
            {
                return;
            }

            // Removing from the highest position down keeps the positions still to remove valid.
            foreach (int position in positions.OrderByDescending(p => p))
            {
                Word.Range range = document.Range(position, position + 1);
                // A position whose character is no longer a single picture is left alone.
                if (range.InlineShapes.Count == 1)
                {
                    range.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Links each citation to its document (Word's Hyperlinks.Add).
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="citations">The known citations.</param>
        /// <returns>The links added.</returns>
        public static List<Word.Hyperlink> AddHyperlinks(Word.Document document, IEnumerable<DTCitations> citations)
        {
            var links = new List<Word.Hyperlink>();
            try
            {
                // Hyperlinks is late-bound, so only a binder failure is caught here. Links added
                // before the failure are still returned.
                dynamic hyperlinks = document.Hyperlinks;
                foreach (DTCitations citation in citations)
                {
                    Word.Range anchor = document.Range(citation.Start, citation.End);
                    links.Add((Word.Hyperlink)hyperlinks.Add(anchor, citation.DocumentUrl, Type.Missing, citation.ToString()));
                }
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException exception)
            {
                // A host whose Hyperlinks cannot add links: the citations stay unlinked (the pane still opens them).
                AddInTrace.WriteLine("The document cannot hold links: " + exception.Message);
            }

            return links;
        }

        /// <summary>
        /// Removes links added by the analysis, keeping their text.
        /// </summary>
        /// <param name="links">The links.</param>
        public static void RemoveHyperlinks(IEnumerable<Word.Hyperlink> links)
        {
            foreach (Word.Hyperlink link in links)
            {
                link.Delete();
            }
        }

        /// <summary>
        /// Colours the entities.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="entities">The entities, with document positions.</param>
        /// <returns>The coloured ranges with their colour before.</returns>
        public static List<AnalyzedRange> ColourEntities(Word.Document document, IEnumerable<DocumentEntity> entities)
        {
            var ranges = new List<AnalyzedRange>();
            foreach (DocumentEntity entity in entities)
            {
                Word.Range range = document.Range(entity.Start, entity.Start + entity.Length);
                // The colour is read before it is changed, so RestoreFonts can put it back.
                ranges.Add(new AnalyzedRange { Start = entity.Start, End = entity.Start + entity.Length, OriginalColor = range.Font.Color });
                range.Font.Color = EntityColor;
            }

            return ranges;
        }

        /// <summary>
        /// Gives coloured ranges their colour back.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="ranges">The ranges.</param>
        public static void RestoreFonts(Word.Document document, IEnumerable<AnalyzedRange> ranges)
        {
            if (document == null || ranges == null)
            {
                return;
            }

            foreach (AnalyzedRange analyzed in ranges)
            {
                // Start and End are the positions recorded when the range was coloured.
                document.Range(analyzed.Start, analyzed.End).Font.Color = analyzed.OriginalColor;
            }
        }
    }
}
