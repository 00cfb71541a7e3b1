using System.Runtime.InteropServices;

namespace ChartPanels
{
    /// <summary>
    /// The watchlist panel's content: its rows, drawn by the view model (WatchlistViewModel.DrawRows).
    /// </summary>
    [Guid("F9731882-7029-4587-8E8E-A41970CAD747")]
    internal sealed partial class WatchlistView
    {
        public WatchlistView(WatchlistViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
            chart.AddRenderHandler(viewModel.DrawRows);
        }
    }
}
