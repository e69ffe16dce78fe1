/*
 * Starts the example Outlook host and checks what the add-in gives at load and at shutdown, and
 * how ribbon callback state follows sign-in and the attachments of the selected mail.
 */
using System.IO;
using System.Linq;
using OutlookHostExample;
using Telbeno.Zalsatia.Client;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddInTests
{
    /// <summary>One test a job, started the way Outlook starts it, through the example host.</summary>
    public class JobTests
    {
        [Fact]
        public void LoadGivesTheRibbonWithContextMenusAndUnloadShutsDown()
        {
            var host = new OutlookHost();
            // The ribbon XML must name the click callbacks of a ribbon button and of a
            // context-menu entry and use the 2009/07 customUI namespace.
            Assert.Contains("OnWordRakeClick", host.RibbonXml);
            Assert.Contains("OnMenuPdfConvertClick", host.RibbonXml);
            Assert.Contains("2009/07/customui", host.RibbonXml);
            host.Quit();
            Assert.Null(host.Outlook.ActiveExplorer());
        }

        [Fact]
        public void RibbonIsDisabledUntilSignInAndConvertButtonFollowsPdfAttachments()
        {
            var host = new OutlookHost();
            // With the user signed out the suggest button is disabled, yet the convert button and
            // its context-menu entry still follow whether the selected mail carries a PDF.
            Facade.SignOutFromLmo();
            var pdf = Path.Combine(host.UserFolder, "brief.pdf");
            File.WriteAllText(pdf, "%PDF-1.1\n");
            var withPdf = host.Outlook.AddMail("With PDF", "See attached.", pdf);
            var plain = host.Outlook.AddMail("Plain", "No attachment.");
            host.Outlook.ActiveExplorer().Select(withPdf);
            Assert.False((bool)host.State("btnSuggest")["getEnabled"]);
            Assert.True((bool)host.State("btnConvertAttachments")["getEnabled"]);
            Assert.True((bool)host.State("btnMenuPdfConvert")["getVisible"]);
            host.Outlook.ActiveExplorer().Select(plain);
            Assert.False((bool)host.State("btnConvertAttachments")["getEnabled"]);
            Assert.False((bool)host.State("btnMenuPdfConvert")["getVisible"]);
            host.Quit();
        }
    }
}
