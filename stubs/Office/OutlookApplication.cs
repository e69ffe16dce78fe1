// Stand-in for the Office host: Outlook's Application, NameSpace and folders as plain in-memory
// managed objects. Not the real Microsoft.Office.Interop.Outlook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1 }

    public enum OlDefaultFolders { olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderDrafts = 16 }

    public enum OlBodyFormat { olFormatPlain = 1, olFormatHTML = 2 }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1 }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ApplicationEvents_11_QuitEventHandler();

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    /// <summary>Holds Application.Application (C# forbids a member named like its own class).</summary>
    public abstract class _Application
    {
        public Application Application => (Application)this;
    }

    public class Application : _Application, ApplicationEvents_11_Event
    {
        private readonly NameSpace session;
        private Word.Application editorWord;
        private Window activeWindow;
        private bool quit;

        /// <summary>Host side: Outlook starts with one explorer on the Inbox, as Outlook does.</summary>
        public Application()
        {
            // Version is a fixed string with a setter in this stub, unlike Outlook's
            // Application.Version, which is read-only and reports the installed build.
            Version = "16.0.0.0";
            session = new NameSpace();
            Explorers = new Explorers(this);
            Inspectors = new Inspectors(this);
            Explorers.Add(session.GetDefaultFolder(OlDefaultFolders.olFolderInbox)).Display();
        }

        public string Version { get; set; }
        public Explorers Explorers { get; }
        public Inspectors Inspectors { get; }

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;
        private ApplicationEvents_11_QuitEventHandler quitHandlers;
        event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit
        {
            add { quitHandlers += value; }
            remove { quitHandlers -= value; }
        }

        /// <summary>Run after the Quit event: VSTO unloads the add-ins there.</summary>
        internal readonly List<System.Action> AfterQuit = new List<System.Action>();

        public NameSpace GetNamespace(string Type)
        {
            if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
                throw new COMException("Only the MAPI namespace exists.");
            return session;
        }

        public NameSpace Session => session;

        /// <summary>The topmost open explorer, or null.</summary>
        public Explorer ActiveExplorer() => Explorers.Topmost();

        /// <summary>The topmost open inspector, or null.</summary>
        public Inspector ActiveInspector() => Inspectors.Topmost();

        /// <summary>The window (Explorer or Inspector) that has the focus, or null.</summary>
        public object ActiveWindow() => activeWindow;

        public dynamic CreateItem(OlItemType ItemType)
        {
            // Any item type other than mail throws a COMException in this stub, unlike Outlook,
            // whose CreateItem also returns appointments and the other item types.
            if (ItemType != OlItemType.olMailItem)
                throw new COMException("The stand-in creates mail items only.");
            return new MailItem(this);
        }

        public void Quit()
        {
            if (quit) return;
            quit = true;
            foreach (var inspector in Inspectors.Cast<Inspector>().ToList()) inspector.CloseWindow();
            foreach (var explorer in Explorers.Cast<Explorer>().ToList()) explorer.Close();
            quitHandlers?.Invoke();
            foreach (var action in AfterQuit.ToList()) action();
        }

        // ---- host side: what a test or example host uses to play Outlook ----

        /// <summary>Host side: a received mail lands in the Inbox (saved, with an EntryID).</summary>
        public MailItem AddMail(string subject, string body, params string[] attachmentPaths)
        {
            var mail = new MailItem(this) { Subject = subject, Body = body, Received = true };
            foreach (var path in attachmentPaths ?? new string[0]) mail.Attachments.Add(path);
            ((Folder)session.GetDefaultFolder(OlDefaultFolders.olFolderInbox)).Store(mail);
            return mail;
        }

        /// <summary>Host side: opens the mail in an inspector (as a double click does) and returns it.</summary>
        public Inspector OpenInspector(MailItem mail)
        {
            mail.Display();
            return mail.GetInspector;
        }

        internal Word.Application EditorWord => editorWord ?? (editorWord = new Word.Application());

        internal bool IsActive(Window window) => ReferenceEquals(activeWindow, window);

        internal void SetActive(Window window)
        {
            if (ReferenceEquals(activeWindow, window)) return;
            activeWindow = window;
            window?.RaiseActivate();
        }

        internal void WindowClosed(Window window)
        {
            if (!ReferenceEquals(activeWindow, window)) return;
            activeWindow = null;
            SetActive((Window)Inspectors.Topmost() ?? Explorers.Topmost());
        }

        internal bool RaiseItemSend(object item)
        {
            bool cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return cancel;
        }
    }

    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, Folder> folders = new Dictionary<OlDefaultFolders, Folder>();

        internal NameSpace()
        {
            Add(OlDefaultFolders.olFolderInbox, "Inbox", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderOutbox, "Outbox", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderSentMail, "Sent Items", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderDrafts, "Drafts", OlItemType.olMailItem);
            Add(OlDefaultFolders.olFolderCalendar, "Calendar", OlItemType.olAppointmentItem);
        }

        /// <summary>
        /// Only the five folder kinds added in the constructor exist here, so asking for any other
        /// default folder, such as contacts or tasks, throws KeyNotFoundException in this stub,
        /// while Outlook returns that folder.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => folders[FolderType];

        private void Add(OlDefaultFolders kind, string name, OlItemType itemType) =>
            folders[kind] = new Folder(name, itemType);
    }

    public class MAPIFolder
    {
        internal MAPIFolder(string name, OlItemType defaultItemType)
        {
            Name = name;
            DefaultItemType = defaultItemType;
            EntryID = StandIn.NewEntryId();
            Items = new Items();
        }

        public string Name { get; }
        public string EntryID { get; }
        public OlItemType DefaultItemType { get; }
        public Items Items { get; }
    }

    public class Folder : MAPIFolder
    {
        internal Folder(string name, OlItemType defaultItemType) : base(name, defaultItemType) { }

        /// <summary>Moves the mail into this folder (out of the one it was in).</summary>
        internal void Store(MailItem mail)
        {
            mail.Folder?.Items.List.Remove(mail);
            Items.List.Add(mail);
            mail.Folder = this;
            if (mail.EntryID == null) mail.EntryID = StandIn.NewEntryId();
        }
    }

    /// <summary>The items of a folder, 1-based.</summary>
    public class Items
    {
        internal readonly List<object> List = new List<object>();
        public int Count => List.Count;
        /// <summary>
        /// Only numeric positions work in this stub: Convert.ToInt32 throws on a subject string,
        /// which Outlook's Items accepts as an index, and the class is not enumerable here, unlike
        /// Outlook's Items.
        /// </summary>
        public dynamic this[object Index] => List[Convert.ToInt32(Index) - 1];
    }
}
