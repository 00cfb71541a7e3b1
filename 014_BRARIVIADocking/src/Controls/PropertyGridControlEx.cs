/*
 * A DevExpress property grid that exposes its search box's post mode and post delay as its own
 * properties, defaulting to Immediate and 0. The bindings are redone on each template application,
 * so these settings follow whichever SearchControl the current template provides.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using System.Windows;
using System.Windows.Data;

namespace BRARIVIA.Docking.Controls;

public class PropertyGridControlEx : PropertyGridControl
{
    public static readonly DependencyProperty SearchPostDelayProperty = DependencyProperty.Register(nameof(SearchPostDelay), typeof(int), typeof(PropertyGridControlEx), new PropertyMetadata(0));
    public static readonly DependencyProperty SearchPostModeProperty = DependencyProperty.Register(nameof(SearchPostMode), typeof(PostMode), typeof(PropertyGridControlEx), new PropertyMetadata(PostMode.Immediate));

    public int SearchPostDelay
    {
        get => (int)GetValue(SearchPostDelayProperty);
        set => SetValue(SearchPostDelayProperty, value);
    }

    public PostMode SearchPostMode
    {
        get => (PostMode)GetValue(SearchPostModeProperty);
        set => SetValue(SearchPostModeProperty, value);
    }

    public override void OnApplyTemplate()
    {
        // Clearing the values on the search box from before base.OnApplyTemplate drops its
        // bindings to this grid, so a box replaced by the new template keeps no link here.
        var searchControl = SearchControl;
        if (searchControl is not null)
        {
            searchControl.ClearValue(DevExpress.Xpf.Editors.SearchControl.PostModeProperty);
            searchControl.ClearValue(DevExpress.Xpf.Editors.SearchControl.SearchTextPostDelayProperty);
        }

        base.OnApplyTemplate();

        // Read again because base.OnApplyTemplate can produce a different SearchControl.
        searchControl = SearchControl;
        if (searchControl != null)
        {
            searchControl.SetBinding(DevExpress.Xpf.Editors.SearchControl.PostModeProperty, new Binding(nameof(SearchPostMode)) { Source = this });
            searchControl.SetBinding(DevExpress.Xpf.Editors.SearchControl.SearchTextPostDelayProperty, new Binding(nameof(SearchPostDelay)) { Source = this });
        }
    }
}
