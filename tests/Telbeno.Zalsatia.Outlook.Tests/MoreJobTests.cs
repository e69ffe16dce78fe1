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
        private static string SamplePdf
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(MoreJobTests).Assembly.Location), "..", "..", "..", "..", "..", "examples", "sample.pdf"); }
        }

        [Fact]
        public void ConvertAttachmentsWritesTheWordDocumentOfEachPdf()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            host.Outlook.ActiveExplorer().Select(host.Outlook.AddMail("Brief", "See attached.", Path.GetFullPath(SamplePdf)));
            host.Click("btnConvertAttachments");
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
            host.Click("btnwordRake", true);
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
            Assert.False(api.IsDocumentToolEnabled());
            Facade.SignIn("alice");
            var citations = api.GetCitations(new System.Collections.Generic.Dictionary<string, string> { { "1", "347 U.S. 483" } });
            Assert.NotEmpty(citations);
            host.Quit();
        }

        [Fact]
        public void Outlook2007GetsTheToolbarAndTheClientIdUpdatesItsButton()
        {
            var host = new OutlookHost("12.0.0.0");
            var bar = host.Outlook.ActiveExplorer().CommandBars.Cast<Microsoft.Office.Core.CommandBar>().Single();
            ((IRibbon)host.Ribbon.Ribbon).UpdateClientIdValue("Matter-12345678");
            var captions = bar.Controls.Cast<object>().OfType<Microsoft.Office.Core.CommandBarButton>().Select(b => b.Caption).ToList();
            Assert.Contains("Matter-123... ", captions);
            host.Quit();
        }
    }
}
