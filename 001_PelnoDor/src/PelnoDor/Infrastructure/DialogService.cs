/*
 * Creates each dialog from the MEF container, passes it the caller's args and shows it modally. A
 * stack of the open dialogs tracks nesting: Show pushes a dialog before ShowDialog blocks and pops
 * it once ShowDialog returns. As a result the owner of a new dialog, and the target of Close, is
 * always the innermost dialog still open.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;

namespace PelnoDor.Infrastructure
{
    /// <summary>
    /// Creates dialogs through MEF and shows them modally over the main window or the dialog
    /// above it; Close closes the top one.
    /// </summary>
    [Export(typeof(IDialogService))]
    public class DialogService : IDialogService
    {
        private readonly CompositionContainer container;
        /// <summary>
        /// The top of the stack is the dialog whose ShowDialog call is currently blocking.
        /// </summary>
        private readonly Stack<DialogBase> dialogs = new Stack<DialogBase>();

        [ImportingConstructor]
        public DialogService(CompositionContainer container)
        {
            this.container = container;
        }

        public TDialog Show<TDialog>(params object[] args) where TDialog : DialogBase
        {
            var dialog = container.GetExportedValue<TDialog>();
            // Initialize runs before the window is shown, so a dialog can hook Loaded or set its
            // title from the args first.
            dialog.Initialize(args);
            Show(dialog);
            return dialog;
        }

        public DialogBase Show(DialogBase dialog)
        {
            // The owner is chosen before the push, so a dialog opened from inside another dialog
            // is owned by that dialog; with an empty stack the main window owns it.
            dialog.Owner = dialogs.Count > 0 ? dialogs.Peek() : Application.Current.MainWindow;
            dialogs.Push(dialog);
            try
            {
                dialog.ShowDialog();
            }
            finally
            {
                // The pop sits in finally, so the stack stays matched to the open windows even
                // when ShowDialog throws.
                dialogs.Pop();
            }
            return dialog;
        }

        public DialogBase Close()
        {
            // With no dialog open, nothing is closed and null is returned.
            if (dialogs.Count == 0)
                return null;
            var dialog = dialogs.Peek();
            // Closing the top window makes its pending ShowDialog return, and the Show call that
            // opened it then pops it from the stack.
            dialog.Close();
            return dialog;
        }
    }
}
