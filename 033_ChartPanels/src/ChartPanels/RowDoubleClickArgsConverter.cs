/*
 * Turns a grid row double-click into the clicked row's data object. It returns null for a non-left
 * button, a row handle with no element, or an element whose RowData has no row.
 */
using System.Windows.Input;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;

namespace ChartPanels;

internal sealed class RowDoubleClickArgsConverter : IEventArgsConverter
{
    public object Convert(object sender, object args)
    {
        var clickArgs = (RowDoubleClickEventArgs)args;
        if (clickArgs.ChangedButton != MouseButton.Left)
            return null;

        var rowElement = clickArgs.Source.GetRowElementByRowHandle(clickArgs.HitInfo.RowHandle);
        if (rowElement is null)
            return null;

        if (rowElement.DataContext is RowData { Row: { } row })
            return row;

        return null;
    }
}
