using System.Drawing;
using System.Windows.Input;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Control;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The indicator's share of the chart's input and live data: the chart hands each mouse and key
    /// event to the indicator first, which returns true where it handled it, and the hooks for the live
    /// book and trades it has beside those in Indicator.cs.
    /// </summary>
    public abstract partial class Indicator
    {
        protected ITradingManager TradingManager => _dataProvider?.TradingManager;

        /// <summary>
        /// Where the order book snapshot is read from.
        /// </summary>
        protected IOnlineDataProvider MarketDepthInfo => _dataProvider?.OnlineDataProvider;

        /// <summary>
        /// The region the indicator draws in.
        /// </summary>
        protected Rectangle ChartArea => Container?.Region ?? default;

        /// <summary>
        /// The last bar shown on the chart.
        /// </summary>
        protected int LastVisibleBarNumber => ChartInfo?.PriceChartContainer.TotalBars ?? 0;

        /// <summary>
        /// The chart's colour scheme is set: the indicator takes its colours from ChartInfo.ColorsStore.
        /// </summary>
        protected virtual void OnApplyDefaultColors()
        {
        }

        protected virtual void OnBestBidAskChanged(MarketDataArg depth)
        {
        }

        /// <summary>
        /// The last aggressive order's trades have grown.
        /// </summary>
        protected virtual void OnUpdateCumulativeTrade(CumulativeTrade trade)
        {
        }

        public virtual StdCursor GetCursor(RenderControlMouseEventArgs e) => StdCursor.Default;

        public virtual bool ProcessMouseMove(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseDown(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseUp(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseClick(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseWheel(int delta) => false;

        public virtual bool ProcessKeyDown(KeyEventArgs e) => false;

        public virtual bool ProcessKeyUp(KeyEventArgs e) => false;
    }
}
