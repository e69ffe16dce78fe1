namespace Telbeno.Zalsatia.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Microsoft.Office.Tools;
    using Telbeno.Zalsatia.Common;
    using Telbeno.Zalsatia.Logger;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// Keeps one <see cref="OfficeWindow"/> per mail shown in an Outlook window (the inspector's mail or the reading pane's
    /// selected mail), keyed by the mail's EntryID, or "INS_" + its ConversationIndex while it is unsaved.
    /// </summary>
    public class OfficeWindowManager
    {
        /// <summary>
        /// The manager of the add-in.
        /// </summary>
        private static readonly OfficeWindowManager m_current = new OfficeWindowManager();

        /// <summary>
        /// The service registry shared by the add-in instances.
        /// </summary>
        private static readonly Commuter m_commuter = new Commuter();

        /// <summary>
        /// The windows by mail key.
        /// </summary>
        private readonly Dictionary<string, IOfficeWindow> m_windows = new Dictionary<string, IOfficeWindow>();

        /// <summary>
        /// The client services (user storage area).
        /// </summary>
        private readonly ServiceFacade m_clientFacade = new ServiceFacade();

        /// <summary>
        /// Prevents a default instance of the <see cref="OfficeWindowManager"/> class from being created.
        /// </summary>
        private OfficeWindowManager()
        {
        }

        /// <summary>
        /// Gets the manager of the add-in.
        /// </summary>
        public static OfficeWindowManager Current
        {
            get { return m_current; }
        }

        /// <summary>
        /// Gets the registry of the services the add-in offers to the task pane process.
        /// </summary>
        public static Commuter Commuter
        {
            get { return m_commuter; }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="Init"/> has run.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Gets the client (the add-in) the windows belong to.
        /// </summary>
        public IClient Client { get; private set; }

        /// <summary>
        /// Gets the id of the add-in instance.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the task panes of the add-in.
        /// </summary>
        public CustomTaskPaneCollection TaskPanes { get; private set; }

        /// <summary>
        /// Gets or sets the ribbon of the add-in.
        /// </summary>
        public IRibbon Ribbon { get; set; }

        /// <summary>
        /// Gets the windows by mail key.
        /// </summary>
        public Dictionary<string, IOfficeWindow> Windows
        {
            get { return m_windows; }
        }

        /// <summary>
        /// Gets the client services.
        /// </summary>
        public ServiceFacade ClientFacade
        {
            get { return m_clientFacade; }
        }

        /// <summary>
        /// Gets the active Outlook window (explorer or inspector).
        /// </summary>
        public object ActiveWindow
        {
            get { return Client == null ? null : Client.ActiveWindow; }
        }

        /// <summary>
        /// Finds the window of a context through a given manager.
        /// </summary>
        /// <param name="manager">The manager to ask; the current one when null.</param>
        /// <param name="context">The Outlook window or Word document.</param>
        /// <returns>The office window, created if needed.</returns>
        public static IOfficeWindow GetOfficeWindow(OfficeWindowManager manager, object context)
        {
            return (manager ?? Current).GetOfficeWindow(context, true);
        }

        /// <summary>
        /// Starts the manager for the add-in.
        /// </summary>
        /// <param name="taskPanes">The task panes of the add-in.</param>
        /// <param name="client">The add-in.</param>
        /// <param name="id">The id of the add-in instance.</param>
        public void Init(CustomTaskPaneCollection taskPanes, IClient client, string id)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            TaskPanes = taskPanes;
            Client = client;
            Id = id;
            m_clientFacade.UserStorageArea.PinnedItemsChanged += (sender, e) => client.OnPinnedItemCountChange();
            m_commuter.RegisterServiceProvider("enhancedPane", this);
            Facade.RegisterMe(id);
            IsInitialized = true;
            AddInTrace.WriteLine("Office window manager initialized for " + client.AppType + " " + client.OfficeVersion);
        }

        /// <summary>
        /// Finds the window of a context, creating it.
        /// </summary>
        /// <param name="context">The Outlook window or Word document; the active window when null.</param>
        /// <returns>The office window, or null when the context shows no mail.</returns>
        public IOfficeWindow GetOfficeWindow(object context)
        {
            return GetOfficeWindow(context, true);
        }

        /// <summary>
        /// Finds the window of a context through a given manager.
        /// </summary>
        /// <param name="manager">The manager to ask; this one when null.</param>
        /// <param name="context">The Outlook window or Word document.</param>
        /// <param name="create">Whether to create the window when it does not exist.</param>
        /// <returns>The office window, or null.</returns>
        public IOfficeWindow GetOfficeWindow(OfficeWindowManager manager, object context, bool create)
        {
            return (manager ?? this).GetOfficeWindow(context, create);
        }

        /// <summary>
        /// Finds the window of a context.
        /// </summary>
        /// <param name="context">The Outlook window (explorer, inspector) or Word document or window; the active window when null.</param>
        /// <param name="create">Whether to create the window when it does not exist.</param>
        /// <returns>The office window, or null when there is none (or the context shows no mail).</returns>
        public IOfficeWindow GetOfficeWindow(object context, bool create)
        {
            if (context == null)
            {
                context = ActiveWindow;
                if (context == null)
                {
                    return null;
                }
            }

            lock (m_windows)
            {
                Word.Document document = context as Word.Document;
                Word.Window wordWindow = context as Word.Window;
                if (wordWindow != null)
                {
                    document = wordWindow.Document;
                }

                if (document != null)
                {
                    return m_windows.Values.FirstOrDefault(w => w.Document == document);
                }

                Outlook.MailItem mail = GetMail(context);
                if (mail == null)
                {
                    return null;
                }

                string key = GetKey(mail);
                IOfficeWindow window;
                if (m_windows.TryGetValue(key, out window))
                {
                    ((OfficeWindow)window).Attach(context, mail);
                    return window;
                }

                if (!create)
                {
                    return null;
                }

                window = new OfficeWindow(this, key, context, mail);
                m_windows.Add(key, window);
                return window;
            }
        }

        /// <summary>
        /// Finds the window of a context without creating it.
        /// </summary>
        /// <param name="context">The Outlook window or Word document.</param>
        /// <returns>The office window, or null.</returns>
        public IOfficeWindow HaveOfficeWindow(object context)
        {
            return GetOfficeWindow(context, false);
        }

        /// <summary>
        /// Forgets office windows and closes their task panes, e.g. when the task pane process was lost.
        /// </summary>
        /// <param name="context">The Outlook window whose office window goes.</param>
        /// <param name="removeAll">Whether every office window goes, not only the one of the context.</param>
        public void RemoveOfficeWindow(object context, bool removeAll)
        {
            lock (m_windows)
            {
                List<string> keys;
                if (removeAll)
                {
                    keys = m_windows.Keys.ToList();
                }
                else
                {
                    IOfficeWindow window = GetOfficeWindow(context, false);
                    keys = m_windows.Where(pair => pair.Value == window).Select(pair => pair.Key).ToList();
                }

                foreach (string key in keys)
                {
                    ((OfficeWindow)m_windows[key]).Close();
                    m_windows.Remove(key);
                }
            }
        }

        /// <summary>
        /// Gets the pinned items of a mail.
        /// </summary>
        /// <param name="mailId">The Telbeno id of the mail.</param>
        /// <returns>The pinned items, or null when the user storage cannot be read.</returns>
        public Collection<PinnedItem> GetPinnedItems(Guid mailId)
        {
            return m_clientFacade.UserStorageArea.GetPinnedItems(mailId, string.Empty, false);
        }

        /// <summary>
        /// Gets the key of a mail.
        /// </summary>
        /// <param name="mail">The mail.</param>
        /// <returns>Its EntryID, or "INS_" + its ConversationIndex while unsaved.</returns>
        internal static string GetKey(Outlook.MailItem mail)
        {
            return string.IsNullOrEmpty(mail.EntryID) ? "INS_" + mail.ConversationIndex : mail.EntryID;
        }

        /// <summary>
        /// Gets the mail an Outlook window shows.
        /// </summary>
        /// <param name="context">The explorer or inspector.</param>
        /// <returns>The inspector's mail or the first selected mail of the explorer, or null.</returns>
        private static Outlook.MailItem GetMail(object context)
        {
            Outlook.Inspector inspector = context as Outlook.Inspector;
            if (inspector != null)
            {
                return inspector.CurrentItem as Outlook.MailItem;
            }

            Outlook.Explorer explorer = context as Outlook.Explorer;
            if (explorer != null)
            {
                Outlook.Selection selection = explorer.Selection;
                if (selection != null && selection.Count > 0)
                {
                    return selection[1] as Outlook.MailItem;
                }
            }

            return null;
        }
    }
}
