// Stand-in for the Office host: Outlook's mail items, attachments and property accessor as plain
// in-memory managed objects. Not the real Microsoft.Office.Interop.Outlook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_CloseEventHandler Close;
    }

    public interface _MailItem
    {
        Application Application { get; }
        OlBodyFormat BodyFormat { get; set; }
        PropertyAccessor PropertyAccessor { get; }
        Inspector GetInspector { get; }
        void Display(object Modal = null);
    }

    public class MailItem : _MailItem, ItemEvents_10_Event
    {
        private readonly Word.Document content;   // the body: text and links, what the inspector's WordEditor edits
        private Inspector inspector;
        private ItemEvents_10_SendEventHandler sendHandlers;
        private ItemEvents_10_CloseEventHandler closeHandlers;

        internal MailItem(Application application, string conversationIndex = null)
        {
            Application = application;
            content = new Word.Document(application.EditorWord, "Message", null);
            Attachments = new Attachments(this);
            PropertyAccessor = new PropertyAccessor();
            UserProperties = new UserProperties();
            ConversationIndex = conversationIndex ?? NewConversationIndex();
        }

        public Application Application { get; }
        public string Subject { get; set; } = string.Empty;
        /// <summary>The recipients' names or addresses, separated by semicolons.</summary>
        public string To { get; set; } = string.Empty;
        public OlBodyFormat BodyFormat { get; set; } = OlBodyFormat.olFormatHTML;
        public Attachments Attachments { get; }
        public PropertyAccessor PropertyAccessor { get; }
        public UserProperties UserProperties { get; }
        public string ConversationIndex { get; }
        /// <summary>Null until the item is saved (as Outlook's is).</summary>
        public string EntryID { get; internal set; }
        public bool Sent { get; private set; }

        internal Folder Folder { get; set; }
        internal bool Received { get; set; }

        /// <summary>The body's text (setting it drops the links).</summary>
        public string Body
        {
            get => content.Content.Text;
            set => content.Replace(0, content.Text.Length, value);   // Outlook's object model writes past Word's protection
        }

        public Inspector GetInspector => inspector ?? (inspector = new Inspector(this));

        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send
        {
            add { sendHandlers += value; }
            remove { sendHandlers -= value; }
        }

        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close
        {
            add { closeHandlers += value; }
            remove { closeHandlers -= value; }
        }

        public event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;

        /// <summary>Opens the item in its inspector (NewInspector, then the inspector's Activate).</summary>
        public void Display(object Modal = null) => GetInspector.Display(Modal);

        /// <summary>Send event (cancelable), then Application.ItemSend (cancelable); then the item goes to Sent Items and its inspector closes.</summary>
        public void Send()
        {
            bool cancel = false;
            sendHandlers?.Invoke(ref cancel);
            if (cancel || Application.RaiseItemSend(this)) return;
            Sent = true;
            ((Folder)Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail)).Store(this);
            inspector?.CloseWindow();
        }

        /// <summary>An item never saved goes to Drafts and gets its EntryID.</summary>
        public void Save()
        {
            if (Folder == null)
                ((Folder)Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts)).Store(this);
        }

        /// <summary>Close event (cancelable), then saves if asked, and closes the inspector.</summary>
        public void Close(OlInspectorClose SaveMode)
        {
            bool cancel = false;
            closeHandlers?.Invoke(ref cancel);
            if (cancel) return;
            if (SaveMode == OlInspectorClose.olSave) Save();
            inspector?.CloseWindow();
        }

        public MailItem Reply() => Derive("RE: ");

        internal bool HasEditor => Application.EditorWord.Documents.Cast<Word.Document>().Contains(content);

        /// <summary>The body's Word document, opened in Outlook's Word when first asked for.</summary>
        internal Word.Document Editor
        {
            get
            {
                if (!HasEditor)
                {
                    // Outlook opens a received or sent mail read-only
                    content.ProtectionType = Received || Sent ? Word.WdProtectionType.wdAllowOnlyReading : Word.WdProtectionType.wdNoProtection;
                    Application.EditorWord.OpenEditor(content, inspector != null && Application.IsActive(inspector));
                }
                return content;
            }
        }

        /// <summary>The inspector closed: its Word document goes (the body stays with the item).</summary>
        internal void CloseEditor() => Application.EditorWord.CloseEditor(content);

        internal void RaiseAttachmentAdd(Attachment attachment) => AttachmentAdd?.Invoke(attachment);

        private MailItem Derive(string prefix)
        {
            // a reply's conversation index is its parent's plus five bytes (ten hex digits)
            return new MailItem(Application, ConversationIndex + (DateTime.UtcNow.Ticks & 0xFFFFFFFFFF).ToString("X10"))
            {
                Subject = prefix + Subject,
                BodyFormat = BodyFormat,
                Body = "\r\n\r\n-----Original Message-----\r\n" + Body,
            };
        }

        private static string NewConversationIndex()
        {
            // 22 bytes as Outlook makes them: 1 reserved, 5 of time, 16 of a GUID
            var bytes = new List<byte> { 1 };
            bytes.AddRange(BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc()).Reverse().Take(5));
            bytes.AddRange(Guid.NewGuid().ToByteArray());
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }
    }

    /// <summary>The attachments of an item, 1-based.</summary>
    public class Attachments : IEnumerable
    {
        private readonly MailItem parent;
        private readonly List<Attachment> list = new List<Attachment>();

        internal Attachments(MailItem parent) { this.parent = parent; }

        public int Count => list.Count;
        public Attachment this[object Index] => list[Convert.ToInt32(Index) - 1];

        /// <summary>Attaches a copy of the file at Source (a path).</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Only a file path is accepted here, and a Source that is not a string throws an
            // InvalidCastException. Outlook also accepts an Outlook item as Source. Type and
            // Position are ignored.
            var path = (string)Source;
            var attachment = Add(File.ReadAllBytes(path), StandIn.FileNameOf(path));
            if (StandIn.Given(DisplayName)) attachment.DisplayName = (string)DisplayName;
            return attachment;
        }

        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        internal Attachment Add(byte[] content, string fileName)
        {
            var attachment = new Attachment(parent, fileName, content);
            list.Add(attachment);
            parent.RaiseAttachmentAdd(attachment);
            return attachment;
        }
    }

    public class Attachment
    {
        private readonly MailItem parent;

        internal Attachment(MailItem parent, string fileName, byte[] content)
        {
            this.parent = parent;
            FileName = fileName;
            DisplayName = fileName;
            Content = content;
        }

        public string FileName { get; }
        public string DisplayName { get; set; }
        public dynamic Parent => parent;

        internal byte[] Content { get; }

        /// <summary>Writes the attachment's content to the file at Path.</summary>
        public void SaveAsFile(string Path) => File.WriteAllBytes(Path, Content);
    }

    /// <summary>MAPI properties of an item, by schema name.</summary>
    public class PropertyAccessor
    {
        /// <summary>MAPI_E_NOT_FOUND, what Outlook answers for a property the item does not have.</summary>
        private const int NotFound = unchecked((int)0x8004010F);

        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public dynamic GetProperty(string SchemaName)
        {
            if (values.TryGetValue(SchemaName, out var value)) return value;
            throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", NotFound);
        }

        public void SetProperty(string SchemaName, object Value) => values[SchemaName] = Value;

        /// <summary>The values in the order asked; a missing one is the error code, as in Outlook.</summary>
        public dynamic GetProperties(object SchemaNames) =>
            ((IEnumerable)SchemaNames).Cast<object>()
                .Select(name => values.TryGetValue((string)name, out var value) ? value : NotFound)
                .ToArray();

    }

    /// <summary>The custom properties of an item (the add-in only finds and deletes them).</summary>
    public class UserProperties
    {
        private readonly List<UserProperty> list = new List<UserProperty>();

        /// <summary>The property of that name, or null.</summary>
        public UserProperty Find(string Name, object Custom = null) =>
            list.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));

        internal void Remove(UserProperty property) => list.Remove(property);
    }

    public class UserProperty
    {
        private readonly UserProperties owner;

        internal UserProperty(UserProperties owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; }

        public void Delete() => owner.Remove(this);
    }
}
