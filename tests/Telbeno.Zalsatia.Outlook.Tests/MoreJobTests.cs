using System.IO;
using System.Linq;
using OutlookHostExample;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddInTests
{
    /// <summary>The jobs started from the ribbon, the toolbar and the automation object.</summary>
    public class MoreJobTests
    {
        /// <summary>
        /// Climbs five parent folders from the test assembly's folder to reach the examples folder;
        /// Path.Combine keeps the ".." parts, so the caller resolves the result with
        /// Path.GetFullPath.
        /// </summary>
        internal static string SamplePdf
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(MoreJobTests).Assembly.Location), "..", "..", "..", "..", "..", "examples", "sample.pdf"); }
        }

        [Fact]
        public void ConvertAttachmentsWritesTheWordDocumentOfEachPdf()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            host.Outlook.ActiveExplorer().Select(host.Outlook.AddMail("Brief", "See attached.", Path.GetFullPath(SamplePdf)));
            host.Click("btnConvertAttachments");
            // The converted file is written under TempPdfFiles in the user folder with the PDF's
            // name and a .doc extension, and its text carries a citation from the sample.
            var doc = Path.Combine(host.UserFolder, "TempPdfFiles", "sample.doc");
            Assert.Contains("347 U.S. 483", File.ReadAllText(doc));
            host.Quit();
        }

        [Fact]
        public void WordRakeOffersASuggestionAndAcceptRewritesTheMail()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            ((IRibbon)host.Ribbon.Ribbon).UpdateEntitlement("WordRake");
            var mail = (Outlook.MailItem)host.Outlook.CreateItem(Outlook.OlItemType.olMailItem);
            mail.Body = "We met in order to decide.";
            mail.Display();
            // The rake is pressed, released and pressed again; the body stays as written until
            // Accept, which drops "in order" from the sentence.
            host.Click("btnwordRake", true);
            host.Click("btnwordRake", false);
            host.Click("btnwordRake", true);
            Assert.Equal("We met in order to decide.", mail.Body);
            Assert.True((bool)host.State("sbAccept")["getEnabled"]);
            host.Click("btnAccept");
            Assert.Contains("We met to decide.", mail.Body);
            host.Quit();
        }

        [Fact]
        public void AutomationObjectAnswersForTheDocumentTools()
        {
            var host = new OutlookHost();
            var api = (ILmoAPI)host.AddIn.AutomationObject;
            Facade.SignOutFromLmo();
            // Signed out, the tools report disabled; after sign-in GetCitations keys each answer
            // by the request XML it was given, and an empty or null dictionary gives an empty
            // answer.
            Assert.False(api.IsDocumentToolEnabled());
            Facade.SignIn("alice");
            const string Request = "<Request><Vol>347</Vol><Reporter>U.S.</Reporter><PinPage>483</PinPage></Request>";
            Assert.Contains("name=\"Brown v. Board of Education\"", api.GetCitations(new System.Collections.Generic.Dictionary<string, string> { { Request, string.Empty } })[Request]);
            Assert.Empty(api.GetCitations(new System.Collections.Generic.Dictionary<string, string>()));
            Assert.Empty(api.GetCitations(null));
            var documents = api.GetCitedDocuments(new System.Collections.Generic.Dictionary<string, string> { { "410 U.S. 113", string.Empty }, { "1 X 1", string.Empty } });
            // A known citation maps to its document address with spaces escaped as %20, the form
            // AddDocument builds with Uri.EscapeDataString; an unknown citation maps to an empty
            // string.
            Assert.Equal("http://127.0.0.1:8765/document?cite=410%20U.S.%20113", documents["410 U.S. 113"]);
            Assert.Equal(string.Empty, documents["1 X 1"]);
            host.Quit();
        }

        [Fact]
        public void ClosingTheExplorerPaneOfAMailOpenedSinceRaisesNoError()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            ((IRibbon)host.Ribbon.Ribbon).UpdateEntitlement("doctools");
            var mail = host.Outlook.AddMail("Brief", "Please review 347 U.S. 483.");
            host.Outlook.ActiveExplorer().Select(mail);
            host.Click("btnShowCitedCases", true);
            // Single checks that exactly one custom task pane, the explorer's, exists before the
            // inspector opens; the button's state is then read with the inspector open, and hiding
            // the earlier pane must raise no exception.
            var explorerPane = host.AddIn.CustomTaskPanes.Single();
            host.Outlook.OpenInspector(mail);
            host.State("btnShowCitedCases");
            Assert.Null(Record.Exception(() => explorerPane.Visible = false));
            host.Quit();
        }

        [Fact]
        public void Outlook2007ToolbarSetsTheClientIdAndSearches()
        {
            var host = new OutlookHost("12.0.0.0") { SignInUser = "alice", ClientId = "Matter-12345678" };
            var controls = host.Outlook.ActiveExplorer().CommandBars.Cast<Microsoft.Office.Core.CommandBar>().Single().Controls.Cast<object>().ToList();
            var clientId = controls.OfType<Microsoft.Office.Core.CommandBarButton>().First(b => b.Caption == "Client ID");
            clientId.Execute();
            // The caption keeps the first 10 characters of "Matter-12345678" and adds "... ".
            Assert.Equal("Matter-123... ", clientId.Caption);
            host.Outlook.ActiveExplorer().Select(host.Outlook.AddMail("Brief", "See below."));
            controls.OfType<Microsoft.Office.Core.CommandBarComboBox>().First(b => b.Tag == "TelbenoTextSearch").EnterText("separate schools");
            Assert.Equal("[Positive] Brown v. Board of Education, 347 U.S. 483", host.Pane.GetItems("Search").Single().ToString());
            host.Quit();
        }

        [Fact]
        public void Outlook2007BackgroundReportsAnUnreachableResearchService()
        {
            var host = new OutlookHost("12.0.0.0") { SignInUser = "alice" };
            string settings = Path.Combine(host.UserFolder, "TelbenoConfiguration.xml");
            // The settings file's research address is moved to another port on the loopback
            // address, where the test expects nothing to answer; Background must then report the
            // failure and leave its button up.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("127.0.0.1:8765", "127.0.0.1:9"));
            host.Outlook.ActiveExplorer().Select(host.Outlook.AddMail("Brief", "Please review 347 U.S. 483."));
            var background = host.Outlook.ActiveExplorer().CommandBars.Cast<Microsoft.Office.Core.CommandBar>().Single().Controls.OfType<Microsoft.Office.Core.CommandBarButton>().First(b => b.Caption == "Background");
            background.Execute();
            Assert.Contains(host.Messages, m => m.Contains("research service"));
            Assert.Equal(Microsoft.Office.Core.MsoButtonState.msoButtonUp, background.State);
            host.Quit();
        }
    }
}
