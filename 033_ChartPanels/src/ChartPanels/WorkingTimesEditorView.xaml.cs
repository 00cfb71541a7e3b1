/*
 * Code-behind for the working-times editor view. It only loads its markup.
 */
using System.Windows.Controls;

namespace ChartPanels;

internal sealed partial class WorkingTimesEditorView : UserControl
{
    public WorkingTimesEditorView()
    {
        this.InitializeComponent();
    }
}
