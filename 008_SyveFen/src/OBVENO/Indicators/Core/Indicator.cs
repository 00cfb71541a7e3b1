using System.Collections.Generic;
using System.ComponentModel;
using BRARIVIA.Rendering.Context;
using OBVENO.Indicators.Drawing;

namespace OBVENO.Indicators
{
    /// <summary>
    /// Base of the indicators: computes one value per bar from the candles of its data provider
    /// (or from another series), and keeps what it computes in its data series, the first of which
    /// holds its main value.
    /// </summary>
    public abstract partial class Indicator : INotifyPropertyChanged
    {
        private readonly List<Indicator> _indicators = new List<Indicator>();
        private IIndicatorDataProvider _dataProvider;
        private DrawingLayouts _drawingLayouts;

        protected Indicator()
            : this(false)
        {
        }

        protected Indicator(bool useCandles)
        {
            UseCandles = useCandles;
            DataSeries = new List<IDataSeries> { new ValueDataSeries("Values") };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool UseCandles { get; }

        /// <summary>
        /// The indicator stays on the panel it is made for.
        /// </summary>
        public bool DenyToChangePanel { get; protected set; }

        public IList<IDataSeries> DataSeries { get; }

        /// <summary>
        /// The series the values come from when the indicator does not read candles; without one
        /// the candles' close is used.
        /// </summary>
        public IDataSeries SourceDataSeries { get; set; }

        /// <summary>
        /// The chart shows the indicator's name and settings on its panel.
        /// </summary>
        public bool ShowDescription { get; set; }

        public IIndicatorDataProvider DataProvider
        {
            get => _dataProvider;
            set
            {
                _dataProvider = value;
                foreach (var indicator in _indicators)
                    indicator.DataProvider = value;
                OnInitialize();
                RecalculateValues();
            }
        }

        /// <summary>
        /// Levels drawn until price touches them; each is drawn on as bars are computed.
        /// </summary>
        public List<LineTillTouch> HorizontalLinesTillTouch { get; } = new List<LineTillTouch>();

        public decimal this[int bar]
        {
            get => DataSeries[0][bar];
            set => DataSeries[0][bar] = value;
        }

        /// <summary>
        /// The number of candles there are; the last one, still forming, is CurrentBar - 1.
        /// </summary>
        protected int CurrentBar => _dataProvider?.CandlesCount ?? 0;

        protected IInstrumentInfo InstrumentInfo => _dataProvider?.InstrumentInfo;

        protected string Instrument => InstrumentInfo?.Instrument;

        protected decimal TickSize => InstrumentInfo?.TickSize ?? 0;

        protected IndicatorCandle GetCandle(int bar) => _dataProvider.GetCandle(bar);

        /// <summary>
        /// Computes the bar, the indicators added to this one first, as this one reads them.
        /// </summary>
        public void Calculate(int bar, decimal value)
        {
            foreach (var indicator in _indicators)
                indicator.Calculate(bar, indicator.GetSourceValue(bar));
            OnCalculate(bar, value);

            if (HorizontalLinesTillTouch.Count > 0)
            {
                var candle = GetCandle(bar);
                foreach (var line in HorizontalLinesTillTouch)
                    line.Extend(bar, candle.High, candle.Low);
            }
        }

        protected abstract void OnCalculate(int bar, decimal value);

        /// <summary>
        /// The data provider is set, before the bars are computed.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// All bars are about to be computed again, the series cleared.
        /// </summary>
        protected virtual void OnRecalculate()
        {
        }

        /// <summary>
        /// A trade has come in.
        /// </summary>
        protected virtual void OnNewTrade(MarketDataArg arg)
        {
        }

        protected virtual void OnNewTrades(IEnumerable<MarketDataArg> trades)
        {
        }

        /// <summary>
        /// A book level has changed.
        /// </summary>
        protected virtual void MarketDepthChanged(MarketDataArg arg)
        {
        }

        /// <summary>
        /// An aggressive order's trades have come in together.
        /// </summary>
        protected virtual void OnCumulativeTrade(CumulativeTrade trade)
        {
        }

        /// <summary>
        /// Draws the indicator's own drawing in the layouts it subscribed to.
        /// </summary>
        public void Render(RenderContext context, DrawingLayouts layout)
        {
            if ((_drawingLayouts & layout) != 0)
                OnRender(context, layout);
        }

        protected virtual void OnRender(RenderContext context, DrawingLayouts layout)
        {
        }

        protected void SubscribeToDrawingEvents(DrawingLayouts layouts) => _drawingLayouts |= layouts;

        public void Dispose()
        {
            IsDisposed = true;
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Clears every series and computes all bars again from the first.
        /// </summary>
        protected void RecalculateValues()
        {
            foreach (var series in DataSeries)
                series.Clear();
            foreach (var indicator in _indicators)
                foreach (var series in indicator.DataSeries)
                    series.Clear();
            OnRecalculate();

            for (var bar = 0; bar < CurrentBar; bar++)
                Calculate(bar, GetSourceValue(bar));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void Add(Indicator indicator)
        {
            indicator.DataProvider = _dataProvider;
            _indicators.Add(indicator);
        }

        private decimal GetSourceValue(int bar)
        {
            if (!UseCandles && SourceDataSeries != null)
                return SourceDataSeries[bar];
            return GetCandle(bar).Close;
        }
    }
}
