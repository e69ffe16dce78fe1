using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Telbeno.Zalsatia.Dialogs;
using Telbeno.Zalsatia.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHostExample
{
    /// <summary>
    /// Plays Outlook's part for the add-in: loads it through VSTO's lifecycle on the stand-in Outlook, asks it for its ribbon
    /// and automation object, and starts its jobs as Outlook does (ribbon callbacks by name, Outlook events, toolbar clicks).
    /// Message boxes and dialogs are answered with their default button, and what they said is kept in Messages.
    /// </summary>
    public sealed class OutlookHost : IServiceProvider
    {
        /// <summary>
        /// Polls every 50 ms for open message boxes. A Windows Forms timer ticks on the UI thread,
        /// so it only fires while a message loop runs, such as the one inside a modal message box.
        /// </summary>
        private readonly Timer m_messageBoxAnswerer = new Timer { Interval = 50 };
        private readonly XDocument m_ribbonDocument;

        /// <summary>Starts Outlook of the given version with a prepared user folder, and loads the add-in.</summary>
        public OutlookHost(string version = "16.0.0.0", string userFolder = null)
        {
            // The trailing separator is needed because file names are appended below by plain
            // concatenation, not Path.Combine.
            string addInFolder = Path.GetDirectoryName(typeof(OutlookAddIn).Assembly.Location) + Path.DirectorySeparatorChar;
            // With no folder given, each host gets a fresh temp folder named by a 32-hex-digit
            // GUID, so runs do not share settings.
            UserFolder = userFolder ?? Path.Combine(Path.GetTempPath(), "telbeno-user-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(UserFolder);
            // Only missing files are copied from the add-in folder, so a prepared user folder
            // keeps its own edited copies.
            foreach (var name in new[] { "TelbenoConfiguration.xml", "Config.xml", "ContextMenuOutlook.xml" })
            {
                if (!File.Exists(UserFolder + name))
                {
                    File.Copy(addInFolder + name, UserFolder + name);
                }
            }

            // Both variables are set before anything below runs, so every later step of the
            // constructor sees them.
            Environment.SetEnvironmentVariable("TELBENO_FOLDER_PATH", addInFolder);
            Environment.SetEnvironmentVariable("TELBENO_USER_FOLDER_PATH", UserFolder);
            StartResearchService(addInFolder);
            // Dialogs the add-in shows through DialogService are answered by AnswerDialog, so none
            // of them waits for a user.
            DialogService.ShowModal = AnswerDialog;
            m_messageBoxAnswerer.Tick += (sender, e) => AnswerMessageBoxes();
            m_messageBoxAnswerer.Start();

            // Outlook must exist before the add-in is built, because the add-in gets this host as
            // its service provider and GetService hands out Outlook.
            Outlook = new Outlook.Application { Version = version };
            AddIn = new OutlookAddIn(new OutlookFactory(), this);
            AddIn.Load();
            Ribbon = new RibbonHost(AddIn.RibbonExtensibility);
            // Only the Explorer ribbon is requested. Control, Click and ShowRibbon all search this
            // one document.
            RibbonXml = Ribbon.Load("Microsoft.Outlook.Explorer");
            m_ribbonDocument = XDocument.Parse(RibbonXml);
        }

        /// <summary>Gets the stand-in Outlook.</summary>
        public Outlook.Application Outlook { get; }

        /// <summary>Gets the loaded add-in.</summary>
        public OutlookAddIn AddIn { get; }

        /// <summary>Gets Office's side of the ribbon (callbacks by name, invalidations).</summary>
        public RibbonHost Ribbon { get; }

        /// <summary>Gets the ribbon XML the add-in gave.</summary>
        public string RibbonXml { get; }

        /// <summary>Gets the user folder the add-in reads its settings from.</summary>
        public string UserFolder { get; }

        /// <summary>Gets what message boxes and dialogs said, in order.</summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>Gets or sets how the host answers the add-in's dialogs (default: OK, after filling a sign-in form).</summary>
        public Func<Form, DialogResult> DialogAnswer { get; set; }

        /// <summary>Gets or sets the client id the Client ID form is answered with; null leaves the form's.</summary>
        public string ClientId { get; set; }

        /// <summary>Gets or sets the user the sign-in form is answered with; null cancels it.</summary>
        public string SignInUser { get; set; }

        /// <summary>The context Office gives the callbacks: the active inspector, else the explorer.</summary>
        public object Context
        {
            // An open inspector takes precedence. With none, the explorer is the context.
            get { return (object)Outlook.ActiveInspector() ?? Outlook.ActiveExplorer(); }
        }

        /// <inheritdoc />
        public object GetService(Type serviceType)
        {
            // Only Outlook.Application is offered; every other service type yields null.
            return serviceType == typeof(Outlook.Application) ? Outlook : null;
        }

        /// <summary>Finds a control of the ribbon XML (ribbon or context menus) by its id, or a repurposed command by its idMso.</summary>
        public XElement Control(string id)
        {
            // The first match in document order wins. For a repurposed command the idMso is
            // compared, so Control("FileSave") finds a command element with idMso="FileSave". An
            // unknown id throws instead of returning null.
            return m_ribbonDocument.Descendants().FirstOrDefault(e => (string)e.Attribute("id") == id || (e.Name.LocalName == "command" && (string)e.Attribute("idMso") == id))
                ?? throw new ArgumentException("No control '" + id + "' in the ribbon XML.");
        }

        /// <summary>
        /// Clicks a control: calls its onAction callback as Office does (toggle buttons also get their new state, repurposed
        /// commands their cancelDefault by ref, true), once Office has shown the ribbon of the window, calling the get* callbacks of its controls.
        /// A repurposed command's built-in behaviour runs only when the callback set cancelDefault to false (FileSave saves the
        /// inspector's item); it returns "cancelDefault = " and the flag.
        /// </summary>
        public object Click(string id, bool? pressed = null, object context = null)
        {
            // The get* callbacks of the window run first, so onAction always follows them, as it
            // does when Office first shows the ribbon.
            ShowRibbon(context ?? Context);
            var control = Control(id);
            string onAction = (string)control.Attribute("onAction") ?? throw new ArgumentException("'" + id + "' has no onAction.");
            // With no explicit context, controls of the attachment menu get the attachment
            // selection rather than the window.
            var ribbonControl = Ribbon.Control(id, context ?? ContextOf(control));
            if (control.Name.LocalName == "command")
            {
                // The second element is cancelDefault, passed by ref. It starts as true, so the
                // built-in action runs only if the callback clears it.
                var args = new object[] { ribbonControl, true };
                Ribbon.Invoke(onAction, args);
                // FileSave is the only built-in action carried out here (it saves the inspector's
                // mail). Other repurposed commands do nothing after the callback.
                if (!(bool)args[1] && id == "FileSave")
                {
                    ((ribbonControl.Context as Outlook.Inspector)?.CurrentItem as Outlook.MailItem)?.Save();
                }

                return "cancelDefault = " + args[1];
            }

            // A toggle button clicked with no pressed value is reported as pressed (true).
            return control.Name.LocalName == "toggleButton"
                ? Ribbon.Invoke(onAction, ribbonControl, pressed ?? true)
                : Ribbon.Invoke(onAction, ribbonControl);
        }

        /// <summary>Reads a control's state: every get* callback it names, by attribute.</summary>
        public Dictionary<string, object> State(string id, object context = null)
        {
            // Each get* attribute holds a callback name. Results are keyed by attribute name, so
            // getLabel maps to whatever that callback returns.
            var ribbonControl = Ribbon.Control(id, context ?? ContextOf(Control(id)));
            return Control(id).Attributes().Where(a => a.Name.LocalName.StartsWith("get", StringComparison.Ordinal))
                .ToDictionary(a => a.Name.LocalName, a => Ribbon.Invoke(a.Value, ribbonControl));
        }

        /// <summary>The context of a control: the attachments of the open or selected mail on the attachment menu, else the window.</summary>
        private object ContextOf(XElement control)
        {
            // Only direct children of the ContextMenuAttachments menu get the attachment context.
            // Anything nested deeper gets the window.
            if (control.Parent.Attribute("idMso")?.Value != "ContextMenuAttachments")
            {
                return Context;
            }

            // The open inspector's mail comes first, else the first selected item; Selection is
            // indexed from 1.
            var mail = (Outlook.MailItem)(Outlook.ActiveInspector()?.CurrentItem ?? Outlook.ActiveExplorer().Selection[1]);
            return new Outlook.AttachmentSelection(mail.Attachments.Cast<Outlook.Attachment>().ToArray());
        }

        /// <summary>Shows the ribbon (not the context menus) of a window as Office does: calls the get* callbacks of its controls.</summary>
        public void ShowRibbon(object context)
        {
            // Only elements with an id are visited, so repurposed commands (idMso only) get no
            // get* calls here.
            foreach (var control in m_ribbonDocument.Descendants().Where(e => e.Attribute("id") != null && !e.Ancestors().Any(a => a.Name.LocalName == "contextMenus")))
            {
                foreach (var getter in control.Attributes().Where(a => a.Name.LocalName.StartsWith("get", StringComparison.Ordinal)))
                {
                    Ribbon.Invoke(getter.Value, Ribbon.Control((string)control.Attribute("id"), context));
                }
            }
        }

        /// <summary>Gets the add-in's task pane of the active window, null before it shows one.</summary>
        public Telbeno.Zalsatia.Client.ResearchPaneControl Pane
        {
            // The pane is matched against the current Context, so opening or closing an inspector
            // changes which pane is returned.
            get { return (Telbeno.Zalsatia.Client.ResearchPaneControl)AddIn.CustomTaskPanes.FirstOrDefault(p => p.Window == Context)?.Control; }
        }

        /// <summary>Selects item n (from 1) of the task pane's front tab and clicks Pin; returns the item.</summary>
        public object Pin(int n)
        {
            var list = (ListBox)Pane.Controls.OfType<TabControl>().First().SelectedTab.Controls[0];
            // n counts from 1: Pin(1) selects index 0. An index outside the list throws
            // ArgumentOutOfRangeException.
            list.SelectedIndex = n - 1;
            Pane.PinSelected();
            return list.SelectedItem;
        }

        /// <summary>Closes the add-in as Outlook does when it quits.</summary>
        public void Quit()
        {
            // The answerer is stopped before Outlook quits.
            m_messageBoxAnswerer.Stop();
            Outlook.Quit();
        }

        /// <summary>Starts the stand-in research service of stubs/ResearchService once, on the port of the settings.</summary>
        private static void StartResearchService(string folder)
        {
            // The service is static and shared. A second host in the same process reuses the first
            // one's service, on the port read at that first start.
            if (s_researchService != null)
            {
                return;
            }

            var url = new Uri(Telbeno.Zalsatia.Common.TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("ResearchServiceUrl"));
            // Standard output is redirected and drained (empty handler plus BeginOutputReadLine)
            // so a full pipe buffer cannot block the child process.
            s_researchService = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + folder + "ResearchService.exe\" " + url.Port) { UseShellExecute = false, RedirectStandardOutput = true });
            s_researchService.OutputDataReceived += (sender, e) => { };
            s_researchService.BeginOutputReadLine();
            // The service is killed when the process exits or the domain unloads, so the child
            // does not outlive the host.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => StopResearchService();
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => StopResearchService();
            // Waits until the port accepts a connection: 100 tries with 100 ms pauses, about 10 s.
            // After that the constructor goes on without raising an error.
            for (int tries = 0; tries < 100; tries++)
            {
                try
                {
                    using (new System.Net.Sockets.TcpClient(url.Host, url.Port))
                    {
                        return;
                    }
                }
                catch (System.Net.Sockets.SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        private static System.Diagnostics.Process s_researchService;

        private static void StopResearchService()
        {
            // Kill throws on a process that has already exited, hence the check.
            if (!s_researchService.HasExited)
            {
                s_researchService.Kill();
            }
        }

        private DialogResult AnswerDialog(Form form)
        {
            // Labels are joined with spaces. The entry is written before answering, so it is
            // logged even when DialogAnswer decides.
            string said = string.Join(" ", form.Controls.OfType<Label>().Select(label => label.Text));
            Messages.Add("[dialog " + form.GetType().Name + "] " + form.Text + (said.Length > 0 ? ": " + said : string.Empty));
            // Each ListView row becomes one indented line, with cells joined by " | ".
            Messages.AddRange(form.Controls.OfType<ListView>().SelectMany(list => list.Items.Cast<ListViewItem>())
                .Select(row => "  " + string.Join(" | ", row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text))));
            // A custom DialogAnswer replaces all default answering, including filling the client
            // id and sign-in fields.
            if (DialogAnswer != null)
            {
                return DialogAnswer(form);
            }

            if (form is Telbeno.Zalsatia.Client.ClientIdForm clientIdForm && ClientId != null)
            {
                clientIdForm.ClientId = ClientId;
            }

            var signIn = form as SessionSignInForm;
            if (signIn != null)
            {
                // With no sign-in user the form is cancelled. An empty string is not null and is
                // entered as the user.
                if (SignInUser == null)
                {
                    return DialogResult.Cancel;
                }

                signIn.UserId = SignInUser;
            }

            return DialogResult.OK;
        }

        private void AnswerMessageBoxes()
        {
            // Forms are matched by type name, not type. ToList copies the collection first,
            // because closing a form changes OpenForms during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                // The text is read from a non-public field by reflection. If the field is absent,
                // the entry is logged without text.
                var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                Messages.Add("[message] " + text);
                // OK is the answer whatever buttons the box offers.
                form.DialogResult = DialogResult.OK;
                form.Close();
            }
        }
    }
}
