/*
 * Adapts the content-loading behavior to a property grid by reading and writing its SelectedObject
 * as the content value.
 */
using DevExpress.Xpf.PropertyGrid;
using BRARIVIA.Docking.Behaviors;

namespace ChartPanels;

internal sealed class PropertyGridContentBehavior : ContentLoadingBehaviorBase<PropertyGridControl>
{
    protected override object GetValue(PropertyGridControl owner)
    {
        return owner.SelectedObject;
    }

    protected override void SetValue(PropertyGridControl owner, object value)
    {
        owner.SelectedObject = value;
    }
}
