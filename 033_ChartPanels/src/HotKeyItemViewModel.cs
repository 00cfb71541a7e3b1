/*
 * Exposes one hot-key property of a hot-key group, found by reflection, as a list item. Its title
 * and value are read once, in the constructor.
 */
using System;
using System.Reflection;
using DevExpress.Mvvm;
using Utils.Common;
using BRARIVIA.Docking.Behaviors.Keys;

internal sealed class HotKeyItemViewModel : ViewModelBase
{
    private readonly IHotKeyGroup _hotKeyGroup;
    private readonly PropertyInfo _propertyInfo;
    private bool _skipApply;
    private readonly string _title;
    private readonly HotKeyData _value;

    public HotKeyItemViewModel(IHotKeyGroup hotKeyGroup, string propertyName)
    {
        if (hotKeyGroup == null)
            throw new ArgumentNullException(nameof(hotKeyGroup));
        if (propertyName == null)
            throw new ArgumentNullException(nameof(propertyName));

        _hotKeyGroup = hotKeyGroup;
        // propertyName must name a public instance property on the group's runtime type, since the
        // title and value are read from it.
        _propertyInfo = hotKeyGroup.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
        _title = $"{hotKeyGroup}.{_propertyInfo.GetCategory()}.{_propertyInfo.GetDisplayName()}";
        // A property value that is not a HotKeyData, or is null, falls back to a new HotKeyData.
        _value = (_propertyInfo.GetValue(hotKeyGroup) as HotKeyData?) ?? new HotKeyData();
    }

    public string Title => _title;

    public HotKeyData HotKey => _value;

    public bool SkipApply
    {
        get { return _skipApply; }
        set
        {
            SetValue(ref _skipApply, value);
        }
    }

    public void RefreshValue()
    {
        // Enables the hot key by property name on the group; the stored value is not read again.
        _hotKeyGroup.SetHotKeyEnabled(_propertyInfo.Name, true);
    }
}
