namespace Telbeno.Zalsatia.Client
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Logger;

    /// <summary>
    /// The client services the office windows share.
    /// </summary>
    public class ServiceFacade
    {
        /// <summary>
        /// The user's storage of pinned items.
        /// </summary>
        private readonly UserStorageArea m_userStorageArea = new UserStorageArea();

        /// <summary>
        /// Gets the user's storage of pinned items and notes.
        /// </summary>
        public UserStorageArea UserStorageArea
        {
            get { return m_userStorageArea; }
        }
    }

    /// <summary>
    /// The user's storage of pinned items: the research documents pinned to each mail (by the mail's Telbeno id) with
    /// the user's notes, kept in PinnedItems.xml of the user folder.
    /// </summary>
    public class UserStorageArea
    {
        /// <summary>
        /// The file of the storage, in the user folder.
        /// </summary>
        private const string StorageFileName = "PinnedItems.xml";

        /// <summary>
        /// The length of a note preview.
        /// </summary>
        private const int PreviewLength = 250;

        /// <summary>
        /// Guards the file.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Raised when pins were added.
        /// </summary>
        public event EventHandler PinnedItemsChanged;

        /// <summary>
        /// Gets the path of the storage file.
        /// </summary>
        public static string StoragePath
        {
            // Plain concatenation with no separator added, so TelbenoUserFolderPath must end with
            // a path separator.
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + StorageFileName; }
        }

        /// <summary>
        /// Gets the pinned items of a mail.
        /// </summary>
        /// <param name="mailId">The Telbeno id of the mail.</param>
        /// <param name="titleFilter">Only the pins whose title contains this text; all when empty.</param>
        /// <param name="withFullNotes">Whether NotesPreview holds the whole note instead of its first 250 characters.</param>
        /// <returns>The pinned items, or null when the storage cannot be read.</returns>
        public Collection<PinnedItem> GetPinnedItems(Guid mailId, string titleFilter, bool withFullNotes)
        {
            XDocument storage = Load();
            if (storage == null)
            {
                // Null, not an empty collection, so callers can tell an unreadable file from a
                // mail with no pins.
                return null;
            }

            var items = new Collection<PinnedItem>();
            foreach (XElement pin in PinsOf(storage, mailId))
            {
                // A pin with no title gets an empty one. Any non-empty filter then skips it.
                string title = (string)pin.Attribute("title") ?? string.Empty;
                // A case-insensitive "contains" test under the current culture.
                if (!string.IsNullOrEmpty(titleFilter) && title.IndexOf(titleFilter, StringComparison.CurrentCultureIgnoreCase) < 0)
                {
                    continue;
                }

                string note = (string)pin.Element("Note") ?? string.Empty;
                items.Add(new PinnedItem
                {
                    PinId = (string)pin.Attribute("id"),
                    Title = title,
                    Description = (string)pin.Attribute("description") ?? string.Empty,
                    NotesPreview = withFullNotes || note.Length <= PreviewLength ? note : note.Substring(0, PreviewLength),
                    Citation = new Citation
                    {
                        CitationText = (string)pin.Attribute("cite") ?? string.Empty,
                        Name = title,
                        Signal = (ShepardSignal)((int?)pin.Attribute("signal") ?? 0),
                        NewSignal = (int?)pin.Attribute("newSignal") ?? 0,
                        CitationPermaUrl = ToUri((string)pin.Attribute("permaUrl")),
                        CitationPublicUrl = ToUri((string)pin.Attribute("publicUrl")),
                        CitationDeliveryUrl = ToUri((string)pin.Attribute("deliveryUrl"))
                    }
                });
            }

            return items;
        }

        /// <summary>
        /// Counts the pinned items of a mail.
        /// </summary>
        /// <param name="mailId">The Telbeno id of the mail.</param>
        /// <param name="titleFilter">Only the pins whose title contains this text; all when empty.</param>
        /// <returns>The number of pins, or -1 when the storage cannot be read.</returns>
        public int GetPinCount(Guid mailId, string titleFilter)
        {
            Collection<PinnedItem> items = GetPinnedItems(mailId, titleFilter, false);
            // -1 keeps an unreadable file apart from a mail with 0 pins.
            return items == null ? -1 : items.Count;
        }

        /// <summary>
        /// Gets the whole note of a pin.
        /// </summary>
        /// <param name="pinId">The id of the pin.</param>
        /// <returns>The note, empty when the pin has none.</returns>
        public string GetNote(Guid pinId)
        {
            XDocument storage = Load();
            if (storage == null)
            {
                return string.Empty;
            }

            string id = pinId.ToString("D", CultureInfo.InvariantCulture);
            // Searches the pins of every mail, since pin ids are unique across the file. Case is
            // ignored, so an upper-case id in the file still matches.
            XElement pin = storage.Descendants("Pin").FirstOrDefault(p => string.Equals((string)p.Attribute("id"), id, StringComparison.OrdinalIgnoreCase));
            // ?? binds tighter than ?:, so a found pin without a Note element also gives an empty
            // string.
            return pin == null ? string.Empty : (string)pin.Element("Note") ?? string.Empty;
        }

        /// <summary>
        /// Pins a research document to a mail.
        /// </summary>
        /// <param name="mailId">The Telbeno id of the mail.</param>
        /// <param name="citation">The document.</param>
        /// <param name="description">The description of the pin.</param>
        /// <param name="note">The user's note.</param>
        /// <returns>The id of the new pin.</returns>
        public Guid Pin(Guid mailId, ICitation citation, string description, string note)
        {
            if (citation == null)
            {
                throw new ArgumentNullException("citation");
            }

            Guid pinId = Guid.NewGuid();
            // Load, change and save happen under one lock so two concurrent pins cannot overwrite
            // each other's save. Load takes the same lock again, which Monitor allows on the same
            // thread.
            lock (m_lock)
            {
                XDocument storage = Load();
                if (storage == null)
                {
                    // When the file cannot be read, nothing is saved, no event is raised and
                    // Guid.Empty is returned.
                    return Guid.Empty;
                }

                string id = mailId.ToString("D", CultureInfo.InvariantCulture);
                // Appends to the first Mail element with this id. PinsOf reads every such element,
                // so pins under duplicate entries are still listed.
                XElement mail = storage.Root.Elements("Mail").FirstOrDefault(m => string.Equals((string)m.Attribute("id"), id, StringComparison.OrdinalIgnoreCase));
                if (mail == null)
                {
                    mail = new XElement("Mail", new XAttribute("id", id));
                    storage.Root.Add(mail);
                }

                mail.Add(new XElement(
                    "Pin",
                    new XAttribute("id", pinId.ToString("D", CultureInfo.InvariantCulture)),
                    new XAttribute("title", citation.Name ?? citation.CitationText ?? string.Empty),
                    new XAttribute("description", description ?? string.Empty),
                    new XAttribute("cite", citation.CitationText ?? string.Empty),
                    new XAttribute("signal", (int)citation.Signal),
                    new XAttribute("permaUrl", citation.CitationPermaUrl == null ? string.Empty : citation.CitationPermaUrl.AbsoluteUri),
                    new XAttribute("publicUrl", citation.CitationPublicUrl == null ? string.Empty : citation.CitationPublicUrl.AbsoluteUri),
                    new XAttribute("deliveryUrl", citation.CitationDeliveryUrl == null ? string.Empty : citation.CitationDeliveryUrl.AbsoluteUri),
                    new XElement("Note", note ?? string.Empty)));
                // Nothing here catches an exception from Save; it leaves the method before the
                // event is raised.
                storage.Save(StoragePath);
            }

            // Raised after the lock is released, so handlers that read the storage again do not
            // run while it is held.
            OnPinnedItemsChanged();
            return pinId;
        }

        /// <summary>
        /// Raises <see cref="PinnedItemsChanged"/>.
        /// </summary>
        private void OnPinnedItemsChanged()
        {
            // Copied to a local so a handler removed between the check and the call cannot leave a
            // null delegate.
            EventHandler handler = PinnedItemsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the pins of a mail in the storage.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="mailId">The Telbeno id of the mail.</param>
        /// <returns>The pin elements.</returns>
        private static System.Collections.Generic.IEnumerable<XElement> PinsOf(XDocument storage, Guid mailId)
        {
            string id = mailId.ToString("D", CultureInfo.InvariantCulture);
            // Every Mail element with the id is read and their pins are merged.
            return storage.Root.Elements("Mail")
                .Where(m => string.Equals((string)m.Attribute("id"), id, StringComparison.OrdinalIgnoreCase))
                .SelectMany(m => m.Elements("Pin"));
        }

        /// <summary>
        /// Reads the storage file.
        /// </summary>
        /// <returns>The storage (empty when the file does not exist yet), or null when it cannot be read.</returns>
        private XDocument Load()
        {
            lock (m_lock)
            {
                try
                {
                    // A missing file gives an empty storage, not null. The file is first written
                    // when Pin saves.
                    return File.Exists(StoragePath) ? XDocument.Load(StoragePath) : new XDocument(new XElement("PinnedItems"));
                }
                catch (IOException exception)
                {
                    AddInTrace.WriteException(exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    AddInTrace.WriteException(exception);
                }
                catch (XmlException exception)
                {
                    AddInTrace.WriteException(exception);
                }

                // Only these three failures become null. Any other exception propagates to the
                // caller.
                return null;
            }
        }

        /// <summary>
        /// Reads an address.
        /// </summary>
        /// <param name="value">The address, may be empty.</param>
        /// <returns>The address, or null.</returns>
        private static Uri ToUri(string value)
        {
            Uri uri;
            // Empty, null or relative values give null, so a bad address in the file cannot break
            // the listing.
            return Uri.TryCreate(value, UriKind.Absolute, out uri) ? uri : null;
        }
    }
}
