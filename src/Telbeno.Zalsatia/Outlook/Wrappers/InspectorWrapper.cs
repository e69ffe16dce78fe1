using System;
using OutlookInterop = Microsoft.Office.Interop.Outlook;
using WordInterop = Microsoft.Office.Interop.Word;

namespace Telbeno.Zalsatia.Outlook.Wrappers
{
    /// <summary>
    /// The add-in's state of an Outlook inspector (a mail's own window): its mail, whether its Background and
    /// WordRake buttons are pressed, and events raised on its first activation and when it closes.
    /// </summary>
    public class InspectorWrapper
    {
        /// <summary>
        /// The Word application whose selection event is hooked. It is null until the first hook,
        /// and set back to null on close.
        /// </summary>
        private WordInterop.Application m_wordApplication;
        /// <summary>
        /// Set on the first Activate, so OnFirstActivate is raised at most once per wrapper.
        /// </summary>
        private bool m_activated;

        /// <summary>
        /// Wraps an inspector and listens to its Activate and Close events.
        /// </summary>
        /// <param name="inspector">The Outlook inspector.</param>
        public InspectorWrapper(OutlookInterop.Inspector inspector)
        {
            Inspector = inspector;
            // The item is read once, here. A non-mail item gives null, and so does
            // ConversationIndex.
            MailItem = inspector.CurrentItem as OutlookInterop.MailItem;
            ((OutlookInterop.InspectorEvents_10_Event)inspector).Activate += OnActivate;
            ((OutlookInterop.InspectorEvents_10_Event)inspector).Close += OnClose;
        }

        /// <summary>
        /// Raised the first time the inspector is activated.
        /// </summary>
        public event EventHandler<InspectorEventArgs> OnFirstActivate;

        /// <summary>
        /// Raised when the inspector closes; the sender is this wrapper.
        /// </summary>
        public event EventHandler OnInspectorWrapperClosing;

        /// <summary>
        /// Gets the wrapped inspector.
        /// </summary>
        public OutlookInterop.Inspector Inspector { get; private set; }

        /// <summary>
        /// Gets the mail the inspector shows (null if it shows another kind of item).
        /// </summary>
        public OutlookInterop.MailItem MailItem { get; private set; }

        /// <summary>
        /// Gets the conversation index of the mail (null if the inspector shows no mail).
        /// </summary>
        public string ConversationIndex
        {
            get { return MailItem == null ? null : MailItem.ConversationIndex; }
        }

        /// <summary>
        /// Gets or sets whether the Background (analyze) button is pressed for the mail.
        /// </summary>
        public bool IsBackgroundPressed { get; set; }

        /// <summary>
        /// Gets or sets whether the WordRake button is pressed for the mail.
        /// </summary>
        public bool IsWordRakePressed { get; set; }

        /// <summary>
        /// Listens to the selection changes of the mail's Word editor, so that the ribbon's WordRake buttons follow
        /// the selection (whether it is on a suggestion).
        /// </summary>
        /// <param name="document">The mail's Word document.</param>
        public void ApplySelectionChangeEvent(WordInterop.Document document)
        {
            // Hooks at most once per wrapper. A later call, even with another document, is
            // ignored, so the handler is never added twice.
            if (document == null || m_wordApplication != null)
            {
                return;
            }

            m_wordApplication = document.Application;
            ((WordInterop.ApplicationEvents4_Event)m_wordApplication).WindowSelectionChange += OnWindowSelectionChange;
        }

        /// <summary>
        /// Refreshes the WordRake buttons when the selection of the mail's editor changes.
        /// </summary>
        private void OnWindowSelectionChange(WordInterop.Selection selection)
        {
            // The add-in or its ribbon may be null; then the change is ignored.
            OutlookRibbon ribbon = Globals.OutlookAddIn == null ? null : Globals.OutlookAddIn.Ribbon;
            if (ribbon != null)
            {
                // The event is hooked on the Word application, so it can fire for a selection
                // change in any of that application's windows.
                ribbon.InvalidateRakeIcon();
            }
        }

        /// <summary>
        /// Raises <see cref="OnFirstActivate"/> on the first activation.
        /// </summary>
        private void OnActivate()
        {
            if (m_activated)
            {
                return;
            }

            // The flag is set before the event is raised, so an activation from inside a handler
            // raises nothing again.
            m_activated = true;
            // Copied to a local, so a handler removed after the null check cannot cause a null
            // call.
            EventHandler<InspectorEventArgs> handler = OnFirstActivate;
            if (handler != null)
            {
                handler(this, new InspectorEventArgs(this));
            }
        }

        /// <summary>
        /// Stops listening to the inspector and raises <see cref="OnInspectorWrapperClosing"/>.
        /// </summary>
        private void OnClose()
        {
            ((OutlookInterop.InspectorEvents_10_Event)Inspector).Activate -= OnActivate;
            ((OutlookInterop.InspectorEvents_10_Event)Inspector).Close -= OnClose;
            // The Word event is unhooked only if ApplySelectionChangeEvent hooked it.
            if (m_wordApplication != null)
            {
                ((WordInterop.ApplicationEvents4_Event)m_wordApplication).WindowSelectionChange -= OnWindowSelectionChange;
                m_wordApplication = null;
            }

            // Raised after every unhook, so the handlers see a wrapper that gets no further
            // events.
            EventHandler handler = OnInspectorWrapperClosing;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
