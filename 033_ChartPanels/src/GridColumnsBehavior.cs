/*
 * Applies per-column visibility, order and width to a GridControl from a set of
 * ListViewColumnSettings. Each grid column is matched to a setting through the column's attached
 * Id and the setting's Id. Settings are applied whenever the Columns attached property changes on
 * a GridControl. They are applied again when the behavior attaches, by reading Columns from the
 * associated grid. A column with no matching setting keeps its current state and is logged.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;
using Utils.Common.Logging;
using Utils.Xaml.ExtendedListView;

internal sealed class GridColumnsBehavior : Behavior<GridControl>
{
    /// <summary>
    /// Attached Columns property; its change callback pushes the new settings onto the grid.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ColumnsProperty =
        System.Windows.DependencyProperty.RegisterAttached("Columns",
            typeof(IEnumerable<ListViewColumnSettings>),
            typeof(GridColumnsBehavior),
            new System.Windows.PropertyMetadata(null, OnColumnsChanged));

    /// <summary>
    /// Attached Id property read from each GridColumn; it defaults to an empty string, so a column
    /// without an Id matches only a setting whose Id is empty.
    /// </summary>
    public static readonly System.Windows.DependencyProperty IdProperty =
        System.Windows.DependencyProperty.RegisterAttached("Id",
            typeof(string),
            typeof(GridColumnsBehavior),
            new System.Windows.PropertyMetadata(string.Empty));

    /// <summary>
    /// Changes on objects that are not a GridControl are ignored. So is a new value that is null or
    /// not a settings sequence.
    /// </summary>
    private static void OnColumnsChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        if (d is GridControl control)
        {
            if (e.NewValue is IEnumerable<ListViewColumnSettings> items)
            {
                Update(control, items);
            }
        }
    }

    public static void SetColumns(System.Windows.DependencyObject d, IEnumerable<ListViewColumnSettings> s)
    {
        d.SetValue(ColumnsProperty, (object)s);
    }

    public static IEnumerable<ListViewColumnSettings> GetColumns(System.Windows.DependencyObject d)
    {
        return (IEnumerable<ListViewColumnSettings>)d.GetValue(ColumnsProperty);
    }

    public static void SetId(System.Windows.DependencyObject d, string s)
    {
        d.SetValue(IdProperty, (object)s);
    }

    public static string GetId(System.Windows.DependencyObject d)
    {
        return (string)d.GetValue(IdProperty);
    }

    private static void Update(GridControl d, IEnumerable<ListViewColumnSettings> s)
    {
        // OnColumnsChanged never passes null here, but OnAttached can when Columns was never set.
        if (s is null)
        {
            return;
        }

        // Duplicate setting Ids make ToDictionary throw, so no column is updated in that case.
        var map = s.ToDictionary(x => x.Id);

        foreach (var ch in ((System.Collections.ObjectModel.Collection<GridColumn>)d.Columns))
        {
            if (map.TryGetValue(GetId(ch), out var config))
            {
                ch.Visible = config.IsVisible;
                // The setting's Order becomes the column's VisibleIndex.
                ch.VisibleIndex = config.Order;
                ch.Width = config.Width;
            }
            else
            {
                // Unmatched columns are logged with the grid's DataContext as the log source.
                LoggerHelper.LogInfo(d.DataContext, "Column ["+ch.Name+"] not configured", new object[0]);
            }
        }
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        var cols = GetColumns(AssociatedObject);

        Update(AssociatedObject, cols);
    }
}
