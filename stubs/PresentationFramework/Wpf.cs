// Stand-in for WPF (PresentationFramework), which Mono does not have: MessageBox, with only the members the add-in
// calls, shown as a WinForms message box.
namespace System.Windows
{
    /// <summary>The buttons of a message box.</summary>
    public enum MessageBoxButton
    {
        OKCancel = 1,
    }

    /// <summary>The icon of a message box.</summary>
    public enum MessageBoxImage
    {
        Warning = 48,
    }

    /// <summary>The answer to a message box.</summary>
    public enum MessageBoxResult
    {
        /// <summary>
        /// WPF also names OK (1); here OK stays unnamed.
        /// </summary>
        Cancel = 2,
    }

    /// <summary>A message box, shown through WinForms.</summary>
    public static class MessageBox
    {
        /// <summary>Shows the message and returns the user's answer.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return (MessageBoxResult)Forms.MessageBox.Show(messageBoxText, caption, (Forms.MessageBoxButtons)button, (Forms.MessageBoxIcon)icon);
        }
    }
}
