namespace Telbeno.LMO.Manager.Client
{
    using System.Collections.Generic;
    using System.Linq;
    using Telbeno.Zalsatia.ClientProxy;
    using Telbeno.Zalsatia.Ribbon;

    /// <summary>
    /// Runs the analysis step of the document tools: asks the research service the names, Shepard's signals and documents
    /// of the citations found, and the entities of the analysed text, into the window's results.
    /// </summary>
    public class AnalyzeManager
    {
        /// <summary>
        /// Analyses the citations found in a document.
        /// </summary>
        /// <param name="query">The query: one normalized citation a line (see <see cref="BackgroundFunction.GetCitationQueryString"/>).</param>
        /// <param name="context">The results of the window, filled and returned; a new one when null.</param>
        /// <param name="document">The analysed document.</param>
        /// <param name="citations">The citations found.</param>
        /// <returns>The results.</returns>
        public Context Analyze(string query, Context context, TelbenoDocument document, List<DTCitations> citations)
        {
            context = context ?? new Context();
            List<DTCitations> found = citations ?? new List<DTCitations>();
            Dictionary<string, DTCitations> known = Telbeno.Zalsatia.Client.ResearchServiceClient.AnalyzeCitations(query);
            foreach (DTCitations citation in found)
            {
                DTCitations info;
                if (citation.NormalizedCitation != null && known.TryGetValue(citation.NormalizedCitation, out info))
                {
                    citation.CaseName = info.CaseName;
                    citation.Signal = info.Signal;
                    citation.SignalName = info.SignalName;
                    citation.DocumentUrl = info.DocumentUrl;
                }
            }

            context.SetCitations(found);
            context.Entities.Clear();
            if (document != null)
            {
                int offset = document.RangeOffsets.FirstOrDefault();
                foreach (DocumentEntity entity in Telbeno.Zalsatia.Client.ResearchServiceClient.FindEntities(document.Text))
                {
                    entity.Start += offset;
                    context.Entities.Add(entity);
                }
            }

            return context;
        }
    }
}
