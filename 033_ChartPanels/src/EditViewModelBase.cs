/*
 * Base for edit view models that expose one OK command. Executing the command branches on IsNew:
 * new items go to OnNewClosing and existing ones to OnExistingClosing, and the CancelEventArgs is
 * passed through unchanged. The command is enabled only while the view model itself passes
 * validation.
 */
using System.ComponentModel;
using System.Windows.Input;
using DevExpress.Mvvm;

internal abstract class EditViewModelBase<T> : ItemFactoryBase<T>
    where T : class
{
    private bool isNew;

    protected EditViewModelBase()
    {
        OkCommand = new DelegateCommand<CancelEventArgs>(OnConfirm, CanOk);
    }

    [Browsable(false)]
    public bool IsNew
    {
        get => isNew;
        set => SetProperty(ref isNew, value, nameof(IsNew));
    }

    [Browsable(false)]
    public ICommand OkCommand { get; }

    /// <summary>
    /// Override to add conditions beyond the object validation done here.
    /// </summary>
    protected virtual bool CanOk(CancelEventArgs obj) => ValidationExtensions2.IsValidObject(this, true);

    private void OnConfirm(CancelEventArgs args)
    {
        if (IsNew)
        {
            OnNewClosing(args);
            return;
        }

        OnExistingClosing(args);
    }

    protected abstract void OnNewClosing(CancelEventArgs obj);

    protected abstract void OnExistingClosing(CancelEventArgs obj);

    public abstract void Save();
}
