/*
 * Adds up a value per price from incoming trades and draws it in a ladder column as centered text,
 * an optional histogram bar and a fading flash. NewTrades feeds each tick into a synchronized
 * dictionary keyed by scaled price. Each entry holds the running value and the wall-clock time of
 * its last change, and each change can raise the shared maximum that scales every bar. Draw and
 * DrawFlush read that dictionary to paint, while BestBidAskUpdates supplies the quotes that the
 * AboveAsks and BelowBids modes filter against. The drawn Clear button empties the data when
 * MouseClick hits the rectangle DrawButton last stored, and UseReset empties it on interval
 * boundaries in tick time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Windows;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using MarketDataType = OBVENO.Types.MarketDataType;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Collections.Synchronized;
using Pen = BRARIVIA.Rendering.Tools.RenderPen;
using Point = System.Windows.Point;
using MouseButtons = System.Windows.Forms.MouseButtons;

using Color = System.Windows.Media.Color;

namespace SyveFen.TradingModule.Columns
{
    public class InformationalColumn : BaseColumn
    {
        /// <summary>
        /// Selects which trades add to a price's value. The numbers run from 2 to 9, so inserting
        /// or reordering members shifts the number of each later member.
        /// </summary>
        public enum InformationType
        {
            [Display(ResourceType = typeof(Strings), Name = nameof(Strings.OpenInterest))]
            OpenInterest = 2,
            [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume))]
            Trades,
            [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Buys))]
            Buys,
            [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Sells))]
            Sells,
            [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Betweens))]
            Betweens,
            [Display(ResourceType = typeof(Strings), Name = nameof(Strings.AboveAsks))]
            AboveAsks,
            [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BelowBids))]
            BelowBids,
            /// <summary>All traded volume at each price, drawn as the column's histogram.</summary>
            [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Histogram))]
            HistogramVolume
        }

        /// <summary>
        /// NewTrades reads this through Type on every tick, and the setter does not clear the data,
        /// so switching modes mid-session mixes old totals with new ones until a clear.
        /// </summary>
        private InformationType _type = InformationType.Trades;

        #region Variables

        private BestPriceType _bestPricetype = BestPriceType.Hide;
        private FontSetting _buttonFont;
        /// <summary>
        /// The three fields without an initializer (_histogramBrush, _buttonBrush,
        /// _mouseOverButtonBrush) hold the default Color until their matching color setter runs,
        /// which SettingsChanged forces.
        /// </summary>
        private System.Drawing.Color _flashColor = System.Drawing.Color.LightBlue,
            _bestpricebrush = System.Drawing.Color.DarkGray,
            _bestPriceColor = System.Drawing.Color.DarkGray,
            _histogramColor = System.Drawing.Color.Crimson,
            _selectionColor = System.Drawing.Color.FromArgb(238, 232, 170),
            _buttonfontColor = System.Drawing.Color.Black,
            _buttonTextBrush = System.Drawing.Color.Black,
            _histogramBrush,
            _buttonColor = System.Drawing.Color.FromArgb(227, 227, 227),
            _buttonBrush,
            _mouseOverButtonBrush;

        /// <summary>
        /// Maps price, already multiplied by TickSize, to a mutable pair: First is the accumulated
        /// value, and Second is the DateTime.Now of its last change, which drives the flash.
        /// </summary>
        private readonly SyncDictionary<decimal, Pair<decimal, DateTime>> _dictionary = new SyncDictionary<decimal, Pair<decimal, DateTime>>();
        private bool _righttoleft = true, _showHistogram = true;

        /// <summary>
        /// _lastX is the column's x from the last Draw call, reused by DrawFlush, which receives no
        /// x; _flashperiod is in milliseconds and _resetInterval in minutes.
        /// </summary>
        private int _lastX, _flashperiod = 2000, _resetInterval = 5;
        /// <summary>
        /// _maxValue is the largest absolute value any price has reached and only grows until the
        /// Clear button sets it to zero; _latestOi is the previous tick's open interest.
        /// </summary>
        private decimal _maxValue, _latestOi;

        private bool _resetData, _showFlash = true;
        /// <summary>
        /// Next boundary, in tick time, at which UseReset empties the data.
        /// </summary>
        private DateTime _resetTime;
        /// <summary>
        /// Where DrawButton last painted the button, kept for the hover check and for hit testing
        /// in MouseClick.
        /// </summary>
        private Rectangle _button;

        private RenderFont _buttonTop = new RenderFont("Arial", 8, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, 204);
        private Point _lastMousePosition;

        /// <summary>
        /// Latest best quotes from BestBidAskUpdates; while null, AboveAsks and BelowBids count
        /// nothing.
        /// </summary>
        private OBVENOMarketDepthEventArgs _bestbid;
        private OBVENOMarketDepthEventArgs _bestask;
        /// <summary>
        /// Wall-clock time of the last NewTrades batch, compared against FlashPeriod in
        /// IsWaitingForUpdateFlush.
        /// </summary>
        private DateTime _lastUpdatingTime;
        #endregion

        public InformationalColumn()
        {
            IsSupportedFlush = true;
            ButtonFont = new FontSetting("Arial", 8) { Bold = true };
        }

        #region Properties

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.UseReset), GroupName = nameof(Strings.ResetSettings), Order = 10)]
        public bool UseReset
        {
            get => _resetData;
            // Zeroing _resetTime means the next tick's time exceeds it, so the first tick after
            // toggling clears the data and computes a fresh boundary.
            set
            {
                _resetData = value;
                _resetTime = default;
                OnPropertyChanged(nameof(UseReset));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ResetInterval), GroupName = nameof(Strings.ResetSettings), Order = 20)]
        public int ResetInterval
        {
            get => _resetInterval;
            set
            {
                // Negative intervals are ignored without notice; zero is accepted and handled in
                // GetBeginTime.
                if (value < 0)
                    return;

                _resetInterval = value;
                OnPropertyChanged(nameof(ResetInterval));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Show), GroupName = nameof(Strings.FlashSettings), Order = 10)]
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

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.FlashSettings), Order = 20)]
        public Color FlashColor
        {
            get => _flashColor.To();
            set
            {
                _flashColor = value.To();
                OnPropertyChanged(nameof(FlashColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FlashPeriod), GroupName = nameof(Strings.FlashSettings), Order = 30)]
        public int FlashPeriod
        {
            get => _flashperiod;
            set
            {
                // Only the upper bound is checked; with a zero or negative period the elapsed-time
                // test in Draw never passes, so nothing flashes.
                if (value > 9999999)
                    return;
                _flashperiod = value;
                SetVisualName();
                OnPropertyChanged(nameof(FlashPeriod));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Type), GroupName = nameof(Strings.CommonSettings), Order = 5)]
        public InformationType Type
        {
            get => _type;
            set
            {
                _type = value;
                SetVisualName();
                OnPropertyChanged(nameof(Type));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Mode), GroupName = nameof(Strings.BestPrice), Order = 10)]
        public BestPriceType BestPriceMode
        {
            get => _bestPricetype;
            set
            {
                _bestPricetype = value;
                OnPropertyChanged(nameof(BestPriceMode));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.BestPrice), Order = 20)]
        public Color BestPriceColor
        {
            get => _bestPriceColor.To();
            set
            {
                _bestPriceColor = value.To();
                // Draw paints with _bestpricebrush, not _bestPriceColor, so a new color takes
                // effect only through this setter.
                _bestpricebrush = _bestPriceColor;
                OnPropertyChanged(nameof(BestPriceColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Show), GroupName = nameof(Strings.Histogram), Order = 10)]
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

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Histogram), Order = 20)]
        public Color HistogramColor
        {
            get => _histogramColor.To();
            set
            {
                _histogramColor = value.To();
                _histogramBrush = _histogramColor;
                OnPropertyChanged(nameof(HistogramColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.RightToLeft), GroupName = nameof(Strings.Histogram), Order = 30)]
        public bool RightToLeft
        {
            get => _righttoleft;
            set
            {
                _righttoleft = value;
                SetVisualName();
                OnPropertyChanged(nameof(RightToLeft));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MouseOver), GroupName = nameof(Strings.Button), Order = 130)]
        public Color SelectionColor
        {
            get => _selectionColor.To();
            set
            {
                _selectionColor = value.To();
                _mouseOverButtonBrush = _selectionColor;
                OnPropertyChanged(nameof(SelectionColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Button), Order = 20)]
        public Color ButtonColor
        {
            get => _buttonColor.To();
            set
            {
                _buttonColor = value.To();
                _buttonBrush = _buttonColor;
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Font), GroupName = nameof(Strings.Button), Order = 30)]
        public FontSetting ButtonFont
        {
            get => _buttonFont;
            set
            {
                // _buttonTop is passed by reference so the base helper can replace the render font
                // that DrawButton uses for the caption.
                base.SetFont(ref _buttonFont, value, ref _buttonTop, (sender, e) => base.FontOnChanged(sender, e, ref _buttonTop), nameof(ButtonFont));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FontColor), GroupName = nameof(Strings.Button), Order = 40)]
        public Color ButtonFontColor
        {
            get => _buttonfontColor.To();
            set
            {
                _buttonfontColor = value.To();
                _buttonTextBrush = _buttonfontColor;
                OnPropertyChanged(nameof(ButtonFontColor));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Keeps only the latest bid and ask; other market data types are ignored.
        /// </summary>
        public override void BestBidAskUpdates(OBVENOMarketDepthEventArgs bestQuote)
        {
            if (bestQuote.type == MarketDataType.Bid)
            {
                _bestbid = bestQuote;
            }

            if (bestQuote.type == MarketDataType.Ask)
            {
                _bestask = bestQuote;
            }
        }

        /// <summary>
        /// For each tick, the reset is applied if due and the price gets an entry if missing. The
        /// value is then added according to Type, and the change time is stamped and _maxValue
        /// raised. An entry is created even when the tick does not count, so prices can hold zero,
        /// and Draw skips those.
        /// </summary>
        public override void NewTrades(IEnumerable<Tick> ticks)
        {
            foreach (var tick in ticks)
            {
                if (UseReset)
                {
                    // Uses tick time, not the clock. Example with ResetInterval 5: a tick at
                    // 10:07:35 floors to 10:05 in GetBeginTime, so the data is cleared and the
                    // next reset falls at 10:10:00.
                    if (tick.Time > _resetTime)
                    {
                        _dictionary.Clear();
                        _resetTime = GetBeginTime(tick.Time).AddMinutes(ResetInterval);
                    }
                }

                var updateFlag = false;
                // Keys use the same TickSize scaling that Draw applies to the best bid and ask, so
                // those comparisons match stored prices.
                var price = tick.Price * Dombox.TickSize;

                if (!_dictionary.ContainsKey(price))
                    _dictionary.Add(price, new Pair<decimal, DateTime>(decimal.Zero, DateTime.Now));

                switch (Type)
                {
                    case InformationType.Trades:
                    case InformationType.HistogramVolume:
                        // The indexer returns the stored pair itself, so this updates the entry in
                        // place.
                        _dictionary[price].First += tick.Volume;
                        updateFlag = true;
                        break;
                    case InformationType.Sells:
                        if (tick.Direction != TradeDirection.Sell)
                            break;

                        _dictionary[price].First += tick.Volume;
                        updateFlag = true;
                        break;
                    case InformationType.Buys:
                        if (tick.Direction != TradeDirection.Buy)
                            break;

                        _dictionary[price].First += tick.Volume;
                        updateFlag = true;
                        break;
                    case InformationType.Betweens:
                        if (tick.Direction != TradeDirection.Between)
                            break;

                        _dictionary[price].First += tick.Volume;
                        updateFlag = true;
                        break;
                    case InformationType.AboveAsks:
                        // Compares the raw tick price with the raw quote price, before TickSize
                        // scaling; only a buy strictly above the last known ask counts.
                        if (tick.Direction == TradeDirection.Buy && _bestask != null && tick.Price > _bestask.price)
                        {
                            _dictionary[price].First += tick.Volume;
                            updateFlag = true;
                        }
                        break;
                    case InformationType.BelowBids:
                        if (tick.Direction == TradeDirection.Sell && _bestbid != null && tick.Price < _bestbid.price)
                        {
                            _dictionary[price].First += tick.Volume;
                            updateFlag = true;
                        }
                        break;
                    case InformationType.OpenInterest:
                        // Adds the change in open interest since the previous tick, which may be
                        // negative. It is skipped when either value is zero, so the first tick
                        // carrying open interest only seeds _latestOi. Example: a previous 1,000
                        // and a tick at 1,040 add 40 at this price.
                        if (tick.OI != decimal.Zero && _latestOi != decimal.Zero)
                        {
                            var diff = tick.OI - _latestOi;
                            _dictionary[price].First += diff;
                            updateFlag = true;
                        }
                        break;
                }

                // Updated for every tick whatever the Type, so in OpenInterest mode the difference
                // is always against the immediately preceding tick, even one at another price.
                _latestOi = tick.OI;

                if (updateFlag)
                {
                    _dictionary[price].Second = DateTime.Now;
                    // Absolute values keep negative open-interest totals from shrinking the scale;
                    // Draw then uses |vol / _maxValue| as the bar fraction.
                    if (Math.Abs(_dictionary[price].First) > _maxValue)
                        _maxValue = Math.Abs(_dictionary[price].First);
                }
            }

            _lastUpdatingTime = DateTime.Now;
        }

        /// <summary>
        /// Repaints only visible cells still within FlashPeriod of their last change, at the x
        /// saved by the last Draw. It does nothing unless IsWaitingForUpdateFlush returns true.
        /// </summary>
        public override void DrawFlush(RenderContext g, decimal low, decimal high, int width)
        {
            if (!IsWaitingForUpdateFlush())
                return;

            foreach (var item in _dictionary.Where(x => x.Key >= low && x.Key <= high))
            {
                var time = item.Value.Second;
                // Cells whose flash has ended are left untouched.
                if ((DateTime.Now - time).TotalMilliseconds >= FlashPeriod)
                    continue;

                var price = item.Key;
                var y = Dombox.GetYByPrice(price);

                if (!y.HasValue)
                    continue;

                this.Draw(g, price, _lastX, y.Value, width);
            }
        }

        public override void Draw(RenderContext g, decimal price, int x, int y, int width)
        {
            _lastX = x;
            // One pixel is trimmed from the width and the height, leaving a gap between cells.
            var rect = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);

            var brush = ColumnBrush;
            // The Dombox best bid and ask prices are scaled by TickSize to match the dictionary
            // keys.
            if (BestPriceMode == BestPriceType.Bid && price == Dombox.BestBid.price * Dombox.TickSize)
            {
                brush = _bestpricebrush;
            }
            else if (BestPriceMode == BestPriceType.Ask && price == Dombox.BestAsk.price * Dombox.TickSize)
            {
                brush = _bestpricebrush;
            }
            g.FillRectangle(brush, rect);

            decimal vol = 0;
            var pair = new Pair<decimal, DateTime>();
            // A price with no entry gets a fresh pair rather than a failing lookup.
            if (_dictionary.ContainsKey(price))
            {
                pair = _dictionary[price];
            }
            vol = pair.First;
            if (vol != decimal.Zero)
            {
                var updateFlag = false;
                var brushFlash = System.Drawing.Color.Transparent;
                if (ShowFlash)
                {
                    var time = (DateTime.Now - pair.Second).TotalMilliseconds;
                    if (time < FlashPeriod)
                    {
                        // Alpha falls linearly from 255 to 0 over the period. Example: 500 ms into
                        // a 2000 ms period, 255 × 0.25 = 63.75 rounds to 64, giving alpha 191.
                        brushFlash = System.Drawing.Color.FromArgb(255 - Convert.ToInt32(255d * time / FlashPeriod), _flashColor);
                        updateFlag = true;
                    }
                }

                if (_maxValue != decimal.Zero && ShowHistogram)
                {
                    // Example: width 101, vol 30 and _maxValue 120 give 100 × 0.25 = 25 pixels.
                    var histogramWidth = Convert.ToInt32((width - 1) * (Math.Abs(vol / _maxValue)));

                    // Right to left anchors the bar at the cell's right edge: for x = 0 it starts
                    // at 100 − 25 = 75.
                    var sizeRect = _righttoleft ? new Rectangle(x + width - 1 - histogramWidth, y, histogramWidth, Dombox.ActualRowHeight - 1) : new Rectangle(x, y, histogramWidth, Dombox.ActualRowHeight - 1);
                    g.FillRectangle(_histogramBrush, sizeRect);
                }

                // The flash is painted over the histogram and before the text, so the value is
                // drawn on top.
                if (updateFlag)
                    g.FillRectangle(brushFlash, rect);

                g.DrawString(Dombox.GetVolumeString(vol), RenderFont, TextBrush, rect, ColorHelper.StringCenterFormat);
            }
        }

        /// <summary>
        /// The button rectangle is recorded before painting, so MouseClick and the hover test use
        /// the last drawn position; the hover state comes from the point saved by MouseMove.
        /// </summary>
        public override void DrawButton(RenderContext g, int x, int y, int height, int width)
        {
            _button = new Rectangle(x, y, width - 1, height);

            var brush = _buttonBrush;

            if (_button.IsPointInRectangle(_lastMousePosition))
                brush = _mouseOverButtonBrush;

            g.FillRectangle(brush, _button);
            g.DrawString(Strings.Clear, _buttonTop, _buttonTextBrush, _button, ColorHelper.StringCenterFormat);
        }

        /// <summary>
        /// Reassigns each property to itself so the setters run again and rebuild derived values
        /// such as the brushes and the button render font.
        /// </summary>
        public override void SettingsChanged()
        {
            ButtonFont = ButtonFont;
            HeaderColor = HeaderColor;
            HeaderFontColor = HeaderFontColor;
            ButtonColor = ButtonColor;
            ColumnColor = ColumnColor;
            FontColor = FontColor;
            ColumnColor = ColumnColor;
            SelectionColor = SelectionColor;
            HistogramColor = HistogramColor;
        }

        public override void MouseMove(Point e)
        {
            _lastMousePosition = e;
        }

        /// <summary>
        /// A left click inside the last drawn button empties the data and zeroes _maxValue, so bars
        /// rescale from the next trade.
        /// </summary>
        public override void MouseClick(Point e, RenderControlMouseEventArgs arg)
        {
            if (arg.ChangedButton != MouseButtons.Left)
                return;
            if (!_button.IsPointInRectangle(e))
                return;

            _dictionary.Clear();
            _maxValue = 0;
        }

        /// <summary>
        /// Returns true only when flashing is off and the last trade batch arrived within 1.2 ×
        /// FlashPeriod, e.g. within 2,400 ms for the default 2,000.
        /// </summary>
        public override bool IsWaitingForUpdateFlush()
        {
            if (ShowFlash)
                return false;

            if ((DateTime.Now - _lastUpdatingTime).TotalMilliseconds > FlashPeriod * 1.2)
                return false;

            return true;
        }
        #endregion

        #region Service

        /// <summary>
        /// Empties the values only; unlike the button click, it keeps _maxValue, and it does not
        /// move the reset boundary.
        /// </summary>
        public void Clear()
        {
            _dictionary.Clear();
        }

        public override string ToString()
        {
            // Returns the same caption whatever Type is selected.
            return Strings.Trades;
        }

        /// <summary>
        /// Floors a time to the start of its ResetInterval-minute bucket, with buckets counted from
        /// DateTime's zero point.
        /// </summary>
        private DateTime GetBeginTime(DateTime tim)
        {
            var a = tim;
            // Milliseconds and seconds are removed first so the minute count below is a whole
            // number.
            a = a.AddMilliseconds(-a.Millisecond);
            a = a.AddSeconds(-a.Second);

            // Minutes since DateTime's zero point, modulo ResetInterval, give how far the time
            // sits into its interval. A ResetInterval of zero, which the setter accepts, leaves
            // the time at its whole minute.
            var min = ResetInterval == 0 ? 0 : Convert.ToInt32((a - new DateTime()).TotalMinutes % ResetInterval);
            var res = a.AddMinutes(-min);
            res = res.AddMilliseconds(-a.Millisecond);
            return res.AddSeconds(-a.Second);
        }
        #endregion
    }
}
