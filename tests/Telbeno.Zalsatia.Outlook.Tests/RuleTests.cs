using System.IO;
using System.Linq;
using System.Windows.Forms;
using OutlookHostExample;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace OutlookAddInTests
{
    /// <summary>The rules and error paths the jobs rest on: sign-in, entitlement, missing input, read-only mails, the service.</summary>
    public class RuleTests
    {
        [Fact]
        public void DocumentToolStopsWhenTheSignInIsCancelled()
        {
            var host = new OutlookHost();
            Facade.SignOutFromLmo();
            var mail = DocumentToolTests.Write(host, "Please review 347 U.S. 483.");
            // No SignInUser is set, so the sign-in dialog appears and is cancelled. The body stays
            // unchanged, and the dialog is the only message.
            host.Click("btnShepardize", true);
            Assert.Equal("Please review 347 U.S. 483.", mail.Body);
            Assert.Equal(new[] { "[dialog SessionSignInForm] Sign In: User ID: Password:" }, host.Messages);
            host.Quit();
        }

        [Fact]
        public void JobsWithoutTheirInputWarnAndChangeNothing()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            // With an empty body, each tool must warn and leave the mail as it is.
            var mail = DocumentToolTests.Write(host, string.Empty);
            host.Click("btnShowCitedCases", true);
            host.Click("btnPinnedItems", true);
            host.Click("btnSuggest");
            Assert.Equal(string.Empty, mail.Body);
            Assert.Contains("[message] The current document does not contain any text.", host.Messages);
            Assert.Contains("[message] There are no pinned items for this message.", host.Messages);
            Assert.Contains(host.Messages, m => m.EndsWith("Please select text in the document before clicking the Suggest button."));
            host.Quit();
        }

        [Fact]
        public void ReceivedMailIsUnprotectedForTheAnalysis()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            ((IRibbon)host.Ribbon.Ribbon).UpdateEntitlement("doctools");
            host.Outlook.OpenInspector(host.Outlook.AddMail("Brief", "Please review 347 U.S. 483."));
            var document = (Word.Document)host.Outlook.ActiveInspector().WordEditor;
            // A received mail opens read-only. The analysis still adds its link, so the protection
            // must be lifted for it.
            Assert.Equal(Word.WdProtectionType.wdAllowOnlyReading, document.ProtectionType);
            host.Click("btnAnalyze", true);
            Assert.Equal(1, document.Hyperlinks.Cast<Word.Hyperlink>().Count());
            host.Quit();
        }

        [Fact]
        public void UnreachableResearchServiceIsReportedAndLeavesTheMail()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            var mail = DocumentToolTests.Write(host, "Please review 347 U.S. 483.");
            string settings = Path.Combine(host.UserFolder, "TelbenoConfiguration.xml"), reachable = File.ReadAllText(settings);
            // The service becomes unreachable for Shepardize alone. The settings are restored
            // after it.
            File.WriteAllText(settings, reachable.Replace("127.0.0.1:8765", "127.0.0.1:9"));
            host.Click("btnShepardize", true);
            Assert.Equal("Please review 347 U.S. 483.", mail.Body);
            Assert.Contains("[message] Error occurred while running the background analysis.", host.Messages);
            // With the address restored, the toggles press again, so a failed run does not leave
            // them stuck.
            File.WriteAllText(settings, reachable);
            host.Click("btnShowCitedCases", true);
            Assert.Equal(true, host.State("btnShowCitedCases")["getPressed"]);
            host.Click("btnAnalyze", true);
            Assert.Equal(true, host.State("btnAnalyze")["getPressed"]);
            host.Quit();
        }

        [Fact]
        public void APdfThatCannotBeReadIsListedAsFailedAndTheOthersConvert()
        {
            var host = new OutlookHost();
            Facade.SignIn("alice");
            string broken = Path.Combine(host.UserFolder, "broken.pdf");
            File.WriteAllText(broken, "Not a PDF file.");
            host.Outlook.ActiveExplorer().Select(host.Outlook.AddMail("Mixed", "See attached.", Path.GetFullPath(MoreJobTests.SamplePdf), broken));
            bool retry = false;
            // The answer records whether Retry was enabled in the result dialog, then closes it
            // with OK.
            host.DialogAnswer = form => { retry = form.Controls.OfType<Button>().Single(button => button.Text == "Retry").Enabled; return DialogResult.OK; };
            host.Click("btnConvertAttachments");
            // Rows read "  name | output | status". A failed PDF has an empty output column, and
            // the others still convert.
            Assert.Contains("  sample.pdf | sample.doc | Converted", host.Messages);
            Assert.Contains(host.Messages, m => m.StartsWith("  broken.pdf |  | Failed: "));
            Assert.True(retry);
            host.Quit();
        }

        [Fact]
        public void PinningKeepsAStorageFileThatCannotBeRead()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            DocumentToolTests.Write(host, "We relied on 347 U.S. 483.");
            host.Click("btnShowCitedCases", true);
            string storage = Path.Combine(host.UserFolder, "PinnedItems.xml");
            // The stored text breaks off without its closing tags, so it cannot be parsed. Pinning
            // must leave the file byte for byte as it was.
            const string Stored = "<PinnedItems><Mail id=\"0f8fad5b-d9cb-469f-a165-70867728950e\"><Pin id=\"7c9e6679-7425-40de-944b-e07fc1f90ae7\" title=\"Roe v. Wade\">";
            File.WriteAllText(storage, Stored);
            host.Pin(1);
            Assert.Equal(Stored, File.ReadAllText(storage));
            host.Quit();
        }

        [Fact]
        public void RejectingTheLastSuggestionKeepsTheTextAndReleasesTheRake()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            var mail = DocumentToolTests.Write(host, "We met in order to decide.");
            host.Click("btnwordRake", true);
            Assert.True((bool)host.State("btnwordRake")["getPressed"]);
            // Rejecting the only suggestion releases the rake and disables Accept. The text stays
            // unchanged.
            host.Click("btnRejectNext");
            Assert.False((bool)host.State("btnwordRake")["getPressed"]);
            Assert.False((bool)host.State("sbAccept")["getEnabled"]);
            Assert.Equal("We met in order to decide.", mail.Body);
            host.Quit();
        }

        [Fact]
        public void AddInLoadsWithoutTheTaskPaneServiceProgram()
        {
            string service = Path.Combine(Path.GetDirectoryName(typeof(OutlookHost).Assembly.Location), "OfficeTaskPaneUIService.exe");
            // Moves the task pane service aside so the add-in must load without it. If this move
            // throws, the try is never entered and nothing is moved back.
            File.Move(service, service + ".away");
            try
            {
                var host = new OutlookHost { SignInUser = "alice" };
                DocumentToolTests.Write(host, "Please review 347 U.S. 483.");
                host.Click("btnShowCitedCases", true);
                Assert.Equal("[Positive] Brown v. Board of Education, 347 U.S. 483", host.Pane.GetItems("Cited Cases").Single().ToString());
                host.Quit();
            }
            finally
            {
                // Puts the program back even when an assertion fails, so later tests find it.
                File.Move(service + ".away", service);
            }
        }

        [Fact]
        public void EntitlementDecidesWordRakeAndTheDocumentTools()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            var api = (ILmoAPI)host.AddIn.AutomationObject;
            DocumentToolTests.Write(host, "We met.");
            ((IRibbon)host.Ribbon.Ribbon).UpdateEntitlement("doctools");
            Assert.False((bool)host.State("grpWordRake")["getVisible"]);
            Assert.True((bool)host.State("grpDocTools")["getVisible"]);
            Assert.True(api.IsDocumentToolEnabled());
            ((IRibbon)host.Ribbon.Ribbon).UpdateEntitlement("WordRake");
            Assert.True((bool)host.State("grpWordRake")["getVisible"]);
            Assert.False((bool)host.State("grpDocTools")["getVisible"]);
            Assert.False(api.IsDocumentToolEnabled());
            host.Quit();
        }
    }
}
