/*
 * Picks BorderingSlaveDataTemplate for grid cells whose row is a DialogPageViewModel with
 * SkipLoadType Bundle; every other cell falls back to the default selection.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using BRARIVIA.Docking.Settings;

namespace ChartPanels;

internal sealed class RowTemplateSelector : DataTemplateSelector
{
    private DataTemplate? _borderingSlaveDataTemplate;

    public DataTemplate? BorderingSlaveDataTemplate
    {
        get => _borderingSlaveDataTemplate;
        set => _borderingSlaveDataTemplate = value;
    }

    public override DataTemplate? SelectTemplate(object d, DependencyObject s)
    {
        var element = (d as GridCellData)?.RowData?.Row as DialogPageViewModel;

        // If the template property is unset, these rows get null rather than the default template.
        if(element?.SkipLoadType == SkipLoadTypes.Bundle)
            return BorderingSlaveDataTemplate;

        return base.SelectTemplate(d, s);
    }
}
