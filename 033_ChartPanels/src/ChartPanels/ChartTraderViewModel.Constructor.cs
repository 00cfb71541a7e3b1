using System;
using System.Linq;
using DevExpress.Mvvm;

namespace ChartPanels
{
    internal abstract partial class ChartTraderViewModel
    {
        /// <summary>
        /// The chart trader's panel of one chart: it follows the trader's security and OCO state
        /// (until disposed) and sends the session's orders through it.
        /// </summary>
        protected ChartTraderViewModel(ChartPanelViewModel2 parent, ChartViewModel chart, ChartTrader2 chartTrader)
        {
            _parent = parent ?? throw new ArgumentNullException(nameof(parent));
            _chart = chart ?? throw new ArgumentNullException(nameof(chart));
            _chartTrader = chartTrader ?? throw new ArgumentNullException(nameof(chartTrader));
            _dataFeedSession = chart.GetChartStorage();
            _changePnLModeCommand = new DelegateCommand(ChangePnLMode, CanChangePnLMode);
            _showConnectorsCommand = new DelegateCommand(ShowConnectors, CanShowConnectors);
            _showInstructionsCommand = new DelegateCommand(ShowInstructions, CanShowInstructions);
            _changeOcoGroupStateCommand = new DelegateCommand<System.Windows.Input.MouseButtonEventArgs>(ChangeOcoGroupState, CanChangeOcoGroupState);
            _chartTrader.SecuritySelected += OnSecuritySelected;
            _chartTrader.AddOcoStateListener(OnOcoStateChanged);
        }

        /// <summary>
        /// The security's trading options give the order flags shown for each kind of order and
        /// the times in force offered (the defaults where the connector gives none).
        /// </summary>
        private void OnSecurityTradingOptionsChanged()
        {
            var options = SecurityTradingOptions;
            MarketOrderFlags = options?.CreateMarketOrderFlagsObject();
            LimitOrderFlags = options?.CreateLimitOrderFlagsObject();
            ConditionalMarketOrderFlags = options?.CreateConditionalMarketOrderFlagsObject();
            ConditionalLimitOrderFlags = options?.CreateConditionalLimitOrderFlagsObject();
            var tifs = options is null
                ? Array.Empty<OBVENO.DataFeedsCore.TimeInForce>()
                : new[] { OBVENO.DataFeedsCore.TimeInForce.Day, OBVENO.DataFeedsCore.TimeInForce.GTC, OBVENO.DataFeedsCore.TimeInForce.IOC, OBVENO.DataFeedsCore.TimeInForce.FOK }
                    .Where(tif => options.TimeInForce.HasFlag(tif)).ToArray();
            TifsSource = tifs.Length > 0 ? tifs : DefaultTifs;
        }
    }
}
