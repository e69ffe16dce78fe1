namespace Telbeno.ResearchService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// A document of the research service: a reported case (with its citation and Shepard's signal) or a practice note.
    /// </summary>
    public class ResearchDocument
    {
        /// <summary>Gets or sets the normalized citation (cases) or the id (practice notes).</summary>
        public string Cite { get; set; }

        /// <summary>Gets or sets the name of the document.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the Shepard's signal code (1 warning, 2 questioned, 3 caution, 4 positive, 5 neutral).</summary>
        public int Signal { get; set; }

        /// <summary>Gets or sets the source ("Cases" or "PracticeAdvice").</summary>
        public string Source { get; set; }

        /// <summary>Gets or sets the full text.</summary>
        public string Text { get; set; }

        /// <summary>Gets the name of the signal.</summary>
        public string SignalName
        {
            get { return Library.SignalNames[Signal]; }
        }
    }

    /// <summary>
    /// The data set of the service, and the searches over it.
    /// </summary>
    public static class Library
    {
        /// <summary>The names of the signal codes.</summary>
        public static readonly string[] SignalNames = { "None", "Warning", "Questioned", "Caution", "Positive", "Neutral", "Citing References" };

        /// <summary>A citation: volume, reporter, page.</summary>
        public static readonly Regex CitationPattern = new Regex(
            @"\b(?<vol>\d{1,4})\s+(?<rep>U\.\s?S\.|S\.\s?Ct\.|L\.\s?Ed\.(?:\s?2d)?|F\.\s?Supp\.(?:\s?[23]d)?|F\.(?:\s?(?:2d|3d|4th))?|[A-Z][a-z]{1,3}\.(?:\s?[23]d)?)\s+(?<page>\d{1,5})\b",
            RegexOptions.Compiled);

        /// <summary>The entities the service recognizes: a pattern and its kind.</summary>
        private static readonly KeyValuePair<Regex, string>[] m_entityPatterns =
        {
            Entity(@"\b(?:Chief\s+)?Justice\s+[A-Z][a-z]+\b", "Judge"),
            Entity(@"\bJudge\s+[A-Z][a-z]+\b", "Judge"),
            Entity(@"\b[A-Z][A-Za-z&]+(?:\s+[A-Z][A-Za-z&]+)*\s+(?:Inc\.|Corp\.|LLC|Ltd\.|LLP)", "Company"),
            Entity(@"\b(?:Supreme Court|Court of Appeals|District Court)\b", "Court"),
            Entity(@"\b(?:summary judgment|habeas corpus|res judicata|due process|equal protection|stare decisis|motion to suppress|separate but equal|judicial review)\b", "LegalTerm")
        };

        /// <summary>Words too common to suggest documents by.</summary>
        private static readonly HashSet<string> m_stopWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "that", "this", "with", "from", "have", "were", "which", "their", "there", "would", "could", "about", "court", "case", "also", "been", "into", "they", "them", "when", "what", "your"
        };

        /// <summary>The documents.</summary>
        public static readonly List<ResearchDocument> Documents = new List<ResearchDocument>
        {
            Case("347 U.S. 483", "Brown v. Board of Education", 4, "Brown v. Board of Education, 347 U.S. 483 (1954). The Supreme Court held that state laws establishing separate public schools for black and white students denied equal protection of the laws. Separate educational facilities are inherently unequal. The decision overruled the separate but equal doctrine of Plessy v. Ferguson, 163 U.S. 537, in public education."),
            Case("163 U.S. 537", "Plessy v. Ferguson", 1, "Plessy v. Ferguson, 163 U.S. 537 (1896). The Supreme Court upheld a state law requiring separate railway cars, announcing the separate but equal doctrine. Overruled by Brown v. Board of Education, 347 U.S. 483."),
            Case("410 U.S. 113", "Roe v. Wade", 1, "Roe v. Wade, 410 U.S. 113 (1973). The Supreme Court held that the due process clause protected a right to choose to have an abortion. Overruled by Dobbs v. Jackson Women's Health Organization, 597 U.S. 215."),
            Case("597 U.S. 215", "Dobbs v. Jackson Women's Health Organization", 4, "Dobbs v. Jackson Women's Health Organization, 597 U.S. 215 (2022). The Supreme Court held that the Constitution does not confer a right to abortion and overruled Roe v. Wade, 410 U.S. 113, returning the question to the states."),
            Case("384 U.S. 436", "Miranda v. Arizona", 3, "Miranda v. Arizona, 384 U.S. 436 (1966). Statements made in custodial interrogation are not admissible unless the suspect was warned of the right to remain silent and the right to counsel. Later decisions limited the remedy for a violation of the warnings."),
            Case("5 U.S. 137", "Marbury v. Madison", 4, "Marbury v. Madison, 5 U.S. 137 (1803). Chief Justice Marshall wrote that it is emphatically the province and duty of the judicial department to say what the law is, establishing judicial review of acts of Congress."),
            Case("372 U.S. 335", "Gideon v. Wainwright", 4, "Gideon v. Wainwright, 372 U.S. 335 (1963). The Sixth Amendment right to counsel applies to the states through the due process clause of the Fourteenth Amendment: a state must appoint counsel for a defendant in a felony case who cannot afford one."),
            Case("467 U.S. 837", "Chevron U.S.A. Inc. v. Natural Resources Defense Council", 1, "Chevron U.S.A. Inc. v. Natural Resources Defense Council, 467 U.S. 837 (1984). Courts deferred to a reasonable agency interpretation of an ambiguous statute. Overruled by Loper Bright Enterprises v. Raimondo, 603 U.S. 369."),
            Case("603 U.S. 369", "Loper Bright Enterprises v. Raimondo", 4, "Loper Bright Enterprises v. Raimondo, 603 U.S. 369 (2024). Courts must exercise independent judgment in deciding whether an agency acted within its statutory authority; Chevron U.S.A. Inc. v. Natural Resources Defense Council, 467 U.S. 837, is overruled."),
            Case("323 U.S. 214", "Korematsu v. United States", 2, "Korematsu v. United States, 323 U.S. 214 (1944). The Supreme Court upheld the wartime exclusion order. The decision has since been repudiated and its reasoning questioned."),
            Case("367 U.S. 643", "Mapp v. Ohio", 5, "Mapp v. Ohio, 367 U.S. 643 (1961). Evidence obtained by searches and seizures in violation of the Fourth Amendment is inadmissible in state court; the exclusionary rule applies to the states. A motion to suppress is the usual way to raise it."),
            Note("PA-1", "Preserving objections at trial", "Practice note: object on the record, state the specific ground, and renew the objection after a ruling in limine to preserve the issue for appeal."),
            Note("PA-2", "Drafting a motion to suppress", "Practice note: a motion to suppress identifies the evidence, the search or statement, and the constitutional ground, citing Mapp v. Ohio, 367 U.S. 643 and Miranda v. Arizona, 384 U.S. 436."),
            Note("PA-3", "Responding to a summary judgment motion", "Practice note: a response to a motion for summary judgment points to specific evidence showing a genuine dispute of material fact.")
        };

        /// <summary>
        /// Normalizes a citation: single spaces, reporter spaced the usual way ("347 U.S. 483").
        /// </summary>
        /// <param name="volume">The volume.</param>
        /// <param name="reporter">The reporter.</param>
        /// <param name="page">The page.</param>
        /// <returns>The normalized citation.</returns>
        public static string Normalize(string volume, string reporter, string page)
        {
            string compact = Regex.Replace(reporter ?? string.Empty, @"\s+", string.Empty);
            compact = Regex.Replace(compact, @"\.(?=[A-Z])", ". ").Replace("U. S.", "U.S.");
            compact = Regex.Replace(compact, @"(?<=[a-z]\.)(?=\d)", " ");
            return volume.Trim() + " " + compact + " " + page.Trim();
        }

        /// <summary>
        /// Normalizes a citation written in any spacing.
        /// </summary>
        /// <param name="text">The citation.</param>
        /// <returns>The normalized citation, or the trimmed text when it is no citation.</returns>
        public static string Normalize(string text)
        {
            Match match = CitationPattern.Match(text ?? string.Empty);
            return match.Success ? Normalize(match.Groups["vol"].Value, match.Groups["rep"].Value, match.Groups["page"].Value) : (text ?? string.Empty).Trim();
        }

        /// <summary>
        /// Finds a case by citation.
        /// </summary>
        /// <param name="cite">The citation in any spacing or case.</param>
        /// <returns>The case, or null.</returns>
        public static ResearchDocument FindCase(string cite)
        {
            string normalized = Normalize(cite);
            return Documents.FirstOrDefault(d => string.Equals(d.Cite, normalized, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Finds the entities named in a text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The entities with position, length and kind, in text order.</returns>
        public static IEnumerable<Tuple<int, int, string, string>> FindEntities(string text)
        {
            var found = new List<Tuple<int, int, string, string>>();
            foreach (KeyValuePair<Regex, string> pattern in m_entityPatterns)
            {
                foreach (Match match in pattern.Key.Matches(text))
                {
                    if (!found.Any(f => match.Index < f.Item1 + f.Item2 && f.Item1 < match.Index + match.Length))
                    {
                        found.Add(Tuple.Create(match.Index, match.Length, match.Value, pattern.Value));
                    }
                }
            }

            return found.OrderBy(f => f.Item1);
        }

        /// <summary>
        /// Searches the documents of a source for all the words of a query.
        /// </summary>
        /// <param name="query">The words; empty lists the whole source.</param>
        /// <param name="source">"PracticeAdvice" (or its page "search/practiceadvice"), or anything else for the cases.</param>
        /// <returns>The documents found.</returns>
        public static IEnumerable<ResearchDocument> Search(string query, string source)
        {
            string wanted = new[] { "PracticeAdvice", "search/practiceadvice" }.Contains(source, StringComparer.OrdinalIgnoreCase) ? "PracticeAdvice" : "Cases";
            string[] words = (query ?? string.Empty).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            return Documents.Where(d => d.Source == wanted &&
                words.All(w => (d.Name + " " + d.Text).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// Suggests the documents sharing the most significant words with a passage.
        /// </summary>
        /// <param name="text">The passage.</param>
        /// <returns>Up to five documents, best first.</returns>
        public static IEnumerable<ResearchDocument> Suggest(string text)
        {
            HashSet<string> words = SignificantWords(text);
            return Documents
                .Select(d => new { Document = d, Score = SignificantWords(d.Name + " " + d.Text).Count(words.Contains) })
                .Where(s => s.Score > 0)
                .OrderByDescending(s => s.Score)
                .ThenBy(s => s.Document.Name, StringComparer.Ordinal)
                .Take(5)
                .Select(s => s.Document);
        }

        /// <summary>
        /// Gets the significant words of a text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The lower-case words longer than three letters that are not common.</returns>
        private static HashSet<string> SignificantWords(string text)
        {
            return new HashSet<string>(
                Regex.Matches(text ?? string.Empty, "[A-Za-z]{4,}").Cast<Match>().Select(m => m.Value.ToLowerInvariant()).Where(w => !m_stopWords.Contains(w)));
        }

        /// <summary>Makes a case.</summary>
        private static ResearchDocument Case(string cite, string name, int signal, string text)
        {
            return new ResearchDocument { Cite = cite, Name = name, Signal = signal, Source = "Cases", Text = text };
        }

        /// <summary>Makes a practice note.</summary>
        private static ResearchDocument Note(string id, string name, string text)
        {
            return new ResearchDocument { Cite = id, Name = name, Signal = 0, Source = "PracticeAdvice", Text = text };
        }

        /// <summary>Makes an entity pattern.</summary>
        private static KeyValuePair<Regex, string> Entity(string pattern, string kind)
        {
            return new KeyValuePair<Regex, string>(new Regex(pattern, RegexOptions.Compiled), kind);
        }
    }
}
