// Stand-in for WPF (PresentationFramework), which Mono does not have: MessageBox, with only the members the add-in
// calls, shown as a WinForms message box.
namespace System.Windows
{
    /// <summary>The buttons of a message box.</summary>
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
    }

    /// <summary>The icon of a message box.</summary>
    public enum MessageBoxImage
    {
        None = 0,
        Error = 16,
        Question = 32,
        Warning = 48,
        Information = 64,
    }

    /// <summary>The answer to a message box.</summary>
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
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
