using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.ClientProxy;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Ribbon;
using Word = Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// An Office window (an Outlook explorer or a mail inspector with its Word editor) the add-in works in:
    /// its document, task pane, analysis state and the state of its ribbon buttons.
    /// </summary>
    public interface IOfficeWindow
    {
        /// <summary>Gets the Word document of the window (the mail body editor).</summary>
        Word.Document Document { get; }

        /// <summary>Gets the add-in's document wrapper of the window's document.</summary>
        TelbenoDocument TelbenoDocument { get; }

        /// <summary>Gets the analysis context (citations and entities found) of the document.</summary>
        Context Context { get; }

        /// <summary>Gets the notifier that talks to the window's task pane.</summary>
        Notifier Notifier { get; }

        /// <summary>Gets the window's task pane.</summary>
        Microsoft.Office.Tools.CustomTaskPane Pane { get; }

        /// <summary>Gets or sets the progress form of the job running in the window.</summary>
        ProgressForm ProgressBar { get; set; }

        /// <summary>Gets or sets the Word range the running job works on.</summary>
        Word.Range WordRange { get; set; }

        /// <summary>Gets the text selected in the window.</summary>
        string SelectedText { get; }

        /// <summary>Gets or sets the text searched from the window.</summary>
        string SearchText { get; set; }

        /// <summary>Gets the option the user chose for the pinned items when sending the mail.</summary>
        string SendMailOption { get; }

        /// <summary>Gets the number of citations found by the last analysis.</summary>
        int CitationsCount { get; }

        /// <summary>Gets the number of entities found by the last analysis.</summary>
        int EntitiesCount { get; }

        /// <summary>Gets the number of open tabs of the task pane.</summary>
        int TabCount { get; }

        /// <summary>Gets or sets the label of the analyze button.</summary>
        string AnalyzeButtonLabel { get; set; }

        /// <summary>Gets or sets the label of the running analysis.</summary>
        string AnalyzeLabel { get; set; }

        /// <summary>Gets or sets the label of the cases and legislation button.</summary>
        string CasesandLegislationButtonLabel { get; set; }

        /// <summary>Gets or sets the label of the get cited documents button.</summary>
        string GetCitedDocButtonLabel { get; set; }

        /// <summary>Gets or sets the label of the link to cite button.</summary>
        string LinktoCiteLabel { get; set; }

        /// <summary>Gets or sets whether the document was analyzed.</summary>
        bool IsAnalyzed { get; set; }

        /// <summary>Gets or sets whether a job is running in the window.</summary>
        bool IsProcessing { get; set; }

        /// <summary>Gets or sets whether the running job works on a selected range.</summary>
        bool IsRangeSelected { get; set; }

        /// <summary>Gets or sets whether the background analysis is on.</summary>
        bool IsBackgroundClicked { get; set; }

        /// <summary>Gets or sets whether the backstage view is open.</summary>
        bool IsBackStageClicked { get; set; }

        /// <summary>Gets or sets whether the cited cases button is pressed.</summary>
        bool IsCitedCasesPressed { get; set; }

        /// <summary>Gets or sets whether the pinned items button is pressed.</summary>
        bool IsPinnedItemsPressed { get; set; }

        /// <summary>Gets or sets whether the show pane button is pressed.</summary>
        bool IsShowPanePressed { get; set; }

        /// <summary>Gets or sets whether WordRake was run.</summary>
        bool IsWordRakeClicked { get; set; }

        /// <summary>Gets or sets whether the WordRake button is pressed.</summary>
        bool IsWordRakePressed { get; set; }

        /// <summary>Gets or sets whether attorneys are highlighted.</summary>
        bool IsAttorneysClicked { get; set; }

        /// <summary>Gets or sets whether every entity is highlighted.</summary>
        bool IsHighlightAllClicked { get; set; }

        /// <summary>Gets or sets whether companies are highlighted.</summary>
        bool IsHighlightCompaniesClicked { get; set; }

        /// <summary>Gets or sets whether lawyers are highlighted.</summary>
        bool IsHighlightLawyersClicked { get; set; }

        /// <summary>Gets or sets whether legal terms are highlighted.</summary>
        bool IsHighlightLegalTermsClicked { get; set; }

        /// <summary>Gets or sets whether judges are highlighted.</summary>
        bool IsJudgesClicked { get; set; }

        /// <summary>Gets or sets whether law firms are highlighted.</summary>
        bool IsLawFirmsClicked { get; set; }

        /// <summary>Gets or sets whether legislation titles are highlighted.</summary>
        bool IsLegislationtitlesClicked { get; set; }

        /// <summary>Gets or sets whether Shepard's signals are linked.</summary>
        bool IsLinkShepSignalsClicked { get; set; }

        /// <summary>Gets or sets whether organizations are highlighted.</summary>
        bool IsOrganizationsClicked { get; set; }

        /// <summary>Shows the window's task pane.</summary>
        void ShowCustomTaskPane();

        /// <summary>Hides the window's task pane.</summary>
        void HideCustomTaskPane();

        /// <summary>Shows the wait cursor over the window.</summary>
        void ShowWaitCursor();

        /// <summary>Shows the normal cursor over the window.</summary>
        void ShowNormalCursor();
    }
}
