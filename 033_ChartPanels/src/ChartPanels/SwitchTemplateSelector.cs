/*
 * Picks a data template by reading the item's Name member at runtime as an EditorMode: Default and
 * Alternate each get their own template, and any other mode goes to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed class SwitchTemplateSelector : DataTemplateSelector
{
    public DataTemplate DefaultTemplate { get; set; }
    public DataTemplate AlternateTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Late-bound access, so an item without a Name convertible to EditorMode fails at runtime,
        // not at compile time.
        EditorMode mode = ((dynamic)item).Name;
        switch (mode)
        {
            case EditorMode.Default:
                return this.DefaultTemplate;
            case EditorMode.Alternate:
                return this.AlternateTemplate;
            default:
                return base.SelectTemplate(item, container);
        }
    }
}
