using System;
using System.Collections;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using Telbeno.Zalsatia.Client;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHostExample
{
    /// <summary>
    /// The example host: loads the add-in in the stand-in Outlook, prints its ribbon, then reads commands, one a line
    /// (see README), and prints what came back and what changed.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs Main in a single-threaded apartment, which Windows Forms expects for the forms the
        /// add-in and host show.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // Constructing the host already loads the add-in and asks for its ribbon, so RibbonXml
            // can be printed at once.
            var host = new OutlookHost(args.Length > 0 ? args[0] : "16.0.0.0");
            Console.WriteLine("Outlook " + host.Outlook.Version + ": add-in loaded. Ribbon:");
            Console.WriteLine(host.RibbonXml);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splits off only the command word: "click btnShowPane true" gives "click" and
                // "btnShowPane true". Blank lines and lines starting with "#" are skipped below.
                var words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                string rest = words.Length > 1 ? words[1] : string.Empty;
                // Both lists only grow, so recording their lengths here lets the code after the
                // command skip to what this command added, even when it throws.
                int before = host.Ribbon.Invalidations.Count, messages = host.Messages.Count;
                try
                {
                    // Handled here rather than in Run so Main can return straight after quitting,
                    // without the per-command output.
                    if (words[0] == "quit")
                    {
                        host.Quit();
                        Console.WriteLine("Outlook closed; add-in unloaded.");
                        return 0;
                    }

                    Run(host, words[0], rest);
                }
                catch (Exception e)
                {
                    // An error ends only this command, not the loop; setting HOST_TRACE appends
                    // the full exception text with its stack trace.
                    Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message + (Environment.GetEnvironmentVariable("HOST_TRACE") != null ? e.ToString() : string.Empty));
                }

                host.Messages.Skip(messages).ToList().ForEach(m => Console.WriteLine("  " + m));
                // Distinct lists a control once even when the command invalidated it several
                // times.
                var invalidated = host.Ribbon.Invalidations.Skip(before).Distinct().ToList();
                if (invalidated.Count > 0)
                {
                    Console.WriteLine("  invalidated: " + string.Join(", ", invalidated));
                }
            }

            // End of input closes Outlook just as "quit" does.
            host.Quit();
            return 0;
        }

        private static void Run(OutlookHost host, string command, string rest)
        {
            // mail(n) indexes the Inbox items by the number the "mail" command printed; a
            // non-numeric n makes int.Parse throw, which Main reports.
            var inbox = host.Outlook.GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
            Func<string, Outlook.MailItem> mail = n => (Outlook.MailItem)inbox.Items[int.Parse(n)];
            // The "toolbar" and "type" commands search the controls of the active explorer's first
            // command bar, by caption or by tag.
            Func<System.Collections.Generic.IEnumerable<object>> toolbar = () => host.Outlook.ActiveExplorer().CommandBars.Cast<CommandBar>().First().Controls.Cast<object>();
            // Checked before the switch because Pin and EmbedPinnedItems go through host.Pane,
            // which is null until the add-in shows a pane in this window.
            if ((command == "pin" || command == "embed") && host.Pane == null)
            {
                Console.WriteLine("There is no task pane in the active window.");
                return;
            }

            switch (command)
            {
                case "mail": // mail subject | body | attachment;attachment
                    // "Hi | text | a.pdf;b.doc" gives subject "Hi", body "text" and two
                    // attachments, made absolute against the current directory.
                    var parts = rest.Split('|').Select(p => p.Trim()).ToArray();
                    var files = parts.Length > 2 ? parts[2].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                    host.Outlook.AddMail(parts[0], parts.Length > 1 ? parts[1] : string.Empty, files.Select(Path.GetFullPath).ToArray());
                    Console.WriteLine("mail " + inbox.Items.Count + " added to the Inbox");
                    break;
                case "new": // new subject | body: a new mail, opened in an inspector to write it
                    var composed = (Outlook.MailItem)host.Outlook.CreateItem(Outlook.OlItemType.olMailItem);
                    var fields = rest.Split('|').Select(p => p.Trim()).ToArray();
                    composed.Subject = fields[0];
                    composed.Body = fields.Length > 1 ? fields[1] : string.Empty;
                    composed.Display();
                    Console.WriteLine("writing \"" + composed.Subject + "\"");
                    break;
                case "select": // select 1 2
                    // Numbers are split on single spaces, so "1  2" yields an empty entry and
                    // int.Parse throws.
                    host.Outlook.ActiveExplorer().Select(rest.Split(' ').Select(n => (object)mail(n)).ToArray());
                    Console.WriteLine("selected: " + host.Outlook.ActiveExplorer().Selection.Count);
                    break;
                case "open": // open 1
                    host.Outlook.OpenInspector(mail(rest));
                    Console.WriteLine("opened \"" + mail(rest).Subject + "\" in an inspector");
                    break;
                case "close":
                    host.Outlook.ActiveInspector().Close(Outlook.OlInspectorClose.olDiscard);
                    break;
                case "signin": // signin user (the stand-in sign-in form is answered with this user)
                    host.SignInUser = rest;
                    // SignInUser is set first so the sign-in form opened during
                    // ValidateAndOpenForms is answered with this user; an empty rest still signs
                    // in with an empty user id.
                    Console.WriteLine("signed in: " + Facade.ValidateAndOpenForms());
                    break;
                case "clientid": // clientid Matter-123 (the Client ID form is answered with it)
                    // Only stores the answer; the Client ID form is filled with it whenever the
                    // add-in next shows that form.
                    host.ClientId = rest;
                    Console.WriteLine("client id answer: " + rest);
                    break;
                case "entitle": // entitle WordRake;doctools (the client sends the user's entitlement)
                    ((Telbeno.Zalsatia.Common.IRibbon)host.Ribbon.Ribbon).UpdateEntitlement(rest);
                    Console.WriteLine("entitlement: " + rest);
                    break;
                case "click": // click controlId [true|false]
                    var args = rest.Split(' ');
                    // An optional second word sets the toggle state ("click tgl false" passes
                    // false); without it Click passes true to toggle buttons.
                    Print(host.Click(args[0], args.Length > 1 ? bool.Parse(args[1]) : (bool?)null));
                    break;
                case "state": // state controlId
                    foreach (var pair in host.State(rest))
                    {
                        Console.WriteLine("  " + pair.Key + " = " + pair.Value);
                    }

                    break;
                case "toolbar": // toolbar Caption (Outlook 2007)
                    // First throws when no button has this caption; Main reports it as an error.
                    var button = toolbar().OfType<CommandBarButton>().First(b => b.Caption == rest);
                    button.Execute();
                    Console.WriteLine("clicked " + rest + "; state " + button.State + "; caption " + button.Caption);
                    break;
                case "reply": // reply: replies to the mail of the active inspector, in a new inspector
                    var reply = ((Outlook.MailItem)host.Outlook.ActiveInspector().CurrentItem).Reply();
                    reply.Display();
                    Console.WriteLine("writing \"" + reply.Subject + "\":\n" + reply.Body);
                    break;
                case "type": // type Tag text: types (edit box) or picks (drop-down) the text in the Outlook 2007 toolbar box of that tag
                    var boxArgs = rest.Split(new[] { ' ' }, 2);
                    var box = toolbar().OfType<CommandBarComboBox>().First(b => b.Tag == boxArgs[0]);
                    box.EnterText(boxArgs.Length > 1 ? boxArgs[1] : string.Empty);
                    Console.WriteLine(boxArgs[0] + ": " + box.Text);
                    break;
                case "send":
                    var sent = (Outlook.MailItem)host.Outlook.ActiveInspector().CurrentItem;
                    sent.Send();
                    Console.WriteLine("sent \"" + sent.Subject + "\":\n" + sent.Body);
                    break;
                case "mark": // mark text: selects the first occurrence of the text in the open mail's body
                    var document = (Microsoft.Office.Interop.Word.Document)host.Outlook.ActiveInspector().WordEditor;
                    // In "Dear client", marking "client" gives at = 5 and the range 5 to 11; text
                    // not found gives -1 for both ends, so no length is added.
                    int at = document.Content.Text.IndexOf(rest, StringComparison.Ordinal);
                    document.ActiveWindow.Selection.SetRange(at, at < 0 ? at : at + rest.Length);
                    Console.WriteLine("selected: \"" + document.ActiveWindow.Selection.Text + "\"");
                    break;
                case "pane": // pane: the add-in's task pane of the active window, its tabs and their items
                    foreach (var pane in host.AddIn.CustomTaskPanes.Where(p => p.Window == host.Context))
                    {
                        var research = (Telbeno.Zalsatia.Client.ResearchPaneControl)pane.Control;
                        Console.WriteLine(pane.Title + (pane.Visible ? string.Empty : " (hidden)") + " " + research.StatusText);
                        research.TabTitles.ToList().ForEach(tab => Console.WriteLine("  [" + tab + "] " + string.Join("; ", research.GetItems(tab))));
                    }

                    break;
                case "pin": // pin n: selects item n of the task pane's front tab and pins it to the open mail
                    Console.WriteLine("pinned " + host.Pin(int.Parse(rest)));
                    break;
                case "embed": // embed: the task pane's "Embed this list as links" button
                    host.Pane.EmbedPinnedItems();
                    Console.WriteLine("embedded the pinned items");
                    break;
                case "body": // body [n]: the open mail's body, or mail n's
                    // With no number, this shows the mail of the active inspector.
                    var shown = rest.Length > 0 ? mail(rest) : (Outlook.MailItem)host.Outlook.ActiveInspector().CurrentItem;
                    Console.WriteLine(shown.Body);
                    break;
                case "api": // api Method [key=value,...]
                    var apiArgs = rest.Split(new[] { ' ' }, 2);
                    var method = host.AddIn.AutomationObject.GetType().GetMethod(apiArgs[0]);
                    // Each parameter is filled by its type: a string gets the rest of the line and
                    // an int gets 0. A dictionary parses "a=1,b=x=y" into a=1 and b=x=y, dropping
                    // pieces without "=", while a repeated key makes ToDictionary throw. Any other
                    // type gets the open mail's Word document, or null with no inspector.
                    var values = method.GetParameters().Select(p => p.ParameterType == typeof(string) ? (object)(apiArgs.Length > 1 ? apiArgs[1] : string.Empty)
                        : p.ParameterType == typeof(int) ? 0
                        : p.ParameterType == typeof(System.Collections.Generic.Dictionary<string, string>) ? (apiArgs.Length > 1 ? apiArgs[1] : string.Empty).Split(',').Where(s => s.Contains("=")).ToDictionary(s => s.Split('=')[0], s => s.Split(new[] { '=' }, 2)[1])
                        : host.Outlook.ActiveInspector()?.WordEditor).ToArray(); // a Document: the open mail's
                    var instrumentation = Telbeno.Zalsatia.Diagnostics.Instrumentation.Current;
                    // Counts are taken before the call so only entries written during this command
                    // are printed afterwards.
                    int logged = instrumentation.LogEntries.Count, errors = instrumentation.ErrorEntries.Count;
                    Print(method.Invoke(host.AddIn.AutomationObject, values));
                    Telbeno.Zalsatia.Ribbon.UIThreadSynchronization.RunQueued(); // Outlook's message loop runs what the add-in queued
                    // Read after RunQueued, so entries from queued work appear too, log entries
                    // first and then errors.
                    instrumentation.LogEntries.Skip(logged).Concat(instrumentation.ErrorEntries.Skip(errors)).ToList().ForEach(entry => Console.WriteLine("  instrumented: " + entry));
                    break;
                default:
                    Console.WriteLine("commands: mail, new, select, open, close, signin, clientid, entitle, click, state, toolbar, type, reply, send, mark, pane, pin, embed, body, api, quit");
                    break;
            }
        }

        private static void Print(object result)
        {
            // A dictionary prints one "key = value" line per entry, any other non-null value
            // prints as "returned", and null prints nothing.
            if (result is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    Console.WriteLine("  " + entry.Key + " = " + entry.Value);
                }
            }
            else if (result != null)
            {
                Console.WriteLine("  returned " + result);
            }
        }
    }
}
