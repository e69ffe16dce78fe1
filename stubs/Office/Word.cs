// Stand-in for the Office host: Word (application, documents, ranges, selection, inline shapes) as
// plain in-memory managed objects; a document holds its text in memory. Not the real
// Microsoft.Office.Interop.Word.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat { wdFormatHTML = 8, wdFormatDocumentDefault = 16 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1 }
    public enum WdAlertLevel { wdAlertsNone = 0, wdAlertsAll = -1 }
    public enum WdColor { wdColorAutomatic = -16777216 }
    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0 }
    public enum WdHorizontalLineAlignment { wdHorizontalLineAlignCenter = 1 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }
    public enum WdProtectionType { wdNoProtection = -1, wdAllowOnlyReading = 3 }

    public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler(Selection Sel);

    public interface ApplicationEvents4_Event
    {
        event ApplicationEvents4_WindowSelectionChangeEventHandler WindowSelectionChange;
    }

    public class Application : ApplicationEvents4_Event
    {
        private Document active;
        private int created;

        public Application()
        {
            Documents = new Documents(this);
            Visible = true;
            DisplayAlerts = WdAlertLevel.wdAlertsAll;
        }

        public Documents Documents { get; }
        public bool Visible { get; set; }

        /// <summary>Raised when the selection of a document's window moves.</summary>
        public event ApplicationEvents4_WindowSelectionChangeEventHandler WindowSelectionChange;
        public WdAlertLevel DisplayAlerts { get; set; }

        /// <summary>The selection in the active document's window, or null when no document is open.</summary>
        public Selection Selection => active?.ActiveWindow.Selection;

        internal string NextName() => "Document" + (++created);

        internal void RaiseWindowSelectionChange(Selection selection) => WindowSelectionChange?.Invoke(selection);

        internal void Activate(Document document) => active = document;

        internal void Closed(Document document)
        {
            if (active == document) active = Documents.Cast<Document>().LastOrDefault();
        }

        /// <summary>Opens the document Outlook edits a mail body in (made with the mail, kept out of Documents until now).</summary>
        internal void OpenEditor(Document document, bool activate) => Documents.Attach(document, activate || active == null);

        internal void CloseEditor(Document document) => Documents.Remove(document);
    }

    /// <summary>The open documents.</summary>
    public class Documents : IEnumerable
    {
        private readonly Application application;
        private readonly List<Document> list = new List<Document>();

        internal Documents(Application application) { this.application = application; }

        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible) =>
            Add(Template, NewTemplate, DocumentType, Visible);

        /// <summary>A new document, empty or with the text of the Template file.</summary>
        public Document Add(object Template = null, object NewTemplate = null, object DocumentType = null, object Visible = null) =>
            StandIn.Given(Template) ? AddNew(application.NextName(), (string)Template, null) : AddNew(application.NextName(), null, null);

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform) =>
            Open(FileName);

        public Document Open(object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform) =>
            Open(FileName);

        /// <summary>Opens the file (an HTML file is read as its text); an open one is returned as it is.</summary>
        public Document Open(object FileName, object ConfirmConversions = null, object ReadOnly = null, object AddToRecentFiles = null,
            object PasswordDocument = null, object PasswordTemplate = null, object Revert = null, object WritePasswordDocument = null,
            object WritePasswordTemplate = null, object Format = null, object Encoding = null, object Visible = null,
            object OpenAndRepair = null, object DocumentDirection = null, object NoEncodingDialog = null, object XMLTransform = null)
        {
            var path = (string)FileName;
            var open = list.FirstOrDefault(d => d.FullName == path);
            if (open != null) return open;
            return AddNew(StandIn.FileNameOf(path), path, path);
        }

        /// <summary>A new document with the content of the file (none: empty).</summary>
        internal Document AddNew(string name, string file, string fullName)
        {
            var document = new Document(application, name, fullName);
            if (file != null) document.Content.InsertFile(file);
            Attach(document);
            return document;
        }

        internal void Attach(Document document, bool activate = true)
        {
            if (!list.Contains(document)) list.Add(document);
            if (activate) application.Activate(document);
        }

        internal void Remove(Document document)
        {
            list.Remove(document);
            application.Closed(document);
        }
    }

    public interface _Document
    {
        Range Content { get; }
        Range Range(ref object Start, ref object End);
        void Unprotect(ref object Password);
    }

    public class Document : _Document
    {
        internal readonly StringBuilder Text = new StringBuilder();
        internal readonly List<InlineShape> Shapes = new List<InlineShape>();
        internal readonly List<Hyperlink> Links = new List<Hyperlink>();
        internal readonly List<CharFormat> Formats = new List<CharFormat>();   // one per character of Text
        private WdSaveFormat format = WdSaveFormat.wdFormatDocumentDefault;
        private bool closed;

        internal Document(Application application, string name, string fullName)
        {
            Application = application;
            Name = name;
            FullName = fullName ?? name;
            ActiveWindow = new Window(this);
        }

        /// <summary>Counts the changes of the content (text, links).</summary>
        internal int Version { get; private set; }

        public Application Application { get; }
        public string Name { get; private set; }
        public string FullName { get; private set; }
        public Window ActiveWindow { get; }

        /// <summary>The whole text.</summary>
        public Range Content => new Range(this, 0, Text.Length);

        public InlineShapes InlineShapes => Content.InlineShapes;
        public Hyperlinks Hyperlinks => new Hyperlinks(this);

        /// <summary>wdAllowOnlyReading: the Word methods that change the content fail (a received mail opens so in Outlook).</summary>
        public WdProtectionType ProtectionType { get; internal set; } = WdProtectionType.wdNoProtection;

        public void Unprotect(ref object Password) => Unprotect(Password);

        /// <summary>
        /// The password is ignored here and the protection always ends, whereas Word does not
        /// unprotect a password-protected document when the password is wrong.
        /// </summary>
        public void Unprotect(object Password = null) => ProtectionType = WdProtectionType.wdNoProtection;

        public Range Range(ref object Start, ref object End) => Range(Start, End);

        /// <summary>The range from Start to End; a missing Start is 0, a missing End the end of the text.</summary>
        public Range Range(object Start = null, object End = null) =>
            new Range(this, StandIn.ToInt(Start, 0), StandIn.ToInt(End, Text.Length));

        /// <summary>Writes the text again to the file it was opened from or saved as.</summary>
        public void Save()
        {
            if (FullName == Name && !File.Exists(FullName))
                throw new COMException("The document has never been saved; use SaveAs.");
            Write(FullName, format);
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding) =>
            SaveAs2(FileName, FileFormat);

        /// <summary>Writes the text to FileName (HTML for wdFormatHTML, the plain text otherwise); the document now is that file.</summary>
        public void SaveAs2(object FileName = null, object FileFormat = null)
        {
            var path = StandIn.Given(FileName) ? (string)FileName : FullName;
            format = (WdSaveFormat)StandIn.ToInt(FileFormat, (int)format);
            Write(path, format);
            FullName = path;
            Name = StandIn.FileNameOf(path);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) =>
            Close(SaveChanges, OriginalFormat, RouteDocument);

        /// <summary>Closes the document, saving first when SaveChanges is wdSaveChanges.</summary>
        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            if (closed) return;
            // A missing SaveChanges means the document is not saved in this stub, whereas Word
            // then asks the user whether to save the changes.
            if (StandIn.ToInt(SaveChanges, (int)WdSaveOptions.wdDoNotSaveChanges) == (int)WdSaveOptions.wdSaveChanges) Save();
            closed = true;
            Application.Documents.Remove(this);
        }

        /// <summary>
        /// Replaces the text from start to end. Inline shapes and links after it move; shapes inside it go,
        /// links around it stretch, links inside it go.
        /// </summary>
        internal void Replace(int start, int end, string text)
        {
            start = Clamp(start);
            end = Math.Max(start, Clamp(end));
            text = text ?? string.Empty;
            int delta = text.Length - (end - start);
            Shapes.RemoveAll(s => s.Position >= start && s.Position < end);
            foreach (var shape in Shapes.Where(s => s.Position >= end)) shape.Position += delta;
            foreach (var link in Links)
            {
                link.Start = link.Start < start ? link.Start : link.Start >= end ? link.Start + delta : start + text.Length;
                link.End = link.End <= start ? link.End : link.End >= end ? link.End + delta : start + text.Length;
            }
            Links.RemoveAll(l => l.End <= l.Start);
            var charFormat = FormatAt(start);   // new text takes the format of the text before it
            Formats.RemoveRange(start, end - start);
            Formats.InsertRange(start, Enumerable.Repeat(charFormat, text.Length));
            Text.Remove(start, end - start).Insert(start, text);
            Version++;
        }

        /// <summary>Puts text in place of start to end, with links over parts of it (offsets within text).</summary>
        internal void Replace(int start, int end, string text, IEnumerable<LinkSpan> links)
        {
            start = Clamp(start);
            Replace(start, end, text);
            foreach (var link in links) AddLink(start + link.Start, start + link.End, link.Address);
        }

        /// <summary>Adds a link; links it overlaps go.</summary>
        internal Hyperlink AddLink(int start, int end, string address)
        {
            var link = new Hyperlink(this, start, end, address);
            Links.RemoveAll(l => l.Start < end && start < l.End);
            Links.Add(link);
            Links.Sort((a, b) => a.Start.CompareTo(b.Start));
            Version++;
            return link;
        }

        internal void RemoveLink(Hyperlink link)
        {
            if (Links.Remove(link)) Version++;
        }

        internal IEnumerable<LinkSpan> LinkSpans => Links.Select(l => new LinkSpan { Start = l.Start, End = l.End, Address = l.Address });

        /// <summary>The content as a simple HTML page, with its links.</summary>
        internal string Html => StandIn.TextToHtml(Text.ToString(), LinkSpans);

        internal int Clamp(int position) => Math.Max(0, Math.Min(position, Text.Length));

        /// <summary>The format of the character before position (the first one's at 0; the default in an empty text).</summary>
        internal CharFormat FormatAt(int position) =>
            Formats.Count == 0 ? CharFormat.Default : Formats[Math.Max(0, Math.Min(position, Formats.Count) - 1)];

        /// <summary>Throws as Word does when a protected document is changed through Word.</summary>
        internal void CheckEditable()
        {
            if (ProtectionType == WdProtectionType.wdAllowOnlyReading)
                throw new COMException("This method or property is not available because the document is protected.");
        }

        /// <summary>The text of a file: an HTML file's shown text and links, another file's text.</summary>
        internal static string ReadText(string path, List<LinkSpan> links)
        {
            var text = File.ReadAllText(path);
            return StandIn.IsHtmlFile(path) ? StandIn.HtmlToText(text, links) : text;
        }


        /// <summary>
        /// For wdFormatDocumentDefault this writes only the plain text, whereas Word writes a Word
        /// document file in that format.
        /// </summary>
        private void Write(string path, WdSaveFormat saveFormat) =>
            File.WriteAllText(path, saveFormat == WdSaveFormat.wdFormatHTML ? Html : Text.ToString());
    }

    /// <summary>The window a document is shown in; it holds the document's selection.</summary>
    public class Window
    {
        internal Window(Document document)
        {
            Document = document;
            Selection = new Selection(document);
        }

        public Application Application => Document.Application;
        public Document Document { get; }
        public Selection Selection { get; }
    }

    public class Selection
    {
        private int start, end;

        internal Selection(Document document) { Document = document; }

        public Document Document { get; }
        public int Start { get => Document.Clamp(start); set => start = value; }
        public int End { get => Math.Max(Start, Document.Clamp(end)); set => end = value; }
        public Range Range => new Range(Document, Start, End);
        public string Text { get => Range.Text; set { var range = Range; range.Text = value; SetRange(range.Start, range.End); } }
        public Characters Characters => Range.Characters;
        public InlineShapes InlineShapes => Range.InlineShapes;

        public void SetRange(int Start, int End)
        {
            start = Start;
            end = End;
            Document.Application.RaiseWindowSelectionChange(this);
        }
    }

    public class Range
    {
        private int start, end;
        private ParagraphFormat paragraphFormat;

        internal Range(Document document, int start, int end)
        {
            Document = document;
            this.start = document.Clamp(start);
            this.end = Math.Max(this.start, document.Clamp(end));
        }

        public Document Document { get; }
        public int Start { get => Document.Clamp(start); set => start = value; }
        public int End { get => Math.Max(Start, Document.Clamp(end)); set => end = value; }

        public string Text
        {
            get => Document.Text.ToString(Start, End - Start);
            set
            {
                Document.CheckEditable();
                var at = Start;
                Document.Replace(at, End, value);
                start = at;
                end = at + (value ?? string.Empty).Length;
            }
        }

        /// <summary>The character format of the range's text.</summary>
        public Font Font => new Font(this);
        /// <summary>
        /// Each Range object gets its own ParagraphFormat here, so an alignment set through it
        /// reaches neither the text nor another range over the same paragraphs, unlike Word, where
        /// it applies to the paragraphs.
        /// </summary>
        public ParagraphFormat ParagraphFormat => paragraphFormat ?? (paragraphFormat = new ParagraphFormat());
        public InlineShapes InlineShapes => new InlineShapes(this);
        public Characters Characters => new Characters(End - Start);

        /// <summary>Inserts after the range; the range grows to hold the text.</summary>
        public void InsertAfter(string Text)
        {
            Document.CheckEditable();
            var at = End;
            Document.Replace(at, at, Text);
            end = at + (Text ?? string.Empty).Length;
        }

        public void InsertFile(string FileName, ref object Range, ref object ConfirmConversions, ref object Link, ref object Attachment) =>
            InsertFile(FileName);

        /// <summary>
        /// Puts the file's text (an HTML file's shown text, with its links, and its last paragraph mark) in place of the range,
        /// which then holds it.
        /// </summary>
        public void InsertFile(string FileName, object Range = null, object ConfirmConversions = null, object Link = null, object Attachment = null)
        {
            Document.CheckEditable();
            var links = new List<LinkSpan>();
            var text = Document.ReadText(FileName, links) + (StandIn.IsHtmlFile(FileName) ? "\r\n" : string.Empty);
            var at = Start;
            Document.Replace(at, End, text, links);
            start = at;
            end = at + text.Length;
        }

        /// <summary>Collapses to the start (default) or the end.</summary>
        public void Collapse(object Direction = null)
        {
            if (StandIn.ToInt(Direction, (int)WdCollapseDirection.wdCollapseStart) == (int)WdCollapseDirection.wdCollapseEnd) start = End;
            else end = Start;
        }
    }

    public class Characters
    {
        internal Characters(int count) { Count = count; }
        public int Count { get; }
    }

    /// <summary>
    /// The character format of a range: reading gives the value its characters share (a collapsed range: the
    /// character before it; differing values: wdUndefined 9999999, or "" for Name); writing sets it on every character.
    /// </summary>
    public class Font
    {
        private const int Undefined = 9999999;
        private readonly Range range;

        internal Font(Range range) { this.range = range; }

        public string Name { get => Get(f => f.Name, string.Empty); set => Set(f => f.With(name: value)); }
        public float Size { get => Get(f => f.Size, Undefined); set => Set(f => f.With(size: value)); }
        public int Bold { get => Get(f => f.Bold, Undefined); set => Set(f => f.With(bold: value)); }
        public WdColor Color { get => Get(f => f.Color, (WdColor)Undefined); set => Set(f => f.With(color: value)); }

        private T Get<T>(Func<CharFormat, T> value, T mixed)
        {
            var document = range.Document;
            if (range.End == range.Start) return value(document.FormatAt(range.Start));
            var values = document.Formats.Skip(range.Start).Take(range.End - range.Start).Select(value).Distinct().ToList();
            return values.Count == 1 ? values[0] : mixed;
        }

        private void Set(Func<CharFormat, CharFormat> change)
        {
            var formats = range.Document.Formats;
            for (int i = range.Start; i < range.End; i++) formats[i] = change(formats[i]);
        }
    }

    internal sealed class CharFormat
    {
        public static readonly CharFormat Default = new CharFormat("Calibri", 11, 0, WdColor.wdColorAutomatic);

        private CharFormat(string name, float size, int bold, WdColor color)
        {
            Name = name;
            Size = size;
            Bold = bold;
            Color = color;
        }

        public string Name { get; }
        public float Size { get; }
        public int Bold { get; }
        public WdColor Color { get; }

        public CharFormat With(string name = null, float? size = null, int? bold = null, WdColor? color = null) =>
            new CharFormat(name ?? Name, size ?? Size, bold ?? Bold, color ?? Color);
    }

    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
    }

    /// <summary>The inline shapes within a range. Each one takes one character ('/') of the text.</summary>
    public class InlineShapes
    {
        private readonly Range range;

        internal InlineShapes(Range range) { this.range = range; }

        private List<InlineShape> Within =>
            range.Document.Shapes.Where(s => s.Position >= range.Start && s.Position < range.End).OrderBy(s => s.Position).ToList();

        public int Count => Within.Count;

        public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range) =>
            AddPicture(FileName, LinkToFile, SaveWithDocument, Range);

        /// <summary>Inserts the picture file at Range (or at this range's start); the file must exist.</summary>
        public InlineShape AddPicture(string FileName, object LinkToFile = null, object SaveWithDocument = null, object Range = null)
        {
            if (!File.Exists(FileName)) throw new FileNotFoundException("The picture file does not exist.", FileName);
            return Insert(Range as Range, FileName);
        }

        public InlineShape AddHorizontalLineStandard(ref object Range) => AddHorizontalLineStandard(Range);

        public InlineShape AddHorizontalLineStandard(object Range = null) => Insert(Range as Range, null);

        private InlineShape Insert(Range at, string pictureFile)
        {
            var document = range.Document;
            document.CheckEditable();
            at = at ?? new Range(document, range.Start, range.Start);
            var position = at.Start;
            document.Replace(position, at.End, "/");
            var shape = new InlineShape(document, position, pictureFile);
            document.Shapes.Add(shape);
            return shape;
        }
    }

    public class InlineShape
    {
        internal InlineShape(Document document, int position, string pictureFile)
        {
            Document = document;
            Position = position;
            PictureFile = pictureFile;
        }

        internal Document Document { get; }
        internal int Position { get; set; }
        /// <summary>The file a picture came from; null for a horizontal line.</summary>
        internal string PictureFile { get; }

        public Range Range => new Range(Document, Position, Position + 1);
        public float Height { get; set; }
        public FillFormat Fill { get; } = new FillFormat();
        public HorizontalLineFormat HorizontalLineFormat { get; } = new HorizontalLineFormat();
    }

    public class FillFormat
    {
        public ColorFormat ForeColor { get; } = new ColorFormat();
        public Microsoft.Office.Core.MsoFillType Type { get; private set; } = Microsoft.Office.Core.MsoFillType.msoFillBackground;
        public void Solid() => Type = Microsoft.Office.Core.MsoFillType.msoFillSolid;
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }

    public class HorizontalLineFormat
    {
        public bool NoShade { get; set; }
        public float PercentWidth { get; set; }
        public WdHorizontalLineAlignment Alignment { get; set; }
    }

    /// <summary>The hyperlinks of a document, in text order.</summary>
    public class Hyperlinks : IEnumerable
    {
        private readonly Document document;

        internal Hyperlinks(Document document) { this.document = document; }

        public IEnumerator GetEnumerator() => document.Links.ToList().GetEnumerator();

        public Hyperlink Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target) =>
            Add(Anchor, Address, SubAddress, ScreenTip, TextToDisplay, Target);

        /// <summary>Makes the Anchor range a link to Address (its text first becomes TextToDisplay, when given).</summary>
        public Hyperlink Add(object Anchor, object Address = null, object SubAddress = null, object ScreenTip = null, object TextToDisplay = null, object Target = null)
        {
            // SubAddress, ScreenTip and Target are ignored in this stub, whereas Word applies them
            // to the new link.
            var range = (Range)Anchor;
            document.CheckEditable();
            if (StandIn.Given(TextToDisplay)) range.Text = (string)TextToDisplay;
            return document.AddLink(range.Start, range.End, StandIn.Given(Address) ? (string)Address : string.Empty);
        }
    }

    public class Hyperlink
    {
        private readonly Document document;

        internal Hyperlink(Document document, int start, int end, string address)
        {
            this.document = document;
            Start = start;
            End = end;
            Address = address;
        }

        internal int Start { get; set; }
        internal int End { get; set; }

        public string Address { get; set; }

        /// <summary>Removes the link; its text stays.</summary>
        public void Delete()
        {
            document.CheckEditable();
            document.RemoveLink(this);
        }
    }
}
