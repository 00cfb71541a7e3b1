namespace OBVENO.Indicators.Technical
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using BRARIVIA.Rendering.Context;
    using BRARIVIA.Rendering.Settings;
    using BRARIVIA.Rendering.Tools;

    /// <summary>
    /// What the seven parts of the trading DOM use and none of them holds: its constructor, the
    /// rest of the pace calculator, the series the calbevan area draws and the DOM filters' list.
    /// </summary>
    public partial class TradingDepthOfMarket
    {
        public TradingDepthOfMarket()
        {
            EnableCustomDrawing = true;
            SubscribeToDrawingEvents(DrawingLayouts.Historical | DrawingLayouts.LatestBar | DrawingLayouts.Final);

            _paceCalculator = new PaceCalculator(new FilterInt("OrderSpeedInterval", true) { Value = 1 });
            _pace = new Line();
            _buys = new Line();
            _sells = new Line();
            _currentPrice = new Line();
            _bestBidLine = new Line();
            _bestAskLine = new Line();
            _buyMarkets = new Line();
            _sellMarkets = new Line();

            _depth = new MarketDepth();
            _orders = new OrdersStore();
            _positions = new MyTradesStore();
            _pingWatcher = new PingWatcher();
            _calbeVanCollector = new CalbeVanCollector();
            _majorLevels = new List<Tuple<decimal, int>>();
            _minorLevels = new List<Tuple<decimal, int>>();

            Filters = new FiltersCollection();
            Filters.CollectionChanged += Filters_CollectionChanged;

            UpperCutOff = new FilterInt("UpperCutOff", true);
            Contrast = new FilterInt("Contrast", true);
            VerticalSmoothing = new FilterInt("VerticalSmoothing", true);
            PowScale = new FilterInt("PowScale", false) { Value = 3 };
            CustomColorStep = new FilterInt("CustomColorStep", false) { Value = 1 };
            CustomFilter = new Filter("CustomFilter", false);
            SmoothingMode = VerticalSmoothingModes.Auto;
            AnimationSpeed = 1;

            _minorLevelsPenSettings = new PenSettings();
            _majorLevelsPenSettings = new PenSettings();
            _heatmapSpeedBuyBorder = new PenSettings();
            _heatmapSpeedSellBorder = new PenSettings();
            _calbeVanBuyBorder = new PenSettings();
            _calbeVanSellBorder = new PenSettings();
            _positionBorder = new PenSettings();

            _font = new RenderFont("Arial", 9);
            _labelFont = new RenderFont("Arial", 9);
            _notificationfont = new RenderFont("Arial", 10);
            _pingFont = new RenderFont("Arial", 8);
            _outsideOrdersFont = new RenderFont("Arial", 8);
            _positionsPanelFont = new RenderFont("Arial", 10);
            _editorFont = new RenderFont("Arial", 9);
            _domFont = _font;
            _calbeVanfont = new FontSetting("Arial", 9);

            StopOrdersModeKey = Array.Empty<Key>();
            SetCenterPrice = Array.Empty<Key>();

            // Widths and heights in pixels; the DOM and position panel as the comments in the parts
            // give them (300 and 20).
            DomWidth = 300;
            _positionPanelHeight = 20;
            _pingsPanelHeight = 16;
            _editorsHeight = 20;
            _splitterWidth = 4;
            _ordersWidth = 60;
            _labelsMinSize = 14;
            _heatmapBarWidth = 2;
            _maxHeatmapBarsCount = 2000;
        }

        /// <summary>
        /// The DOM filters: a level's volume above a filter's value draws it in the filter's colour.
        /// </summary>
        public class FiltersCollection : ObservableCollection<DomFilter>
        {
        }

        /// <summary>
        /// A series that the timer adds one point to per tick, keeping the last MaxItemsCount.
        /// </summary>
        class Line
        {
            private readonly List<decimal> _values = new List<decimal>();

            public int MaxItemsCount { get; set; } = int.MaxValue;

            public decimal Maximum
            {
                get
                {
                    lock (_values)
                        return _values.Count == 0 ? 0 : _values.Max();
                }
            }

            public void AddPoint(decimal value)
            {
                lock (_values)
                {
                    _values.Add(value);
                    if (_values.Count > MaxItemsCount)
                        _values.RemoveRange(0, _values.Count - MaxItemsCount);
                }
            }

            /// <summary>
            /// A copy of the points, oldest first.
            /// </summary>
            public List<decimal> GetValues()
            {
                lock (_values)
                    return _values.ToList();
            }
        }

        partial class PaceCalculator : IDisposable
        {
            public PaceCalculator(FilterInt interval)
            {
                _syncRoot = new object();
                _interval = interval;
            }

            /// <summary>
            /// Drops the batches older than Interval (seconds) from the speeds, so each speed is
            /// the volume traded over the last Interval.
            /// </summary>
            public void OnTimer()
            {
                lock (_syncRoot)
                {
                    var from = DateTime.Now.AddSeconds(-_interval.Value);
                    while (_trades.Count > 0 && _trades[0].Item1 < from)
                    {
                        foreach (var trade in _trades[0].Item2)
                        {
                            Speed -= trade.Volume;
                            if (trade.Direction == TradeDirection.Buy)
                                AsksSpeed -= trade.Volume;
                            else if (trade.Direction == TradeDirection.Sell)
                                BidsSpeed -= trade.Volume;
                        }

                        _trades.RemoveAt(0);
                    }
                }
            }

            public void Dispose()
            {
                lock (_syncRoot)
                    _trades.Clear();

                Speed = BidsSpeed = AsksSpeed = 0;
            }
        }
    }
}
