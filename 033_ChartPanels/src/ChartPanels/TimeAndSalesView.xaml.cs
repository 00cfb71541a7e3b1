/*
 * Hosts the SmartDOM control and feeds it from a SmartDomViewModel. On each data context change
 * the view unhooks the old view model, hands the new one to the DOM as its container and listens
 * to its property changes. From then on, each published value that changes is pushed into the DOM
 * method that takes it.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using BRARIVIA.Controls.SmartDom;

namespace ChartPanels
{
    /// <summary>
    /// The SmartDOM panel's content (SmartDomViewModel): the DOM control, its orders sent through
    /// the view model's commands, and the depth, trades and position the view model publishes.
    /// </summary>
    [Guid("D71AE538-D6C7-468F-9959-7F38CBE70B39")]
    internal sealed partial class TimeAndSalesView : UserControl
    {
        public TimeAndSalesView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the old view model stops a replaced one from still driving the DOM. It
            // also stops that view model's event from keeping this view alive.
            if (e.OldValue is SmartDomViewModel oldViewModel)
            {
                oldViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            // A data context that is not a SmartDomViewModel leaves the DOM's container and the
            // subscriptions as they were.
            if (e.NewValue is SmartDomViewModel viewModel)
            {
                Dom.DomContainer = viewModel;
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        /// <summary>
        /// Each value the view model publishes goes to the DOM control's method for it.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = (SmartDomViewModel)sender;
            switch (e.PropertyName)
            {
                // The when guards skip null values, so setting depth, trades, best bid/ask, centre
                // price or position to null leaves the DOM showing its last value.
                case nameof(SmartDomViewModel.CurrentMarketDepthSource) when viewModel.CurrentMarketDepthSource != null:
                    Dom.MarketDepthChanged(viewModel.CurrentMarketDepthSource);
                    break;
                case nameof(SmartDomViewModel.NewTradesSource) when viewModel.NewTradesSource != null:
                    Dom.NewTrades(viewModel.NewTradesSource);
                    break;
                case nameof(SmartDomViewModel.BestBidAsk) when viewModel.BestBidAsk != null:
                    Dom.ConnectorBestBidAskUpdates(viewModel.BestBidAsk);
                    break;
                case nameof(SmartDomViewModel.CenterByPrice) when viewModel.CenterByPrice != null:
                    Dom.CenterByPrice(viewModel.CenterByPrice.Value);
                    break;
                case nameof(SmartDomViewModel.CurrentPosition) when viewModel.CurrentPosition != null:
                    Dom.ReceivePnL(viewModel.CurrentPosition);
                    break;
                // This case has no null guard, so a cleared portfolio reaches the DOM as null.
                case nameof(SmartDomViewModel.SelectedPortfolio):
                    Dom.SetPortfolio(viewModel.SelectedPortfolio);
                    break;
            }
        }
    }
}
