using System;
using System.Collections.Generic;
using System.Drawing;
using OBVENO.Indicators.Drawing;
using Utils.Common.Collections.Synchronized;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The indicator on its chart: its panel, levels, labels and what it asks of the chart.
    /// </summary>
    public abstract partial class Indicator
    {
        /// <summary>
        /// The panel the indicator is drawn on: "Chart" for the price panel, "NewPanel" for a panel of its own.
        /// </summary>
        public string Panel { get; set; }

        /// <summary>
        /// Horizontal levels drawn across the indicator's panel.
        /// </summary>
        public List<LineSeries> LineSeries { get; } = new List<LineSeries>();

        /// <summary>
        /// The indicator draws itself (OnRender) besides its series.
        /// </summary>
        public bool EnableCustomDrawing { get; set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Texts drawn at a bar and price, by their tag.
        /// </summary>
        public SyncDictionary<string, DrawingText> Labels { get; } = new SyncDictionary<string, DrawingText>();

        /// <summary>
        /// The panel the indicator is drawn in, set by the chart.
        /// </summary>
        public IIndicatorContainer Container { get; set; }

        public event Action<int> BarValueChanged;

        protected IChart ChartInfo => _dataProvider?.ChartInfo;

        /// <summary>
        /// The bar opens a new trading session.
        /// </summary>
        protected bool IsNewSession(int bar)
            => bar > 0 && _dataProvider.IsNewSession(GetCandle(bar).Time, GetCandle(bar - 1).Time);

        protected void DoActionInGuiThread(Action action) => _dataProvider.DoActionInGuiThread(action);

        protected void RedrawChart(RedrawArg arg = null) => _dataProvider?.OnlineDataProvider?.RedrawChart(arg);

        /// <summary>
        /// A bar's value changed apart from its calculation (data come in later).
        /// </summary>
        protected void RaiseBarValueChanged(int bar) => BarValueChanged?.Invoke(bar);

        protected void AddText(string tag, string text, bool isAbovePrice, int bar, decimal price,
            Color textColor, Color fillColor, int fontSize, DrawingText.TextAlign align)
        {
            Labels[tag] = new DrawingText(text, bar, price, TickSize, isAbovePrice, textColor, fillColor, fontSize, align);
        }
    }
}
