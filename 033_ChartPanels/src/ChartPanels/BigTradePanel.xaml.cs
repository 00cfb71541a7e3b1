/*
 * Hosts a chart control that draws rows supplied by a SmartTapeViewModel, and wires the two
 * together. A dispatcher timer, created with the view model's Interval, calls RefreshRows on each
 * tick. The view model's RedrawRequested event invalidates the chart, while layout and size
 * changes ask the view model for an immediate update. Pressing the middle mouse button over a row
 * opens a popup that summarises that row's prints, and releasing it closes the popup. When the
 * view model raises Closed, the render handler is detached and the timer stopped.
 */
namespace ChartPanels
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows.Threading;
    using BRARIVIA.Localization;
    using BRARIVIA.Rendering.Control;
    using MouseButtons = System.Windows.Forms.MouseButtons;

    /// <summary>
    /// Логика взаимодействия для BigTradePanel.xaml
    /// </summary>
    [System.Runtime.InteropServices.Guid("A1591FB7-FAA7-473B-9680-683E871EDA70")]
    internal sealed partial class BigTradePanel
    {
        private readonly SmartTapeViewModel _viewModel;
        private readonly DispatcherTimer _timer;
        
        public BigTradePanel(SmartTapeViewModel viewModel)
        {
            _viewModel = viewModel;

            InitializeComponent();

            DataContext = viewModel;
            // Copies the current visibility once here, because the IsVisibleChanged handler added
            // at the end of the constructor only reports later changes.
            _viewModel.IsVisible = IsVisible;

            _viewModel.RedrawRequested += chart.InvalidateRender;
            _viewModel.Closed += ViewModelClosed;
            chart.AddRenderHandler(_viewModel.Render);
            chart.AddLayoutChangedHandler(ChartLayoutChanged);

            chart.RenderMouseDown += ChartControlMouseDown;
            chart.RenderMouseUp += ChartControlMouseUp;

            // This DispatcherTimer overload starts the timer at once, so ticks begin without a
            // separate Start call.
            _timer = new DispatcherTimer(viewModel.Interval, DispatcherPriority.Normal, TimerTick, Dispatcher);

            UpdateVisibility();

            IsVisibleChanged += (_, e) => _viewModel.IsVisible = (bool) e.NewValue;
        }

        private void ViewModelClosed(object? sender, EventArgs e)
        {
            // Closed is unsubscribed first so that a second Closed event does not repeat this
            // cleanup.
            _viewModel.Closed -= ViewModelClosed;
            chart.RemoveRenderHandler(_viewModel.Render);
            _timer.Stop();
        }

        private void TimerTick(object? sender, EventArgs e)
        {
            _viewModel.RefreshRows();
        }

        private void ChartLayoutChanged(object? sender, EventArgs e)
        {
            _viewModel.Invalidate(UpdateMode.Immediately);
        }

        private void ShowVolumeInfo(int x, int y)
        {
            var item = _viewModel.FindRowAt(x, y);

            // Empty space under the cursor, and best bid/ask rows, show no popup.
            if (item == null || item.Type == AlertType.BestBidAsk)
                return;

            var trade = item.Model;

            // Prints are grouped by volume and ordered by ascending count, so volumes 10, 10 and 5
            // give one line for 5 (one lot) and then one for 10 (two lots). A null Prints list
            // shows nothing, but an empty list still opens a popup with a trade count of zero.
            var groups = trade.Prints?
                .GroupBy(tick => tick.Volume)
                .Select(group => new VolumeCountPair<decimal, int>(group.Key, group.Count()))
                .OrderBy(pair => pair.Count);

            if (groups == null)
                return;

            var text = new StringBuilder();

            foreach (var pair in groups)
                text.AppendFormat(Strings.LotsFormat, pair.Count, _viewModel.FormatVolume(pair.Volume)).AppendLine();

            text.AppendLine()
                .AppendFormat(Strings.TotalVolumeFormat, _viewModel.FormatVolume(trade.CumulativeVol))
                .AppendLine()
                .AppendFormat(Strings.TradesCountFormat, trade.Prints?.Count ?? 0);

            popupContent.Content = text;
            popup.IsOpen = true;
        }

        private void OnSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            _viewModel.Invalidate(UpdateMode.Immediately);
        }

        private void ChartControlMouseDown(object? sender, RenderControlMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
                ShowVolumeInfo(e.X, e.Y);
        }

        private void ChartControlMouseUp(object? sender, RenderControlMouseEventArgs e)
        {
            // Only a middle-button release closes the popup; other buttons leave it open.
            if (e.Button == MouseButtons.Middle && popup.IsOpen)
                popup.IsOpen = false;
        }

        private void StatusBarControl_OnIsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // The 1.5 bottom margin is added only while the status bar is hidden.
            chart.Margin = statusBar.IsVisible ? new(1.5, 0, 0, 0) : new(1.5, 0, 0, 1.5);
        }
    }
}
