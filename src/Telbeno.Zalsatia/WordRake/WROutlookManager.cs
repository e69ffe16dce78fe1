using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;
using OutlookInterop = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.WordRake
{
    /// <summary>
    /// WordRake for the mail being written in Outlook: finds wordy phrases in the text of the mail's Word document
    /// ("in order to", "at this point in time", "due to the fact that", ...), offers a shorter wording for each as a
    /// suggestion, selects the suggestions one after the other, and rewrites the text of the ones accepted.
    /// There is one rake in the add-in: every manager (<see cref="Current"/>, or one created with new) works on it.
    /// </summary>
    public class WROutlookManager
    {
        /// <summary>
        /// The built-in list of wordy phrases and their shorter wording.
        /// </summary>
        private static readonly string[,] Phrases =
        {
            { "in order to", "to" },
            { "at this point in time", "now" },
            { "at the present time", "now" },
            { "due to the fact that", "because" },
            { "owing to the fact that", "because" },
            { "in light of the fact that", "because" },
            { "for the reason that", "because" },
            { "in spite of the fact that", "although" },
            { "despite the fact that", "although" },
            { "for the purpose of", "to" },
            { "in the event that", "if" },
            { "with regard to", "about" },
            { "with respect to", "about" },
            { "in regard to", "about" },
            { "prior to", "before" },
            { "subsequent to", "after" },
            { "in the near future", "soon" },
            { "is able to", "can" },
            { "are able to", "can" },
            { "has the ability to", "can" },
            { "a large number of", "many" },
            { "the majority of", "most" },
            { "in close proximity to", "near" },
            { "until such time as", "until" },
            { "on a daily basis", "daily" },
            { "in the absence of", "without" },
            { "a sufficient number of", "enough" },
            { "at all times", "always" },
            { "each and every", "every" },
            { "first and foremost", "first" },
            { "during the course of", "during" },
            { "in the course of", "during" },
            { "in excess of", "more than" },
            { "pursuant to", "under" },
            { "whether or not", "whether" }
        };

        private static readonly WordRakeOutlookManager m_current = new WordRakeOutlookManager();
        private static readonly object m_lock = new object();
        private static List<KeyValuePair<Regex, string>> m_rules;
        private static Word.Document m_document;
        private static List<Suggestion> m_suggestions = new List<Suggestion>();

        /// <summary>
        /// Gets the add-in's WordRake manager.
        /// </summary>
        public static WROutlookManager Current
        {
            get { return m_current; }
        }

        /// <summary>
        /// Prepares the rake: builds the rules of the phrase list and closes any rake in progress.
        /// </summary>
        public void InitWordRake()
        {
            lock (m_lock)
            {
                var rules = new List<KeyValuePair<Regex, string>>();
                for (int i = 0; i < Phrases.GetLength(0); i++)
                {
                    string pattern = @"\b" + string.Join(@"[ \u00A0]+", Phrases[i, 0].Split(' ').Select(Regex.Escape)) + @"\b";
                    rules.Add(new KeyValuePair<Regex, string>(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant), Phrases[i, 1]));
                }

                m_rules = rules;
                m_document = null;
                m_suggestions = new List<Suggestion>();
            }
        }

        /// <summary>
        /// Rakes the document of a window: finds its wordy phrases and makes them the pending suggestions
        /// (none is selected until <see cref="AcceptGotoNext"/> or <see cref="RejectGotoNext"/>).
        /// </summary>
        /// <param name="window">The window whose mail is raked.</param>
        public void PerformRake(IOfficeWindow window)
        {
            Word.Document document = window == null ? null : window.Document;
            if (document == null)
            {
                return;
            }

            if (m_rules == null)
            {
                InitWordRake();
            }

            string text = document.Content.Text ?? string.Empty;
            var found = new List<Suggestion>();
            foreach (KeyValuePair<Regex, string> rule in m_rules)
            {
                foreach (Match match in rule.Key.Matches(text))
                {
                    found.Add(new Suggestion(match.Index, match.Value, MatchCase(rule.Value, match.Value)));
                }
            }

            // Keep the first (then the longest) of overlapping phrases.
            var suggestions = new List<Suggestion>();
            foreach (Suggestion suggestion in found.OrderBy(s => s.Start).ThenByDescending(s => s.Original.Length))
            {
                if (suggestions.Count == 0 || suggestions[suggestions.Count - 1].End <= suggestion.Start)
                {
                    suggestions.Add(suggestion);
                }
            }

            lock (m_lock)
            {
                m_document = document;
                m_suggestions = suggestions;
            }

            Word.Selection selection = document.Application.Selection;
            selection.SetRange(selection.Start, selection.Start);
            AddInTrace.WriteLine("WordRake found " + suggestions.Count + " suggestion(s)");
        }

        /// <summary>
        /// Accepts the selected suggestion (rewrites its text), then selects the next pending one.
        /// Without a selected suggestion, selects the first pending one after the cursor.
        /// </summary>
        public void AcceptGotoNext()
        {
            Suggestion selected = SelectedSuggestion();
            int position = CursorPosition();
            if (selected != null)
            {
                position = AcceptSuggestion(selected);
            }

            SelectNext(position);
        }

        /// <summary>
        /// Accepts the selected suggestion: rewrites its text with the shorter wording.
        /// </summary>
        public void Accept()
        {
            Suggestion selected = SelectedSuggestion();
            if (selected != null)
            {
                int position = AcceptSuggestion(selected);
                m_document.Application.Selection.SetRange(position, position);
            }
        }

        /// <summary>
        /// Rejects the selected suggestion: leaves its text as it is.
        /// </summary>
        public void Reject()
        {
            Suggestion selected = SelectedSuggestion();
            if (selected != null)
            {
                RemoveSuggestion(selected);
                m_document.Application.Selection.SetRange(selected.End, selected.End);
            }
        }

        /// <summary>
        /// Rejects the selected suggestion, then selects the next pending one.
        /// </summary>
        public void RejectGotoNext()
        {
            Suggestion selected = SelectedSuggestion();
            int position = CursorPosition();
            if (selected != null)
            {
                RemoveSuggestion(selected);
                position = selected.End;
            }

            SelectNext(position);
        }

        /// <summary>
        /// Rejects every pending suggestion of the rake.
        /// </summary>
        public void RejectAll()
        {
            lock (m_lock)
            {
                m_suggestions = new List<Suggestion>();
            }
        }

        /// <summary>
        /// Rejects every pending suggestion of a window's document.
        /// </summary>
        /// <param name="window">The window.</param>
        public void RejectAll(IOfficeWindow window)
        {
            if (IsRakedDocument(window == null ? null : window.Document))
            {
                RejectAll();
            }
        }

        /// <summary>
        /// Gets whether the rake has pending suggestions.
        /// </summary>
        /// <returns>True if a suggestion is neither accepted nor rejected.</returns>
        public bool HasPendingSuggestion()
        {
            return m_document != null && m_suggestions.Count > 0;
        }

        /// <summary>
        /// Gets whether the mail of an inspector has pending suggestions.
        /// </summary>
        /// <param name="inspector">The mail's inspector.</param>
        /// <returns>True if the rake of the inspector's mail has pending suggestions.</returns>
        public bool HasPendingSuggestion(OutlookInterop.Inspector inspector)
        {
            return inspector != null && IsRakedDocument(inspector.WordEditor as Word.Document) && HasPendingSuggestion();
        }

        /// <summary>
        /// Gets whether the document of a window has pending suggestions.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns>True if the rake of the window's document has pending suggestions.</returns>
        public bool IsDocHasPendingSuggestion(IOfficeWindow window)
        {
            return window != null && IsRakedDocument(window.Document) && HasPendingSuggestion();
        }

        /// <summary>
        /// Gets whether the selection in a window's document is on a pending suggestion.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <returns>True if the selected text lies within a pending suggestion.</returns>
        public bool IsSuggestionSelected(IOfficeWindow window)
        {
            return window != null && IsRakedDocument(window.Document) && SelectedSuggestion() != null;
        }

        /// <summary>
        /// Ends the rake: drops its pending suggestions and leaves the document.
        /// </summary>
        public void CloseRake()
        {
            lock (m_lock)
            {
                m_suggestions = new List<Suggestion>();
                m_document = null;
            }
        }

        /// <summary>
        /// Gives the replacement the capitalisation of the first letter of the phrase it replaces.
        /// </summary>
        private static string MatchCase(string replacement, string original)
        {
            if (original.Length > 0 && char.IsUpper(original[0]) && replacement.Length > 0)
            {
                return char.ToUpperInvariant(replacement[0]) + replacement.Substring(1);
            }

            return replacement;
        }

        /// <summary>
        /// Gets whether a document is the one being raked.
        /// </summary>
        private static bool IsRakedDocument(Word.Document document)
        {
            return document != null && ReferenceEquals(document, m_document);
        }

        /// <summary>
        /// Gets the position of the cursor in the raked document (0 without one).
        /// </summary>
        private static int CursorPosition()
        {
            return m_document == null ? 0 : m_document.Application.Selection.Start;
        }

        /// <summary>
        /// Gets the pending suggestion the selection of the raked document lies within, or null. A bare cursor
        /// selects no suggestion: a suggestion is selected by the rake (go to next) or by the user selecting its text.
        /// </summary>
        private static Suggestion SelectedSuggestion()
        {
            if (m_document == null)
            {
                return null;
            }

            Word.Selection selection = m_document.Application.Selection;
            int start = selection.Start;
            int end = selection.End;
            lock (m_lock)
            {
                return m_suggestions.FirstOrDefault(s => end > start && start >= s.Start && end <= s.End);
            }
        }

        /// <summary>
        /// Selects the first pending suggestion at or after a position, else the first one.
        /// </summary>
        private static void SelectNext(int position)
        {
            Suggestion next;
            lock (m_lock)
            {
                next = m_suggestions.FirstOrDefault(s => s.Start >= position) ?? m_suggestions.FirstOrDefault();
            }

            if (next != null)
            {
                m_document.Application.Selection.SetRange(next.Start, next.End);
            }
        }

        /// <summary>
        /// Rewrites the text of a suggestion and moves the later suggestions by the change of length.
        /// </summary>
        /// <returns>The position after the new wording.</returns>
        private static int AcceptSuggestion(Suggestion suggestion)
        {
            object start = suggestion.Start;
            object end = suggestion.End;
            Word.Range range = m_document.Range(ref start, ref end);
            RemoveSuggestion(suggestion);
            if (!string.Equals(range.Text, suggestion.Original, StringComparison.Ordinal))
            {
                // The text was edited since the rake: the suggestion no longer applies.
                return suggestion.End;
            }

            range.Text = suggestion.Replacement;
            int shift = suggestion.Replacement.Length - suggestion.Original.Length;
            lock (m_lock)
            {
                foreach (Suggestion later in m_suggestions.Where(s => s.Start >= suggestion.End))
                {
                    later.Start += shift;
                }
            }

            return suggestion.Start + suggestion.Replacement.Length;
        }

        /// <summary>
        /// Removes a suggestion from the pending ones.
        /// </summary>
        private static void RemoveSuggestion(Suggestion suggestion)
        {
            lock (m_lock)
            {
                m_suggestions.Remove(suggestion);
            }
        }

        /// <summary>
        /// A wordy phrase of the document and its shorter wording.
        /// </summary>
        private sealed class Suggestion
        {
            public Suggestion(int start, string original, string replacement)
            {
                Start = start;
                Original = original;
                Replacement = replacement;
            }

            /// <summary>Gets or sets the position of the phrase in the document.</summary>
            public int Start { get; set; }

            /// <summary>Gets the position after the phrase.</summary>
            public int End
            {
                get { return Start + Original.Length; }
            }

            /// <summary>Gets the phrase.</summary>
            public string Original { get; private set; }

            /// <summary>Gets the shorter wording.</summary>
            public string Replacement { get; private set; }
        }
    }
}
