using System.Collections.Generic;
using OBVENO.Indicators.Other;

namespace OBVENO.Indicators
{
    /// <summary>
    /// Candles an indicator computes, one by bar index. Reading a bar never written gives an empty
    /// candle held from then on, so its prices can be set.
    /// </summary>
    public partial class CandleDataSeries : IDataSeries
    {
        private readonly List<Candle> _values = new List<Candle>();

        public CandleDataSeries(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public bool IsHidden { get; set; }

        public bool DrawAbovePrice { get; set; }

        public DataSeriesType Type => DataSeriesType.Candle;

        public bool IgnoredByAlerts { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// The candles take part in the panel's vertical scale.
        /// </summary>
        public bool ScaleIt { get; set; } = true;

        public CandleVisualMode Mode { get; set; }

        /// <summary>
        /// The last candle's close is labelled on the price axis.
        /// </summary>
        public bool ShowCurrentValue { get; set; }

        public bool ShowTooltip { get; set; } = true;

        public bool ShowNameOnMouseOver { get; set; }

        /// <summary>
        /// How the price-axis label writes the last close.
        /// </summary>
        public string StringFormat { get; set; } = "{0}";

        public int Count => _values.Count;

        public Candle this[int bar]
        {
            get
            {
                while (_values.Count <= bar)
                    _values.Add(new Candle());
                return _values[bar];
            }
        }

        /// <summary>
        /// As a plain value series, a candle reads and writes its close.
        /// </summary>
        decimal IDataSeries.this[int bar]
        {
            get => bar >= 0 && bar < _values.Count ? _values[bar].Close : 0;
            set => this[bar].Close = value;
        }

        public void Clear() => _values.Clear();
    }
}
