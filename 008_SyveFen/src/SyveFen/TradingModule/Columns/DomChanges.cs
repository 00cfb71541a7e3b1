/*
 * Tracks, for each price level, how much resting volume changed between consecutive market-depth
 * updates, and draws the running total, latest change and change count as a DOM column with an
 * optional histogram and a fading flash. MarketDepthChanged keeps the latest depth record per side
 * in _asks/_bids and, when a level's volume moves from one nonzero value to another by at least
 * Filter, adds the difference into _dictionary. NewTrades adds traded volume to levels already
 * there. UpdateTotalChange keeps _maxLevelOfChanges on the level with the largest absolute total,
 * which scales the histogram. Draw paints one row, DrawFlush repaints only rows still flashing,
 * and the Clear button drawn by DrawButton resets totals through MouseClick.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using Point = System.Windows.Point;
using SyveFen.Misc;
using OBVENO.Types;
using Utils.Common.Collections.Synchronized;
using System.Linq;
using BRARIVIA.Rendering.Control;
using OBVENO.Indicators.Drawing;
using System.Collections.Generic;
using BRARIVIA.Localization;
// ReSharper disable Always

namespace SyveFen.TradingModule.Columns
{
    public class DomChanges : BaseColumn
    {
        public enum ChangesType
        {
            [Display(ResourceType = typeof(Strings), Name = "BidChanges")]
            BidChanges,
            [Display(ResourceType = typeof(Strings), Name = "AskChanges")]
            AskChanges,
            [Display(ResourceType = typeof(Strings), Name = "Both")]
            Both
        }

        public enum VisualType
        {
            [Display(ResourceType = typeof(Strings), Name = "Changes")]
            Changes,
            [Display(ResourceType = typeof(Strings), Name = "Changes_Latest")]
            Changes_Latest,
            [Display(ResourceType = typeof(Strings), Name = "Changes_Latest_Count")]
            Changes_Latest_Count
        }

        /// <summary>
        /// Per-price accumulator: Total sums counted depth changes plus traded volume, Count and
        /// LatestChange describe only depth changes, Time is when the last counted change arrived,
        /// and IsFlashed becomes true once Draw sees the flash period has passed, which drops the
        /// row from DrawFlush.
        /// </summary>
        private sealed class Data
        {
            public decimal Total { get; set; }
            public DateTime Time { get; set; }
            public int Count { get; set; }
            public decimal LatestChange { get; set; }
            public bool IsFlashed { get; set; }
        }

        private FontSetting _buttonFont;
        private BestPriceType _bestPricetype;
        private DateTime _lastUpdatingTime;

        /// <summary>
        /// X of the most recent full Draw; DrawFlush has no x of its own and reuses it.
        /// </summary>
        private int _lastX;

        /// <summary>
        /// Keyed by the scaled price (update price times TickSize), the same key Draw and DrawFlush
        /// look up.
        /// </summary>
        private readonly SyncDictionary<decimal, Data> _dictionary = new();
        private bool _autoclear;
        private decimal _filter;
        private int _maxValue;

        private Rectangle _button;
        private Color _buttonBrush;
        /// <summary>
        /// Updated by MouseMove and read by DrawButton to choose the hover colour.
        /// </summary>
        private Point _lastMousePosition;

        private OBVENOMarketDepthEventArgs _bestbid;
        private OBVENOMarketDepthEventArgs _bestask;
        private RenderFont _buttonTop = new("Microsoft Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point, 204);
        private Color _mouseOverButtonBrush;
        private bool _showHistogram;
        private VisualType _visualType;

        /// <summary>
        /// Last depth record seen at each price for one side; it is the baseline the next update at
        /// that price is compared against.
        /// </summary>
        private readonly SyncDictionary<decimal, OBVENOMarketDepthEventArgs> _asks = new();

        private readonly SyncDictionary<decimal, OBVENOMarketDepthEventArgs> _bids = new();
        private bool _showFlash = true;
        private int _flashperiod = 500;
        private ChangesType _type = ChangesType.AskChanges;
        private Color _flashColor = Color.LightBlue;
        private Color _bestpricebrush = Color.DarkGray;
        private Color _bestPriceColor = Color.DarkGray;
        private Color _selectionColor = Color.FromArgb(238, 232, 170);
        private Color _buttonColor = Color.FromArgb(227,227,227);
        private Color _buttonfontColor = Color.Black;
        private Color _buttonTextBrush = Color.Black;

        /// <summary>
        /// Reference to the Data with the largest absolute Total; a fresh Data with Total 0 stands
        /// for "no maximum yet", so the first nonzero total takes its place.
        /// </summary>
        private Data _maxLevelOfChanges = new();

        private Color _histogramColor = Color.Coral;

        public DomChanges()
        {
            // Opts the column into flush repaints, which DrawFlush and IsWaitingForUpdateFlush
            // serve.
            IsSupportedFlush = true;
            ButtonFont = new FontSetting("Microsoft Sans Serif", 8) { Bold = true };
        }

        [Display(ResourceType = typeof(Strings), Name = "Show", GroupName = "FlashSettings", Order = 10)]
        public bool ShowFlash
        {
            get => _showFlash;
            set
            {
                _showFlash = value;
                SetVisualName();
                OnPropertyChanged(nameof(ShowFlash));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "FlashSettings", Order = 20)]
        public System.Windows.Media.Color FlashColor
        {
            get => _flashColor.To();
            set
            {
                _flashColor = value.To();
                OnPropertyChanged(nameof(FlashColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "FlashPeriod", GroupName = "FlashSettings", Order = 30)]
        public int FlashPeriod
        {
            get => _flashperiod;
            set
            {
                // Larger values are ignored and the previous period is kept.
                if (value > 9999999)
                    return;

                _flashperiod = value;
                SetVisualName();
                OnPropertyChanged(nameof(FlashPeriod));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Show", GroupName = "Histogram", Order = 10)]
        public bool ShowHistogram
        {
            get => _showHistogram;
            set
            {
                _showHistogram = value;
                SetVisualName();
                OnPropertyChanged(nameof(ShowHistogram));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Histogram", Order = 20)]
        public System.Windows.Media.Color HistogramColor
        {
            get => _histogramColor.To();
            set
            {
                _histogramColor = value.To();
                OnPropertyChanged(nameof(HistogramColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Mode", GroupName = "BestPrice", Order = 10)]
        public BestPriceType BestPriceMode
        {
            get => _bestPricetype;
            set
            {
                _bestPricetype = value;
                OnPropertyChanged(nameof(BestPriceMode));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "BestPrice", Order = 20)]
        public System.Windows.Media.Color BestPriceColor
        {
            get => _bestPriceColor.To();
            set
            {
                _bestPriceColor = value.To();
                // Draw reads the brush field, so the colour and brush are set together here.
                _bestpricebrush = _bestPriceColor;
                OnPropertyChanged(nameof(BestPriceColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "MouseOver", GroupName = "Button", Order = 130)]
        public System.Windows.Media.Color SelectionColor
        {
            get => _selectionColor.To();
            set
            {
                _selectionColor = value.To();
                _mouseOverButtonBrush = _selectionColor;
                OnPropertyChanged(nameof(SelectionColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Button", Order = 20)]
        public System.Windows.Media.Color ButtonColor
        {
            get => _buttonColor.To();
            set
            {
                _buttonColor = value.To();
                _buttonBrush = _buttonColor;
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Font", GroupName = "Button", Order = 30)]
        public FontSetting ButtonFont
        {
            get => _buttonFont;
            set => SetFont(ref _buttonFont, value, ref _buttonTop, (sender, e) => FontOnChanged(sender, e, ref _buttonTop), nameof(ButtonFont));
        }

        [Display(ResourceType = typeof(Strings), Name = "FontColor", GroupName = "Button", Order = 40)]
        public System.Windows.Media.Color ButtonFontColor
        {
            get => _buttonfontColor.To();
            set
            {
                _buttonfontColor = value.To();
                _buttonTextBrush = _buttonfontColor;
                OnPropertyChanged(nameof(ButtonFontColor));
            }
        }
        
        [Display(ResourceType = typeof(Strings), Name = "Type", GroupName = "CommonSettings", Order = 1)]
        public ChangesType Type
        {
            get => _type;
            set
            {
                _type = value;
                SetVisualName();
                OnPropertyChanged(nameof(Type));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "VisualMode", GroupName = "CommonSettings", Order = 2)]
        public VisualType VisualMode
        {
            get => _visualType;
            set
            {
                _visualType = value;
                SetVisualName();
                OnPropertyChanged(nameof(VisualMode));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "Filter", GroupName = "CommonSettings", Order = 3)]
        public decimal Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                SetVisualName();
                OnPropertyChanged(nameof(Filter));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = "UseAutoClear", GroupName = "CommonSettings", Order = 3)]
        public bool UseAutoClear
        {
            get => _autoclear;
            set
            {
                _autoclear = value;
                SetVisualName();
                OnPropertyChanged(nameof(UseAutoClear));
            }
        }

        /// <summary>
        /// Only a side the column tracks is affected. When that side's best price moves, its
        /// snapshot dictionary is emptied, so the next update at each price only seeds a new
        /// baseline and is not counted; with auto-clear all totals and the maximum are reset as
        /// well. The first quote for a side is only stored.
        /// </summary>
        public override void BestBidAskUpdates(OBVENOMarketDepthEventArgs bestQuote)
        {
        
            if (bestQuote.type == MarketDataType.Bid)
            {
                if (_bestbid != null)
                {
                    if (_type is ChangesType.BidChanges or ChangesType.Both)
                    {
                        if (_bestbid.price != bestQuote.price)
                        {
                            if (_autoclear)
                            {
                                _dictionary.Clear();
                                _maxLevelOfChanges = new Data();
                            }
                            _bids.Clear();
                        }
                    }
                }

                _bestbid = bestQuote;
            }

            if (bestQuote.type == MarketDataType.Ask)
            {
                if (_bestask != null)
                {
                    if (_type == ChangesType.AskChanges || _type == ChangesType.Both)
                    {
                        if (_bestask.price != bestQuote.price)
                        {
                            if (_autoclear)
                            {
                                _dictionary.Clear();
                                _maxLevelOfChanges = new Data();
                            }
                            _asks.Clear();
                        }
                    }
                }

                _bestask = bestQuote;
            }
        }

        /// <summary>
        /// Resets totals and the maximum but keeps the _asks/_bids baselines, so counting resumes
        /// with the next update.
        /// </summary>
        public void ClearValues()
        {
            _dictionary.Clear();
            _maxLevelOfChanges = new Data();
            _maxValue = 0;
        }

        /// <summary>
        /// Example: at a level the old volume is 40 and the new one is 25, so diff is -15. With
        /// Filter 10 it counts, giving Total -15, Count +1, LatestChange -15, Time now and the
        /// flash restarted. With Filter 20 the Data entry is still created but stays at Count 0, so
        /// Draw shows nothing for it.
        /// </summary>
        public override void MarketDepthChanged(IEnumerable<OBVENOMarketDepthEventArgs> updates)
        {
            foreach (OBVENOMarketDepthEventArgs d in updates)
            {
                if (_type != ChangesType.Both)
                {
                    if (_type == ChangesType.AskChanges && d.type == MarketDataType.Bid || _type == ChangesType.BidChanges && d.type == MarketDataType.Ask)
                        continue;
                }

                SyncDictionary<decimal, OBVENOMarketDepthEventArgs> currentDico = _asks;
                if (d.type == MarketDataType.Bid)
                    currentDico = _bids;


                decimal price = d.price * Dombox.TickSize;

                OBVENOMarketDepthEventArgs oldValue;

                // Reading the old record and storing the new one under one lock keeps the pair
                // consistent for this price.
                lock (currentDico.SyncRoot)
                {
                    if (!currentDico.TryGetValue(price, out oldValue))
                    {
                        currentDico.Add(price, d);
                    }
                    else
                    {
                        currentDico[price] = d;
                    }
                }

                // A level appearing or vanishing (volume 0) or seen for the first time only
                // refreshes the baseline and adds no change.
                if (oldValue != null && oldValue.Volume != 0 && d.Volume != 0)
                {
                    // The entry is created before the Filter check, so a level can exist with
                    // Count 0.
                    if (!_dictionary.TryGetValue(price, out Data pair))
                    {
                        lock (_dictionary.SyncRoot)
                        {
                            pair = new Data();
                            _dictionary.Add(price, pair);
                        }
                    }
                    decimal diff = d.Volume - oldValue.Volume;
                    // Absolute value, so shrinking and growing count alike. With Filter 0 an
                    // unchanged volume also passes: Count, Time and flash update even though
                    // UpdateTotalChange ignores the zero diff.
                    if (Math.Abs(diff) >= _filter)
                    {
                        UpdateTotalChange(pair, diff);
                        pair.Time = DateTime.Now;
                        pair.Count++;
                        pair.LatestChange = diff;
                        pair.IsFlashed = false;
                    }
                }
            }

            _lastUpdatingTime = DateTime.Now;
        }

        /// <summary>
        /// Example: A is the maximum with Total 50 and B has 30. B gets +25 and reaches 55,
        /// exceeding 50, so B becomes the maximum. If A instead gets -30, falling to 20, it is
        /// still the maximum, so every level is rescanned and B (30) takes over. Ties go to the
        /// first match in enumeration order. A zero diff changes nothing.
        /// </summary>
        private void UpdateTotalChange(Data pair, decimal diff)
        {
            if (diff == 0)
                return;

            var newKeyValue = pair.Total + diff;

            if (Math.Abs(newKeyValue) > Math.Abs(_maxLevelOfChanges.Total))
            {
                pair.Total = newKeyValue;
                _maxLevelOfChanges = pair;
            }
            else if (_maxLevelOfChanges == pair)
            {
                pair.Total = newKeyValue;
                var max = _dictionary.Max(a => Math.Abs(a.Value.Total));
                _maxLevelOfChanges = _dictionary.Values.First(a => Math.Abs(a.Total) == max);
            }
            else
            {
                pair.Total = newKeyValue;
            }
        }



        /// <summary>
        /// Adds traded volume only at prices that already have an entry. Trades elsewhere, or below
        /// Filter, are dropped. Count, Time and the flash are untouched, and _lastUpdatingTime is
        /// not refreshed.
        /// </summary>
        public override void NewTrades(IEnumerable<Tick> ticks)
        {
            foreach (Tick tick in ticks)
            {
                decimal price = tick.Price * Dombox.TickSize;

                if (tick.Volume < _filter)
                    continue;
                
                if (_dictionary.TryGetValue(price, out Data pair))
                {
                    UpdateTotalChange(pair, tick.Volume);
                }
            }
        }

        /// <summary>
        /// Repaints only visible rows that have counted changes and are not yet marked flashed, at
        /// the x of the last full Draw. Rows whose price maps to no y are skipped. Once a row's
        /// period has passed, Draw sets IsFlashed, so the row gets one last repaint without tint
        /// and then drops out.
        /// </summary>
        public override void DrawFlush(RenderContext g, decimal low, decimal high, int width)
        {
            if (!IsWaitingForUpdateFlush())
                return;

            lock (_dictionary.SyncRoot)
            {
                foreach (var line in _dictionary.Where(a => a.Key >= low && a.Key <= high))
                {
                    if (line.Value.Count == 0 || line.Value.IsFlashed)
                        continue;

                    var price = line.Key;
                    var y = Dombox.GetYByPrice(price);

                    if (y.HasValue)
                        Draw(g, price, _lastX, y.Value, width);
                }
            }
        }

        public override void Draw(RenderContext g, decimal price, int x, int y, int width)
        {
            _lastX = x;

            // One pixel narrower and shorter than the cell, leaving the grid line visible.
            var rect = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);
            var brushToUse = ColumnBrush;

            // The best quote is scaled by TickSize so it matches the dictionary keys.
            if (BestPriceMode == BestPriceType.Bid && price == Dombox.BestBid.price * Dombox.TickSize)
            {
                brushToUse = _bestpricebrush;
            }
            else if (BestPriceMode == BestPriceType.Ask && price == Dombox.BestAsk.price * Dombox.TickSize)
            {
                brushToUse = _bestpricebrush;
            }
            g.FillRectangle(brushToUse, rect);

            // A price with no entry yields an empty Data with Count 0, so only the background is
            // painted.
            var pair = _dictionary.TryGetValue(price) ?? new Data();
            var total = pair.Total;
            var count = pair.Count;
            var change = pair.LatestChange;
            var time = pair.Time;

            if (count != 0)
            {
                if (ShowHistogram && _maxLevelOfChanges.Total != 0 && total != 0)
                {
                    // The bar is half the column at most, scaled by |total| / |max|. Example:
                    // width 100, total -30, max 60 gives 30*100/60 = 50, halved to 25. A negative
                    // total extends 25 px left of the centre and a positive one to the right.
                    var maxWidth = (int)(Math.Abs(total) * width / Math.Abs(_maxLevelOfChanges.Total)) / 2;
                    var mHist = total > 0 ? new Rectangle(x + width / 2, y, maxWidth, Dombox.ActualRowHeight - 1) : new Rectangle(x + width / 2 - maxWidth, y, maxWidth, Dombox.ActualRowHeight - 1);
                    g.FillRectangle(_histogramColor, mHist);
                }

                if (ShowFlash)
                {
                    var d = DateTime.Now - time;
                    var passed = d.TotalMilliseconds;
                    if (passed < FlashPeriod)
                    {
                        // Alpha falls linearly with elapsed time. Example: alpha 255, period 500,
                        // 250 ms passed gives Convert.ToInt32(127.5) = 128 (rounded to even), so
                        // alpha is 127.
                        var sColor = Color.FromArgb(_flashColor.A - Convert.ToInt32(_flashColor.A * passed / FlashPeriod), _flashColor);
                        g.FillRectangle(sColor, rect);
                        // Keeps the row eligible for DrawFlush while it is still fading.
                        pair.IsFlashed = false;
                    }
                    else
                    {
                        pair.IsFlashed = true;
                    }
                }

                // Changes centres the total. Changes_Latest puts the total left and the latest
                // change right in parentheses. The last mode adds the count centred in angle
                // brackets.
                if (_visualType == VisualType.Changes)
                {
                    g.DrawString(total.ToString(), RenderFont, TextBrush, rect, ColorHelper.StringCenterFormat);
                }
                else if (_visualType == VisualType.Changes_Latest)
                {
                    g.DrawString(total.ToString(), RenderFont, TextBrush, rect, ColorHelper.StringLeftFormat);
                    g.DrawString("(" + change + ")", RenderFont, TextBrush, rect, ColorHelper.StringRightFormat);
                }
                else
                {
                    g.DrawString(total.ToString(), RenderFont, TextBrush, rect, ColorHelper.StringLeftFormat);
                    g.DrawString("(" + change + ")", RenderFont, TextBrush, rect, ColorHelper.StringRightFormat);
                    g.DrawString("<" + count + ">", RenderFont, TextBrush, rect, ColorHelper.StringCenterFormat);
                }
            }
        }

        public override void DrawButton(RenderContext g, int x, int y, int height, int width)
        {
            // Stored so MouseClick can hit-test against the rectangle drawn last.
            _button = new Rectangle(x, y, width - 1, height);
            var bRect = _buttonBrush;

            if (_button.IsPointInRectangle(_lastMousePosition))
                bRect = _mouseOverButtonBrush;

            g.FillRectangle(bRect, _button);
            g.DrawString(Strings.Clear, _buttonTop, _buttonTextBrush, _button, ColorHelper.StringCenterFormat);
        }

        public override void SettingsChanged()
        {
            // Self-assignments rerun the setters, rebuilding the brush fields and the button font
            // derived from the stored settings.
            ButtonFont = ButtonFont;
            HeaderColor = HeaderColor;
            HeaderFontColor = HeaderFontColor;
            ButtonColor = ButtonColor;
            ColumnColor = ColumnColor;
            FontColor = FontColor;
            ColumnColor = ColumnColor;
            SelectionColor = SelectionColor;
        }



        public override void MouseMove(Point e)
        {
            _lastMousePosition = e;
        }

        public override void MouseClick(Point e, RenderControlMouseEventArgs arg)
        {
            // Only a left click inside the last drawn button clears; the baselines in _asks/_bids
            // are kept.
            if (arg.ChangedButton == RenderControlMouseButtons.Left && _button.IsPointInRectangle(e))
            {
                _dictionary.Clear();
                _maxLevelOfChanges = new Data();
                _maxValue = 0;
            }
        }

        /// <summary>
        /// True while flashing is enabled and the last depth update is within 1.4 times FlashPeriod
        /// (500 ms gives 700 ms). A row's flash starts no later than that update, so the margin
        /// lets DrawFlush still reach rows whose flash just ended and repaint them plain.
        /// </summary>
        public override bool IsWaitingForUpdateFlush()
        {
            if (!ShowFlash)
                return false;

            if ((DateTime.Now- _lastUpdatingTime).TotalMilliseconds > FlashPeriod * 1.4)
                return false;

            return true;
        }

        /// <summary>
        /// Display name comes from the localized resources.
        /// </summary>
        public override string ToString() => Strings.DomChanges;


    }

}
