// Stand-in for the Office host: Outlook's explorer and inspector windows as plain in-memory managed
// objects. Not the real Microsoft.Office.Interop.Outlook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);

    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();

    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_CloseEventHandler Close;
    }

    /// <summary>What explorers and inspectors share: the Application and the focus.</summary>
    public abstract class Window
    {
        internal Window(Application application) { Application = application; }

        public Application Application { get; }

        internal abstract void RaiseActivate();
    }

    public interface _Explorer
    {
        Application Application { get; }
    }

    public class Explorer : Window, _Explorer
    {
        private MAPIFolder currentFolder;
        private object[] selected = new object[0];

        internal Explorer(Application application, MAPIFolder folder) : base(application)
        {
            currentFolder = folder;
            CurrentView = new TableView { ShowReadingPane = true };
            CommandBars = new CommandBars();
        }

        internal bool IsOpen { get; private set; }

        public MAPIFolder CurrentFolder
        {
            get => currentFolder;
            set
            {
                currentFolder = value;
                selected = new object[0];
                FolderSwitch?.Invoke();
                SelectionChange?.Invoke();
            }
        }

        public dynamic CurrentView { get; set; }
        public Selection Selection => new Selection(selected);
        public CommandBars CommandBars { get; }

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;

        public void Display() => Activate();

        public void Activate()
        {
            if (!Application.Explorers.BringToTop(this)) return;   // closed
            IsOpen = true;
            Application.SetActive(this);
        }

        public void Close()
        {
            if (!Application.Explorers.Remove(this)) return;
            IsOpen = false;
            Application.WindowClosed(this);
        }

        /// <summary>Host side: the user selects these items (mails or anything else); raises SelectionChange.</summary>
        public void Select(params object[] items)
        {
            selected = (items ?? new object[0]).ToArray();
            SelectionChange?.Invoke();
        }

        /// <summary>
        /// Empty in this stub, because explorers here expose no Activate event, while Outlook's
        /// Explorer raises Activate when it gets the focus.
        /// </summary>
        internal override void RaiseActivate() { }
    }

    /// <summary>
    /// Unlike Outlook's Explorers, this stub has no Count or Item indexer, so callers can only
    /// enumerate it, add to it and handle NewExplorer.
    /// </summary>
    public class Explorers : IEnumerable
    {
        private readonly Application application;
        private readonly List<Explorer> list = new List<Explorer>();   // last one is on top

        internal Explorers(Application application) { this.application = application; }

        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        /// <summary>Opens a new explorer on the folder (shown by Display or Activate).</summary>
        public Explorer Add(object Folder)
        {
            var explorer = new Explorer(application, (MAPIFolder)Folder);
            list.Add(explorer);
            NewExplorer?.Invoke(explorer);
            return explorer;
        }

        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        internal Explorer Topmost() => list.LastOrDefault(e => e.IsOpen);

        internal bool BringToTop(Explorer explorer)
        {
            if (!list.Remove(explorer)) return false;
            list.Add(explorer);
            return true;
        }

        internal bool Remove(Explorer explorer) => list.Remove(explorer);
    }

    public class Inspector : Window, InspectorEvents_10_Event
    {
        private readonly MailItem item;
        private InspectorEvents_10_ActivateEventHandler activateHandlers;
        private InspectorEvents_10_CloseEventHandler closeHandlers;

        internal Inspector(MailItem item) : base(item.Application) { this.item = item; }

        internal bool IsOpen { get; private set; }

        public dynamic CurrentItem => item;

        /// <summary>The Word document that edits the item's body.</summary>
        public dynamic WordEditor => item.Editor;

        event InspectorEvents_10_ActivateEventHandler InspectorEvents_10_Event.Activate
        {
            add { activateHandlers += value; }
            remove { activateHandlers -= value; }
        }

        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close
        {
            add { closeHandlers += value; }
            remove { closeHandlers -= value; }
        }

        /// <summary>
        /// The Modal argument is ignored in this stub, unlike Outlook, where passing true shows the
        /// inspector as a modal window.
        /// </summary>
        public void Display(object Modal = null)
        {
            if (!IsOpen)
            {
                IsOpen = true;
                Application.Inspectors.Opened(this);
            }
            Activate();
        }

        public void Activate()
        {
            if (!IsOpen) return;
            Application.Inspectors.BringToTop(this);
            Application.SetActive(this);
        }

        /// <summary>Closes the item (its Close event may cancel) and this window.</summary>
        public void Close(OlInspectorClose SaveMode) => item.Close(SaveMode);

        /// <summary>Closes the window only (after the item agreed to close, was sent, or Outlook quits).</summary>
        internal void CloseWindow()
        {
            if (!IsOpen) return;
            IsOpen = false;
            Application.Inspectors.Remove(this);
            closeHandlers?.Invoke();
            item.CloseEditor();
            Application.WindowClosed(this);
        }

        internal override void RaiseActivate()
        {
            if (item.HasEditor) Application.EditorWord.Activate(item.Editor);
            activateHandlers?.Invoke();
        }
    }

    /// <summary>The open inspectors.</summary>
    public class Inspectors : IEnumerable
    {
        private readonly Application application;
        private readonly List<Inspector> list = new List<Inspector>();   // last one is on top

        internal Inspectors(Application application) { this.application = application; }

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        internal void Opened(Inspector inspector)
        {
            list.Add(inspector);
            NewInspector?.Invoke(inspector);
        }

        internal Inspector Topmost() => list.LastOrDefault();

        internal void BringToTop(Inspector inspector)
        {
            if (list.Remove(inspector)) list.Add(inspector);
        }

        internal void Remove(Inspector inspector) => list.Remove(inspector);
    }

    /// <summary>The items selected in an explorer, 1-based.</summary>
    public class Selection : IEnumerable
    {
        private readonly object[] items;
        internal Selection(object[] items) { this.items = items; }
        public int Count => items.Length;
        public dynamic this[object Index] => items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>The attachments selected in the reading pane or an inspector, 1-based.</summary>
    public class AttachmentSelection
    {
        private readonly Attachment[] items;

        /// <summary>Host side: the attachments the user right-clicked (the context menu's Context).</summary>
        public AttachmentSelection(params Attachment[] attachments) { items = attachments ?? new Attachment[0]; }

        /// <summary>The Outlook of the attachments' mail (null when none is selected).</summary>
        public Application Application => items.Length == 0 ? null : ((MailItem)items[0].Parent).Application;
        public int Count => items.Length;
        public Attachment this[object Index] => items[Convert.ToInt32(Index) - 1];
    }

    public class TableView
    {
        public bool ShowReadingPane { get; set; }
    }
}
