using DevExpress.Mvvm;

#nullable enable

/// <summary>
/// Base view model of an action item.
/// </summary>
internal abstract class ActionItemViewModel : ViewModelBase
{
    /// <summary>
    /// These properties raise no change notification, so values set after binding do not reach the
    /// view.
    /// </summary>
    private string _name;
    /// <summary>
    /// HasHelpLink is stored apart from HelpLink, so it can say true while the link is null.
    /// </summary>
    private bool _hasHelpLink;
    private string _helpLink;
    /// <summary>
    /// Name, HelpLink and Category start as null until set.
    /// </summary>
    private string _category;

    /// <summary>
    /// Runs the action.
    /// </summary>
    public abstract void Run();

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name
    {
        get => _name;
        set => _name = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether a help link is available.
    /// </summary>
    public bool HasHelpLink
    {
        get => _hasHelpLink;
        set => _hasHelpLink = value;
    }

    /// <summary>
    /// Gets or sets the help link.
    /// </summary>
    public string HelpLink
    {
        get => _helpLink;
        set => _helpLink = value;
    }

    /// <summary>
    /// Gets or sets the category.
    /// </summary>
    public string Category
    {
        get => _category;
        set => _category = value;
    }
}
