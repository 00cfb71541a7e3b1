/*
 * Pairs a value with a display title for pick lists. ToString returns the title, so controls that
 * show items as text show that title.
 */
using DevExpress.Mvvm;
using Utils.Common;

public class ValueViewModel<T> : ViewModelBase
{
    protected ValueViewModel(T value, bool useDisplayName)
    {
        Value = value;

        // Only enum values get a title from their display name. For any other value, Title is left
        // unset.
        if (useDisplayName && value is Enum en)
            Title = ReflectionExtensions.GetDisplayName(en);
    }

    public ValueViewModel(T value, string title)
    {
        Value = value;
        Title = title;
    }
    
    public T Value
    {
        get => GetProperty(() => Value);
        set => SetProperty(() => Value, value);
    }

    public string Title
    {
        get => GetProperty(() => Title);
        set => SetProperty(() => Title, value);
    }

    public override string ToString()
    {
        return Title;
    }
}
