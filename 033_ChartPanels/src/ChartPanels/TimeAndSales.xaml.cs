/*
 * Code-behind for a view hosting a grid, which resizes the grid's columns to fit their content
 * once the control has loaded.
 */
namespace ChartPanels
{
    using DevExpress.Xpf.Grid;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    [Guid("107FE260-629F-49F2-BDA7-0076D8518F23")]
    public sealed partial class GridDialogView :
            UserControl
    {
        public GridDialogView()
        {
            InitializeComponent();
            this.Loaded += SimpleView_Loaded;
        }
        private void SimpleView_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a TableView offers BestFitColumns, so any other grid view keeps its column
            // widths.
            if (Grid.View is TableView view)
            {
                view.BestFitColumns();
            }
        }
    }
}
