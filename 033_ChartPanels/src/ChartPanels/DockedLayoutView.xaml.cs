/*
 * Code-behind for a layout control view that only loads its markup.
 */
using DevExpress.Xpf.LayoutControl;

namespace ChartPanels;

internal sealed partial class DockedLayoutView : LayoutControl
{
    public DockedLayoutView()
    {
        this.InitializeComponent();
    }
}
