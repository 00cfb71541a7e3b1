/*
 * Shows a modal add-or-edit dialog for one item and writes pending items to a repository.
 * ConfirmItem passes the item to a newly resolved edit view model and shows it in the view
 * registered for TView, with OK and Cancel buttons. It saves through that view model only when OK
 * is chosen. Flush adds each item in ItemsSource to the repository given to the constructor, then
 * empties ItemsSource.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;

internal abstract class DialogItemViewModelBase<TItem, TEditViewModel, TView> : PassThroughBase<TItem, string>, IAsyncFlushable
    where TItem : class
    where TEditViewModel : EditViewModelBase<TItem>
    where TView : class
{
    private readonly IRepository<TItem, string> _repository;

    protected DialogItemViewModelBase(IRepository<TItem, string> repository) : base(repository)
    {
        _repository = repository;
    }

    /// <summary>
    /// Returns true only when the dialog closes with OK. Cancel or any other close returns false
    /// and never calls Save, so the edits are not saved.
    /// </summary>
    protected bool ConfirmItem(bool isNew, string title, TItem item)
    {
        var editViewModel = ResolveExtension.Resolve<TEditViewModel>(this);
        editViewModel.Model = item;
        editViewModel.IsNew = isNew;

        // The first button's caption is Add for a new item and OK otherwise. Its action is the
        // edit view model's OkCommand. Cancel is flagged IsCancel.
        var commands = new[]
        {
            new UICommand(MessageBoxResult.OK,
                isNew ? Strings.AddButton : Strings.OKButton,
                editViewModel.OkCommand,
                true,
                false,
                null,
                true,
                Dock.Right,
                DialogButtonAlignment.Right),
            new UICommand
            {
                Id = MessageBoxResult.Cancel,
                Caption = Strings.Cancel,
                IsCancel = true
            }
        };

        var command = this.GetService<IDialogService>().ShowDialog(commands,
            title,
            IoCExtension.GetViewKey(typeof(TView)),
            editViewModel,
            null,
            this);

        // A command with no mapped result falls back to None, which counts as not confirmed.
        var confirmed = ViewExtension.GetMessageBoxResult(command, MessageBoxResult.None) == MessageBoxResult.OK;

        if (confirmed)
            editViewModel.Save();

        return confirmed;
    }

    /// <summary>
    /// Deleting asks nothing more: an editor that keeps items from removal does so in CanDelete.
    /// </summary>
    protected override bool IsDeleteAllowed(TItem item) => true;

    /// <summary>
    /// If Add throws partway through, items already added stay in the repository and ItemsSource is
    /// not cleared.
    /// </summary>
    public void Flush()
    {
        foreach (var item in ItemsSource)
            _repository.Add(item);

        ItemsSource.Clear();
    }
}
