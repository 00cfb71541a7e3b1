/*
 * Keeps a running tally of traded volume per price for one side of a depth-of-market ladder, with
 * IsBuy choosing buy or sell, and paints it into each row with a fading flash after each counted
 * trade. NewTrades turns each tick's integer price into a decimal key (tick index times
 * Dombox.TickSize) and adds the volume of trades on this side to _dictionary. Both trades and
 * BestBidAskUpdates move the tracked best price through UpdatePrice, which schedules the price
 * just left in _priceToDelete and removes tallies whose deadline has passed. Draw paints a single
 * row from the tally, applying the filters and the flash. DrawFlush repaints only the rows that
 * are still flashing, and only while IsWaitingForUpdateFlush reports recent feed activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using OBVENO.Types;
using MarketDataType = OBVENO.Types.MarketDataType;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Rendering.Control;
using Utils.Common.Collections.Synchronized;
using Rectangle = System.Drawing.Rectangle;
using FontStyle = System.Drawing.FontStyle;
using static System.Windows.Media.Imaging.ColorHelper;

namespace SyveFen.TradingModule.Columns
{
    public class BuySellColumn : BaseColumn
    {
        /// <summary>
        /// Maps a price key (tick index × TickSize) to the volume accumulated there and the time of
        /// the last counted trade; that time drives the flash fade.
        /// </summary>
        private readonly SyncDictionary<decimal, Pair<decimal, DateTime>> _dictionary =
            new SyncDictionary<decimal, Pair<decimal, DateTime>>();
        /// <summary>
        /// Maps a price key the best price has moved away from to the time after which its tally
        /// may be removed, as set by UpdatePrice.
        /// </summary>
        private readonly SyncDictionary<decimal, DateTime> _priceToDelete = new SyncDictionary<decimal, DateTime>();

        private bool _clearOnlyTouchedPrice;

        private bool _isBuy = true;
        private bool _showFlash = true;

        /// <summary>
        /// Latest best quotes, replaced either by quote updates or by trades printing at a
        /// different price; their price fields are integer tick indexes, not decimal prices.
        /// </summary>
        private OBVENOMarketDepthEventArgs _bestbid = new OBVENOMarketDepthEventArgs();
        private OBVENOMarketDepthEventArgs _bestask = new OBVENOMarketDepthEventArgs();

        private Color _flashColor = Color.Orange;
        private int _flashperiod = 2000;

        /// <summary>
        /// Milliseconds a price stays scheduled before its tally may be removed; 0 makes
        /// UpdatePrice remove the tally as soon as the best price reaches it.
        /// </summary>
        private int _interval = 2500;

        private Filter _minFilter = new Filter();
        private Filter _maxFilter = new Filter();

        private BestPriceType _bestPricetype;
        private Color _selectionColor = Color.FromArgb(238, 232, 170);

        private Color _bestpricebrush = Color.DarkGray;
        private Color _bestPriceColor = Color.DarkGray;

        private Color _buttonfontColor = Color.Black;

        private Color _buttonTextBrush = System.Drawing.Color.Black;
        private FontSetting _buttonFont;

        private RenderFont _buttonTop = new RenderFont(BRARIVIA.Localization.Strings.Lang == "en-US" ? "Arial" : "Tahoma", 8, FontStyle.Bold, GraphicsUnit.Pixel, 204);

        private TradeDirection _lastTickDirection;

        private Color _lastTradeColor = Color.Yellow;
        private Color _lastTradeBrush = Color.Yellow;

        private DateTime _lastUpdatingTime;

        private Color _buttonColor = Color.FromArgb(227, 227, 227);
        private Color _buttonBrush;
        private Color _mouseOverButtonBrush;

        /// <summary>
        /// Decimal key of the most recent trade of either direction, used by Draw to highlight the
        /// last-trade row.
        /// </summary>
        private decimal _lastprice;
        /// <summary>
        /// Button bounds from the last DrawButton call; MouseClick hit-tests against this, so a
        /// click before the first draw tests an empty rectangle.
        /// </summary>
        private Rectangle _button;
        private Point _lastMousePosition;
        /// <summary>
        /// X position from the last Draw call, reused by DrawFlush, which is not given an x of its
        /// own.
        /// </summary>
        private int _lastX;
        /// <summary>
        /// Last bid and ask tick indexes passed to UpdatePrice; each change is reported once as an
        /// old-to-new move.
        /// </summary>
        private int _latestBidPrice;
        private int _latestAskPrice;

        public BuySellColumn()
        {
            IsSupportedFlush = true;
            ButtonFont = new FontSetting(BRARIVIA.Localization.Strings.Lang == "en-US" ? "Arial" : "Tahoma", 8) {Bold = true};
            // Forwards edits made inside the filter objects as MinimumFilter/MaximumFilter
            // changes, so that changing a filter's contents notifies listeners the same way
            // replacing it does.
            _minFilter.PropertyChanged += (a, b) => OnPropertyChanged("MinimumFilter");
            _maxFilter.PropertyChanged += (a, b) => OnPropertyChanged("MaximumFilter");
        }

        #region Properties

        [Display(ResourceType = typeof (Strings), Name = "Color", GroupName = "LastTradeSettings", Order = 10)]
        public System.Windows.Media.Color LastTradeColor
        {
            get => _lastTradeColor.To();
            set
            {
                _lastTradeColor = value.To();
                _lastTradeBrush = _lastTradeColor;
                OnPropertyChanged("LastTradeColor");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "ClearInterval", GroupName = "CommonSettings", Order = 5)]
        public int Interval
        {
            get => _interval;
            set
            {
                _interval = value;
                OnPropertyChanged("Interval");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "ClearOnlyTouchedPrice", GroupName = "CommonSettings",
            Description = "ClearOnlyTouchedPriceDescription", Order = 6)]
        public bool ClearOnlyTouchedPrice
        {
            get => _clearOnlyTouchedPrice;
            set
            {
                _clearOnlyTouchedPrice = value;
                OnPropertyChanged("ClearOnlyTouchedPrice");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "Show", GroupName = "FlashSettings", Order = 10)]
        public bool ShowFlash
        {
            get => _showFlash;
            set
            {
                _showFlash = value;
                SetVisualName();
                OnPropertyChanged("ShowFlash");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "Color", GroupName = "FlashSettings", Order = 20)]
        public System.Windows.Media.Color FlashColor
        {
            get => _flashColor.To();
            set
            {
                _flashColor = value.To();
                OnPropertyChanged("FlashColor");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "FlashPeriod", GroupName = "FlashSettings", Order = 30)]
        public int FlashPeriod
        {
            get => _flashperiod;
            set
            {
                // Values above 9999999 are ignored without notification.
                if (value > 9999999)
                    return;
                _flashperiod = value;
                SetVisualName();
                OnPropertyChanged("FlashPeriod");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "MouseOver", GroupName = "Button", Order = 130)]
        public System.Windows.Media.Color SelectionColor
        {
            get => _selectionColor.To();
            set
            {
                _selectionColor = value.To();
                _mouseOverButtonBrush = _selectionColor;
                OnPropertyChanged("SelectionColor");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "Color", GroupName = "Button", Order = 20)]
        public System.Windows.Media.Color ButtonColor
        {
            get => _buttonColor.To();
            set
            {
                _buttonColor = value.To();
                _buttonBrush = _buttonColor;
                OnPropertyChanged("ButtonColor");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "Font", GroupName = "Button", Order = 30)]
        public FontSetting ButtonFont
        {
            get => _buttonFont;
            set => SetFont(ref _buttonFont, value,
                ref _buttonTop, (sender, e) => FontOnChanged(sender, e, ref _buttonTop), "ButtonFont");
        }

        [Display(ResourceType = typeof (Strings), Name = "FontColor", GroupName = "Button", Order = 40)]
        public System.Windows.Media.Color ButtonFontColor
        {
            get => _buttonfontColor.To();
            set
            {
                _buttonfontColor = value.To();
                _buttonTextBrush = _buttonfontColor;
                OnPropertyChanged("ButtonFontColor");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "Mode", GroupName = "BestPrice")]
        public BestPriceType BestPriceMode
        {
            get => _bestPricetype;
            set
            {
                _bestPricetype = value;
                OnPropertyChanged("BestPriceMode");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "Color", GroupName = "BestPrice", Order = 20)]
        public System.Windows.Media.Color BestPriceColor
        {
            get => _bestPriceColor.To();
            set
            {
                _bestPriceColor = value.To();
                _bestpricebrush = _bestPriceColor;
                OnPropertyChanged("BestPriceColor");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "MinValue", GroupName = "Filters", Order = 10)]
        public Filter MinimumFilter
        {
            get => _minFilter;
            set
            {
                // A filter with a negative Value is rejected and the current one is kept.
                if (value.Value < 0)
                    return;
                _minFilter = value;
                OnPropertyChanged("MinimumFilter");
            }
        }

        [Display(ResourceType = typeof (Strings), Name = "MaxValue", GroupName = "Filters", Order = 15)]
        public Filter MaximumFilter
        {
            get => _maxFilter;
            set
            {
                if (value.Value < 0)
                    return;
                _maxFilter = value;
                OnPropertyChanged("MaximumFilter");
            }
        }

        [Browsable(false)]
        public bool IsBuy
        {
            get => _isBuy;
            set
            {
                _isBuy = value;
                SetVisualName();
                OnPropertyChanged("IsBuy");
            }
        }

        #endregion

        /// <summary>
        /// A buy column follows the ask and a sell column follows the bid. When the tracked tick
        /// price changes, UpdatePrice gets the old and new index, for example an ask moving from
        /// 100 to 101 schedules 100 × TickSize for removal. The stored index is updated on both
        /// columns, so each move is handled only once. The timestamp keeps IsWaitingForUpdateFlush
        /// true.
        /// </summary>
        public override void BestBidAskUpdates(OBVENOMarketDepthEventArgs bestQuote)
        {
            if (bestQuote.type == MarketDataType.Bid)
                _bestbid = bestQuote;
            if (bestQuote.type == MarketDataType.Ask)
                _bestask = bestQuote;

            if (_bestbid != null && _latestBidPrice != _bestbid.price)
            {
                if (!IsBuy)
                    UpdatePrice(_latestBidPrice, _bestbid.price);
                _latestBidPrice = _bestbid.price;
            }

            if (_bestask != null && _latestAskPrice != _bestask.price)
            {
                if (IsBuy)
                    UpdatePrice(_latestAskPrice, _bestask.price);
                _latestAskPrice = _bestask.price;
            }
            _lastUpdatingTime = DateTime.Now;
        }


        /// <summary>
        /// For each tick, a zero entry is created at its price even when the trade belongs to the
        /// other side, which is why Draw skips zero volumes. With TickSize 0.25, tick price 4521
        /// becomes key 1130.25.
        /// </summary>
        public override void NewTrades(IEnumerable<Tick> ticks)
        {
            foreach (var t in ticks)
            {
                var increment = false;
                var tick = t;

                var price = tick.Price * Dombox.TickSize;

                var key = price;
                _lastprice = key;
                Pair<decimal, DateTime> buypair;
                lock (_dictionary.SyncRoot)
                {
                    if (!_dictionary.ContainsKey(key))
                        _dictionary.Add(key, new Pair<decimal, DateTime>(0m, DateTime.Now));

                    buypair = _dictionary[key];
                }

                _lastTickDirection = tick.Direction;
                if (IsBuy)
                {
                    if (tick.Direction == TradeDirection.Buy)
                    {
                        // A buy trade printing away from the known ask is taken as the new best
                        // ask, so the tally can be cleared from trades alone before any quote
                        // update arrives.
                        if(tick.Price != _bestask.price)
                        {
                            _bestask = new OBVENOMarketDepthEventArgs { price = tick.Price, time = DateTime.Now, type = MarketDataType.Ask };
                            if (_latestAskPrice != _bestask.price)
                            {
                                UpdatePrice(_latestAskPrice, _bestask.price);
                                _latestAskPrice = _bestask.price;
                            }
                        }

                        buypair.First += tick.Volume;
                        increment = true;
                    }
                }
                else if (tick.Direction == TradeDirection.Sell)
                {
                    if (tick.Price != _bestbid.price)
                    {
                        _bestbid = new OBVENOMarketDepthEventArgs { price = tick.Price, time = DateTime.Now, type = MarketDataType.Bid };
                        if (_latestBidPrice != _bestbid.price)
                        {
                            UpdatePrice(_latestBidPrice, _bestbid.price);
                            _latestBidPrice = _bestbid.price;
                        }
                    }
                    buypair.First += tick.Volume;
                    increment = true;
                }

                // Only counted trades refresh the timestamp, so the flash starts only on this
                // column's side.
                if (increment)
                    buypair.Second = DateTime.Now;
            }
            _lastUpdatingTime = DateTime.Now;
        }

        public override void DrawFlush(RenderContext g, decimal low, decimal high, int width)
        {
            // Does nothing once there has been no feed update for 1.2 × FlashPeriod or flashing is
            // off, which keeps rows from being repainted while idle.
            if (!IsWaitingForUpdateFlush()) return;
            lock (_dictionary.SyncRoot)
            {
                foreach (var variable in _dictionary.Where(a => a.Key >= low && a.Key <= high))
                {
                    var date = variable.Value.Second;
                    // Entries whose last counted trade is older than FlashPeriod have finished
                    // fading and are skipped. Only prices within [low, high] are visited.
                    if ((DateTime.Now - date).TotalMilliseconds >= FlashPeriod) continue;
                    var p = variable.Key;
                    var y = Dombox.GetYByPrice(p);
                    if (y != null) Draw(g, p, _lastX, y.Value, width);
                }
            }
        }

        public override void Draw(RenderContext g, decimal price, int x, int y, int width)
        {
            _lastX = x;
            var rectangle = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);
            var backBrush = ColumnBrush;

            // Background priority runs from the column brush, to the best-price highlight (when
            // the mode matches this side), to the last-trade brush, each later rule overriding the
            // earlier one.
            if (!IsBuy && _bestPricetype == BestPriceType.Bid && price == Dombox.BestBid.price * Dombox.TickSize)
                backBrush = _bestpricebrush;
            else if (IsBuy && _bestPricetype == BestPriceType.Ask && price == Dombox.BestAsk.price * Dombox.TickSize)
                backBrush = _bestpricebrush;

            if (IsBuy && _lastTickDirection == TradeDirection.Buy && price == _lastprice)
                backBrush = _lastTradeBrush;
            else if (!IsBuy && _lastTickDirection == TradeDirection.Sell && price == _lastprice)
                backBrush = _lastTradeBrush;

            g.FillRectangle(backBrush, rectangle);

            Pair<decimal, DateTime> value = new Pair<decimal, DateTime>();
            lock (_dictionary.SyncRoot)
            {
                if (_dictionary.ContainsKey(price))
                    value = _dictionary[price];
            }
            var val = value.First;
            // A price that is missing or has zero volume gets only its background.
            if (val == 0) return;

            // The minimum bound is inclusive and the maximum exclusive: with a maximum of 100, a
            // volume of 99 is shown and 100 is hidden.
            if (MinimumFilter.Enabled && val < MinimumFilter.Value) return;
            if (MaximumFilter.Enabled && val >= MaximumFilter.Value) return;

            if (ShowFlash)
            {
                var ms = (DateTime.Now - value.Second).TotalMilliseconds;
                if (ms < FlashPeriod)
                {
                    // Alpha fades linearly from 255 to 0 over FlashPeriod. With FlashPeriod 2000
                    // and 500 ms elapsed, 255×500/2000 = 63.75 rounds to 64, giving alpha 191. The
                    // ms < FlashPeriod test keeps alpha above zero and skips this branch when
                    // FlashPeriod is 0.
                    var flashbrush = Color.FromArgb(255 - System.Convert.ToInt32(255.0 * ms / FlashPeriod), _flashColor);
                    g.FillRectangle(flashbrush, rectangle);
                }
            }

            g.DrawString(Dombox.GetVolumeString(val), RenderFont, TextBrush, rectangle, StringCenterFormat);
        }

        public override void DrawButton(RenderContext g, int x, int y, int height, int width)
        {
            // Stored so that MouseClick can hit-test the same rectangle that was drawn.
            _button = new Rectangle(x, y, width - 1, height);
            var backBrush = _buttonBrush;

            if (_button.IsPointInRectangle(_lastMousePosition))
                backBrush = _mouseOverButtonBrush;

            g.FillRectangle(backBrush, _button);
            g.DrawString(BRARIVIA.Localization.Strings.Clear, _buttonTop, _buttonTextBrush, _button,
                StringCenterFormat);
        }

        /// <summary>
        /// Assigns each property to itself so its setter rebuilds the derived brush or font and
        /// raises a change notification after settings are loaded.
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
        }

        public override void MouseMove(Point e)
        {
            _lastMousePosition = e;
        }

        /// <summary>
        /// A left click clears only this column. A right click asks Dombox to clear current trades
        /// everywhere and marks the event handled.
        /// </summary>
        public override void MouseClick(Point e, RenderControlMouseEventArgs arg)
        {
            if (_button.IsPointInRectangle(e))
            {

                if (arg.ChangedButton == RenderControlMouseButtons.Left)
                {
                    ClearTrades();
                    return;
                }

                if (arg.ChangedButton == RenderControlMouseButtons.Right)
                {
                    Dombox.CallClearAllCurrentTrades();
                    arg.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// True while flashing is on and the last feed update falls within 1.2 × FlashPeriod: with
        /// 2000 ms, DrawFlush keeps running for 2400 ms after the last update.
        /// </summary>
        public override bool IsWaitingForUpdateFlush()
        {
            if (!ShowFlash) return false;

            if ((DateTime.Now - _lastUpdatingTime).TotalMilliseconds > FlashPeriod * 1.2)
                return false;

            return true;
        }

        public void ClearTrades()
        {
            _dictionary.Clear();
            _priceToDelete.Clear();
        }

        /// <summary>
        /// Takes tick indexes, not prices. Removal happens only here, so tallies are cleared only
        /// when the tracked best price changes.
        /// </summary>
        private void UpdatePrice(int lastprice, int newprice)
        {
            lock (_dictionary.SyncRoot)
            {
                var newp = newprice * Dombox.TickSize;

                // With no interval, the tally at the price just reached is dropped right away and
                // nothing is scheduled.
                if (Interval == 0)
                {
                    if (_dictionary.ContainsKey(newp))
                        _dictionary.Remove(newp);

                    return;
                }

                // Only the price just reached is checked. If its deadline has passed the tally is
                // removed, and if it returns early the tally is kept. In both cases the schedule
                // is cancelled.
                if (ClearOnlyTouchedPrice)
                {
                    if (_priceToDelete.ContainsKey(newp))
                    {
                        if (_priceToDelete[newp] < DateTime.Now)
                        {
                            _dictionary.Remove(newp);
                        }
                        _priceToDelete.Remove(newp);
                    }
                }
                else
                {
                    // Every price whose deadline has passed is cleared, whichever price the best
                    // quote moved to. The ToList snapshot lets entries be removed while iterating.
                    var untouchedPrices = _priceToDelete.Where(a => a.Value < DateTime.Now).ToList();

                    foreach (var item in untouchedPrices)
                    {
                        _dictionary.Remove(item.Key);
                        _priceToDelete.Remove(item.Key);
                    }
                }

                // The price just left is scheduled Interval ms from now, replacing any earlier
                // deadline for it. With Interval 2500, leaving at 12:00:00.000 makes it eligible
                // at 12:00:02.500.
                var lastP = lastprice * Dombox.TickSize;
                if (_priceToDelete.ContainsKey(lastP))
                {
                    _priceToDelete.Remove(lastP);
                }
                _priceToDelete.Add(lastP, DateTime.Now.AddMilliseconds(Interval));
            }

        }

        /// <summary>
        /// Label depends only on IsBuy.
        /// </summary>
        public override string ToString()
        {
            if (IsBuy)
                return Strings.buyspreadtrades;

            return Strings.sellspreadtrades;
        }
    }
}
