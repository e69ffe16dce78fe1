namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// Asks, when the user sends a mail while its pinned items are still being attached, whether to send it now
    /// without the remaining items (OK) or to go back to the mail (Cancel).
    /// </summary>
    public class SendForm : ConfirmationForm
    {
        /// <summary>
        /// Creates the send confirmation dialog.
        /// </summary>
        public SendForm()
            : base("Send", "Pinned items are still being attached to this message. Send it now without the items not attached yet?")
        {
        }
    }
}
