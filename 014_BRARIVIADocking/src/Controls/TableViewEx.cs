/*
 * Replaces the grid view's behavior with FloatingPaneTableViewBehavior, created for this view.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.Native;

namespace BRARIVIA.Docking.Controls;

public class TableViewEx : TableView
{
    protected override DataViewBehavior CreateViewBehavior()
    {
        return new FloatingPaneTableViewBehavior(this);
    }
}
