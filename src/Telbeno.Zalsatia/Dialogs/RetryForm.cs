namespace Telbeno.Zalsatia.Dialogs
{
    /// <summary>
    /// Tells the user that a pinned document could not be attached to the mail and offers to retry:
    /// Retry answers OK, Cancel answers Cancel.
    /// </summary>
    public class RetryForm : ConfirmationForm
    {
        /// <summary>
        /// Creates the retry dialog.
        /// </summary>
        public RetryForm()
            : base("Retry", string.Empty)
        {
            SetDocumentName(string.Empty);
        }

        /// <summary>
        /// Names the document that could not be attached.
        /// </summary>
        /// <param name="documentName">The name of the document.</param>
        public void SetDocumentName(string documentName)
        {
            Message = string.Format("The document \"{0}\" could not be downloaded and attached to this message. Click Retry to try again, or Cancel to skip it.", documentName);
        }
    }
}
