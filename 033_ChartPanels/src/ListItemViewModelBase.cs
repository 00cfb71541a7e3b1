/*
 * View-model base for list entries: Title and IsEnabled raise change notifications through
 * SetProperty, items start enabled, and the EditorMode given at construction is fixed as ItemType.
 */
using DevExpress.Mvvm;

internal abstract class ListItemViewModelBase : ViewModelBase
{
    private string FTitle;
    private bool FIsEnabled;
    private readonly EditorMode FType;

    protected ListItemViewModelBase(EditorMode type)
    {
        FType = type;
        IsEnabled = true;
    }

    public string Title
    {
        get => FTitle;
        set => SetProperty(ref FTitle, value, nameof(Title));
    }

    public bool IsEnabled
    {
        get => FIsEnabled;
        set => SetProperty(ref FIsEnabled, value, nameof(IsEnabled));
    }

    public EditorMode ItemType => FType;
}
