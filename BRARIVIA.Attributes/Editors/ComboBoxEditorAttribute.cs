namespace BRARIVIA.Attributes.Editors;

using System;
using System.Collections;

/// <summary>
/// Edits a property with a combo box whose items a type gives.
/// </summary>
public class ComboBoxEditorAttribute : Attribute
{
    private readonly Type _itemsSourceType;

    /// <param name="itemsSourceType">An enumerable type whose instance is the list of items; it
    /// may take the object that owns the property in its constructor.</param>
    public ComboBoxEditorAttribute(Type itemsSourceType)
    {
        _itemsSourceType = itemsSourceType;
    }

    public string DisplayMember { get; set; }

    public string ValueMember { get; set; }

    public bool IsTextEditable { get; set; }

    public bool AutoComplete { get; set; }

    /// <summary>
    /// The items for the property of <paramref name="parentObject"/>.
    /// </summary>
    public IEnumerable GetItemsSource(object parentObject)
    {
        var withOwner = _itemsSourceType.GetConstructor(new[] { typeof(object) });
        return (IEnumerable)(withOwner is not null
            ? withOwner.Invoke(new[] { parentObject })
            : Activator.CreateInstance(_itemsSourceType));
    }
}
