namespace Telbeno.Zalsatia.Client
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// The research task pane of a window: one tab per result list (analysis, cited cases, search, pinned items ...),
    /// a status line with a Cancel button, and the text of the document opened from a list.
    /// </summary>
    public class ResearchPaneControl : UserControl
    {
        /// <summary>The result tabs.</summary>
        private readonly TabControl m_tabs;

        /// <summary>The status line.</summary>
        private readonly Label m_status;

        /// <summary>The Cancel button of the running job.</summary>
        private readonly Button m_cancel;

        /// <summary>The text of the opened document.</summary>
        private readonly TextBox m_documentText;

        /// <summary>The Pin button.</summary>
        private readonly Button m_pin;

        /// <summary>The button that embeds the pinned items in the mail.</summary>
        private readonly Button m_embed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResearchPaneControl"/> class.
        /// </summary>
        public ResearchPaneControl()
        {
            Size = new Size(300, 500);
            m_status = new Label { Dock = DockStyle.Top, Height = 22, Visible = false };
            m_cancel = new Button { Text = "Cancel", Dock = DockStyle.Top, Height = 24, Visible = false };
            m_cancel.Click += (sender, e) => OnCancel();
            m_pin = new Button { Text = "Pin to this mail", Dock = DockStyle.Bottom, Height = 26 };
            m_pin.Click += (sender, e) => OnPin();
            m_embed = new Button { Text = OfficeWindow.EmbedAsLinks, Dock = DockStyle.Bottom, Height = 26 };
            m_embed.Click += (sender, e) => EmbedPinnedItems();
            m_documentText = new TextBox { Dock = DockStyle.Bottom, Height = 160, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            m_tabs = new TabControl { Dock = DockStyle.Fill };
            Controls.Add(m_tabs);
            Controls.Add(m_documentText);
            Controls.Add(m_pin);
            Controls.Add(m_embed);
            Controls.Add(m_cancel);
            Controls.Add(m_status);
        }

        /// <summary>Raised when the user cancels the running job.</summary>
        public event EventHandler CancelClicked;

        /// <summary>Raised when the user opens an item of a list.</summary>
        public event EventHandler<ItemEventArgs> ItemOpened;

        /// <summary>Raised when the user pins the selected item of a list.</summary>
        public event EventHandler<ItemEventArgs> ItemPinned;

        /// <summary>Raised when the user asks to embed the pinned items in the mail.</summary>
        public event EventHandler EmbedClicked;

        /// <summary>Raised when the number of tabs changed.</summary>
        public event EventHandler TabCountChanged;

        /// <summary>Gets the number of tabs.</summary>
        public int TabCount
        {
            get { return m_tabs.TabPages.Count; }
        }

        /// <summary>Gets the titles of the tabs.</summary>
        public IList<string> TabTitles
        {
            get { return m_tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToList(); }
        }

        /// <summary>Gets the status line text, empty when hidden.</summary>
        public string StatusText
        {
            get { return m_status.Visible ? m_status.Text : string.Empty; }
        }

        /// <summary>
        /// Shows a list in a tab, creating the tab, and brings it to the front.
        /// </summary>
        /// <param name="title">The title of the tab.</param>
        /// <param name="items">The items of the list.</param>
        /// <param name="selectedIndex">The item to select, -1 for none.</param>
        public void ShowList(string title, IEnumerable<object> items, int selectedIndex)
        {
            TabPage page = m_tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Text == title);
            bool added = page == null;
            if (added)
            {
                page = new TabPage(title);
                var list = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
                list.DoubleClick += (sender, e) => OnOpen(list);
                page.Controls.Add(list);
                m_tabs.TabPages.Add(page);
            }

            ListBox listBox = (ListBox)page.Controls[0];
            listBox.Items.Clear();
            listBox.Items.AddRange(items.ToArray());
            if (selectedIndex >= 0 && selectedIndex < listBox.Items.Count)
            {
                listBox.SelectedIndex = selectedIndex;
            }

            m_tabs.SelectedTab = page;
            if (added)
            {
                OnTabCountChanged();
            }
        }

        /// <summary>
        /// Gets the items of a tab.
        /// </summary>
        /// <param name="title">The title of the tab.</param>
        /// <returns>The items, empty when there is no such tab.</returns>
        public IList<object> GetItems(string title)
        {
            TabPage page = m_tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Text == title);
            return page == null ? new List<object>() : ((ListBox)page.Controls[0]).Items.Cast<object>().ToList();
        }

        /// <summary>
        /// Removes a tab.
        /// </summary>
        /// <param name="title">The title of the tab.</param>
        public void RemoveList(string title)
        {
            TabPage page = m_tabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Text == title);
            if (page != null)
            {
                m_tabs.TabPages.Remove(page);
                page.Dispose();
                OnTabCountChanged();
            }
        }

        /// <summary>
        /// Shows or hides the status line and its Cancel button.
        /// </summary>
        /// <param name="text">The status, null to hide it.</param>
        /// <param name="cancellable">Whether the Cancel button shows.</param>
        public void SetStatus(string text, bool cancellable)
        {
            m_status.Text = text ?? string.Empty;
            m_status.Visible = text != null;
            m_cancel.Visible = text != null && cancellable;
        }

        /// <summary>
        /// Shows the text of a document.
        /// </summary>
        /// <param name="text">The text.</param>
        public void ShowDocumentText(string text)
        {
            m_documentText.Text = text ?? string.Empty;
        }

        /// <summary>
        /// Pins the selected item of the front tab, as the Pin button does.
        /// </summary>
        public void PinSelected()
        {
            OnPin();
        }

        /// <summary>
        /// Asks to embed the pinned items in the mail, as the Embed button does.
        /// </summary>
        public void EmbedPinnedItems()
        {
            if (EmbedClicked != null)
            {
                EmbedClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the list of the front tab.
        /// </summary>
        /// <returns>The list, or null without tabs.</returns>
        private ListBox SelectedList()
        {
            return m_tabs.SelectedTab == null ? null : (ListBox)m_tabs.SelectedTab.Controls[0];
        }

        /// <summary>Raises <see cref="ItemOpened"/> for the selected item of a list.</summary>
        /// <param name="list">The list.</param>
        private void OnOpen(ListBox list)
        {
            if (list.SelectedItem != null && ItemOpened != null)
            {
                ItemOpened(this, new ItemEventArgs(list.SelectedItem));
            }
        }

        /// <summary>Raises <see cref="ItemPinned"/> for the selected item of the front tab.</summary>
        private void OnPin()
        {
            ListBox list = SelectedList();
            if (list != null && list.SelectedItem != null && ItemPinned != null)
            {
                ItemPinned(this, new ItemEventArgs(list.SelectedItem));
            }
        }

        /// <summary>Raises <see cref="CancelClicked"/>.</summary>
        private void OnCancel()
        {
            if (CancelClicked != null)
            {
                CancelClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>Raises <see cref="TabCountChanged"/>.</summary>
        private void OnTabCountChanged()
        {
            if (TabCountChanged != null)
            {
                TabCountChanged(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// An item of a list of the research pane.
    /// </summary>
    public class ItemEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ItemEventArgs"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public ItemEventArgs(object item)
        {
            Item = item;
        }

        /// <summary>Gets the item.</summary>
        public object Item { get; private set; }
    }
}
