using System.Windows;

namespace PelnoDor.Infrastructure
{
    /// <summary>
    /// Base of the program's dialogs: a window that receives the args of IDialogService.Show.
    /// </summary>
    public class DialogBase : Window
    {
        public DialogBase()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Called with the args of IDialogService.Show before the dialog is shown.
        /// </summary>
        public virtual void Initialize(object[] args)
        {
        }
    }
}
