/// <summary>
/// Wraps a CodeEntry as a selectable list row. The constructor rejects a null entry and assigns
/// Model, OnModelChanged copies the entry's Id, Code and Name into properties set through
/// SetProperty, and IsChecked is a selection flag held only here and never taken from the entry.
/// </summary>
internal sealed class ConnectorItemViewModel : ModelViewModelBase<CodeEntry>
{
    private int _id;
    private string _code;
    private string _name;
    private bool _isChecked;

    public ConnectorItemViewModel(CodeEntry d)
    {
        if (d == null)
        {
            throw new System.ArgumentNullException(nameof(d));
        }

        Model = d;
    }

    /// <summary>Id.</summary>
    public int Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }

    /// <summary>Код.</summary>
    public string Code
    {
        get => _code;
        set => SetProperty(ref _code, value);
    }

    /// <summary>Имя.</summary>
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }

    /// <summary>Выбранный элемент.</summary>
    public bool IsChecked
    {
        get => _isChecked;
        set => SetProperty(ref _isChecked, value);
    }

    /// <summary>
    /// IsChecked is not reset here, so a selection stays as it was when a new entry is assigned.
    /// </summary>
    protected override void OnModelChanged(CodeEntry d)
    {
        Id = d.Id;
        Code = d.Code;
        Name = d.Name;
    }
}
