/*
 * Drives the add-in through the example Outlook host on a mail being written or opened, clicking
 * ribbon controls by id and then checking the mail body, the Word editor's hyperlinks, ribbon
 * callback state and the task pane's tabs and items. Each test builds its own host with a
 * signed-in user and ends with Quit. The citation-signal toggle puts a slash before each citation
 * in the body and takes the slashes out when released, and pinned items reach a sent mail or a
 * reply as a numbered list at the start of its body.
 */
using System.Linq;
using OutlookHostExample;
using Telbeno.Zalsatia.Client;
using Telbeno.Zalsatia.Common;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace OutlookAddInTests
{
    /// <summary>The document tools and the pinned items, on a mail being written or received.</summary>
    public class DocumentToolTests
    {
        /// <summary>Entitles the signed-in user to WordRake and the document tools and opens a new mail with this body.</summary>
        internal static Outlook.MailItem Write(OutlookHost host, string body)
        {
            ((IRibbon)host.Ribbon.Ribbon).UpdateEntitlement("WordRake;doctools");
            // Both entitlements are granted before the mail exists; the reply test needs only the
            // document tools and sets that entitlement itself instead of calling this helper.
            var mail = (Outlook.MailItem)host.Outlook.CreateItem(Outlook.OlItemType.olMailItem);
            mail.Body = body;
            mail.Display();
            return mail;
        }

        [Fact]
        public void ShepardizeSignalsEachCitationAndUndoRemovesTheSignals()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            var mail = Write(host, "Please review 347 U.S. 483 and 410 U.S. 113.");
            // Click with true presses a toggle and with false releases it; the body is compared as
            // plain text, so each signal shows as the slash placed before the volume.
            host.Click("btnShepardize", true);
            Assert.Equal("Please review /347 U.S. 483 and /410 U.S. 113.", mail.Body);
            host.Click("btnShepardize", false);
            Assert.Equal("Please review 347 U.S. 483 and 410 U.S. 113.", mail.Body);
            host.Quit();
        }

        [Fact]
        public void SaveRemovesTheMarkupAndClosesTheRake()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            var mail = Write(host, "We met in order to review 347 U.S. 483.");
            host.Click("btnShepardize", true);
            host.Click("btnwordRake", true);
            // False means the save was not cancelled, and the non-null EntryID below shows the
            // mail was stored; saving also leaves accept disabled and the rake toggle released.
            Assert.Equal("cancelDefault = False", host.Click("FileSave"));
            Assert.Equal("We met in order to review 347 U.S. 483.", mail.Body);
            Assert.NotNull(mail.EntryID);
            Assert.False((bool)host.State("sbAccept")["getEnabled"]);
            Assert.Equal(false, host.State("btnwordRake")["getPressed"]);
            host.Quit();
        }

        [Fact]
        public void ShepardizeOnASelectionSignalsOnlyTheSelectedCitation()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            var mail = Write(host, "Please review 347 U.S. 483 and 410 U.S. 113.");
            ((Word.Document)host.Outlook.ActiveInspector().WordEditor).ActiveWindow.Selection.SetRange(31, 43);
            // The range 31 to 43 is exactly "410 U.S. 113": "Please review " takes 14 characters,
            // "347 U.S. 483" runs to 26, " and " to 31, and the second citation is 12 characters
            // long, so the first citation gets no slash.
            host.Click("btnShepardize", true);
            Assert.Equal("Please review 347 U.S. 483 and /410 U.S. 113.", mail.Body);
            host.Quit();
        }

        [Fact]
        public void CitedCasesListTheCitedDocumentsWithTheirSignals()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            Write(host, "Please review 347 U.S. 483 and 410 U.S. 113.");
            host.Click("btnShowCitedCases", true);
            // Each item prints as its signal name in brackets, then the case name and citation, in
            // the order the citations appear in the body.
            Assert.Equal(new[] { "[Positive] Brown v. Board of Education, 347 U.S. 483", "[Warning] Roe v. Wade, 410 U.S. 113" },
                host.Pane.GetItems("Cited Cases").Select(item => item.ToString()));
            host.Quit();
        }

        [Fact]
        public void BackgroundAnalysisLinksTheCitationsAndTheAutomationObjectUndoesIt()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            Write(host, "Please review 347 U.S. 483 today.");
            var document = (Word.Document)host.Outlook.ActiveInspector().WordEditor;
            var api = (ILmoAPI)host.AddIn.AutomationObject;
            // Background analysis turns the one citation into a Word hyperlink, and UndoAnalysis
            // on the automation object takes that hyperlink off again.
            host.Click("btnAnalyze", true);
            Assert.Equal(1, document.Hyperlinks.Cast<Word.Hyperlink>().Count());
            Assert.True(api.IsBackgroundToggledOn(document));
            api.UndoAnalysis(document);
            Assert.Equal(0, document.Hyperlinks.Cast<Word.Hyperlink>().Count());
            host.Quit();
        }

        [Fact]
        public void PinnedItemIsEmbeddedInTheMailBeforeItIsSent()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            var mail = Write(host, "We relied on 347 U.S. 483.");
            host.Click("btnShowCitedCases", true);
            host.Pin(1);
            Assert.Equal("Pinned Items: 1", host.State("btnPinnedItems")["getLabel"]);
            host.Click("btnPinnedItems", true);
            Assert.Equal(new[] { "Analysis", "Cited Cases", "Pinned Items" }, host.Pane.TabTitles);
            // The embedded list goes before the written text when the mail is sent: the body opens
            // with "1." and the case name and still ends with the sentence as written.
            host.Pane.EmbedPinnedItems();
            mail.Send();
            Assert.Matches(@"^1\.\s+Brown v\. Board of Education", mail.Body);
            Assert.EndsWith("We relied on /347 U.S. 483.", mail.Body);
            host.Quit();
        }

        [Fact]
        public void ReleasingThePinnedItemsToggleTakesTheListOff()
        {
            var host = new OutlookHost { SignInUser = "alice" };
            Write(host, "We relied on 347 U.S. 483.");
            host.Click("btnShowCitedCases", true);
            host.Pin(1);
            host.Click("btnPinnedItems", true);
            host.Click("btnPinnedItems", false);
            Assert.Equal(false, host.State("btnPinnedItems")["getPressed"]);
            Assert.DoesNotContain("Pinned Items", host.Pane.TabTitles);
            host.Quit();
        }

        [Fact]
        public void AReplyToAMailWithPinnedItemsGetsThem()
        {
            // Here the mail is a received one opened in its own inspector, not a new mail, and
            // only the document tools are granted.
            var host = new OutlookHost { SignInUser = "alice" };
            ((IRibbon)host.Ribbon.Ribbon).UpdateEntitlement("doctools");
            var mail = host.Outlook.AddMail("Brief", "Schools: separate public schools were held unequal.");
            host.Outlook.OpenInspector(mail);
            ((Word.Document)host.Outlook.ActiveInspector().WordEditor).ActiveWindow.Selection.SetRange(9, 32);
            // SetRange(9, 32) selects "separate public schools", the text after "Schools: ", and
            // the suggestion made from it is the item that gets pinned.
            host.Click("btnSuggest");
            host.Pin(1);
            host.Click("btnPinnedItems", true);
            var reply = mail.Reply();
            reply.Display();
            Assert.Matches(@"^1\.\s+Brown v\. Board of Education", reply.Body);
            host.Quit();
        }
    }
}
