/*
 * Contract for showing dialogs derived from DialogBase, either by type with constructor-style
 * arguments or as a ready instance, and for closing one.
 */
namespace PelnoDor.Infrastructure
{
    public interface IDialogService
    {
        TDialog Show<TDialog>(params object[] args) where TDialog : DialogBase;
        DialogBase Show(DialogBase dialog);
        DialogBase Close();
    }
}
