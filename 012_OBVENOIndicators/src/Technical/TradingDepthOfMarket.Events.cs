/*
 * Keeps a depth-of-market trading indicator in step with market data, trading events and user
 * input. On the last historical bar, InitializeData loads the depth snapshot, orders, trades and
 * position, and the trading-manager handlers are attached. After that, depth, best bid/ask,
 * cumulative-trade and order events update the shared stores (_depth, _orders, _positions,
 * _calbeVanCollector) and set _redrawAll instead of drawing. Mouse, wheel and key handlers
 * hit-test rectangles such as _splitter and _newOrderRectangle to drag panels, cancel, move or
 * place orders, and toggle modes. _mousePressedElement and _pressedPrice carry a gesture from one
 * mouse event to the next.
 */
namespace OBVENO.Indicators.Technical
{
    using OBVENO.DataFeedsCore;
    using OBVENO.Indicators;                                                               
    using Newtonsoft.Json;
    using BRARIVIA.Attributes;
    using BRARIVIA.Localization;
    using BRARIVIA.Rendering.Context;
    using BRARIVIA.Rendering.Control;
    using BRARIVIA.Rendering.Heatmap;
    using BRARIVIA.Rendering.Settings;
    using BRARIVIA.Rendering.Tools;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Input;
    using Color = System.Windows.Media.Color;
    using Utils.Common.Logging;
    using Point = System.Drawing.Point;
    using Rectangle = System.Drawing.Rectangle;

    public partial class TradingDepthOfMarket : Indicator, IHeatmap
    {
        #region Filters

        /// <summary>
        /// Calbevan text
        /// </summary>
        [Browsable(false)]
        public Color CalbeVanTextColor
        {
            // The color has no storage of its own and is read from and written to
            // CalbeVanTextColorFilter.Value, so both always agree.
            get => CalbeVanTextColorFilter.Value;
            set => CalbeVanTextColorFilter.Value = value;
        }

        #region Filters

        /// <summary>
        /// Calbevan filter
        /// </summary>
        [Browsable(false)]
        [Range(0, 1000000)]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Filter), GroupName = nameof(Strings.CalbeVan), Order = 305)]
        public decimal Filter
        {
            get => _calbeVanFilter.Value;
            set
            {
                // The collector is cleared on every assignment, even when the value does not
                // change, so collected data starts over after any change to the threshold.
                _calbeVanFilter.Value = value;
                _calbeVanCollector.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Maps straight onto HistogramColor.Enabled; OnApplyDefaultColors turns that flag on, so
        /// applying default colors also turns this option on.
        /// </summary>
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.DOM), Name = nameof(Strings.CustomHeatmapScheme), Order = 475)]
        public bool CustomDomColorScheme
        {
            get => HistogramColor.Enabled;
            set => HistogramColor.Enabled = value;
        }

        #region Heatmap

        /// <summary>
        /// Both best-line colors live in their pens, so there is no separate field to keep in sync.
        /// </summary>
        [Browsable(false)]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BestAsk), GroupName = nameof(Strings.Heatmap), Order = 410)]
        public Color BestAskColor
        {
            get => _bestAskLinePen.Color;
            set => _bestAskLinePen.Color = value;
        }

        [Browsable(false)]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BestBid), GroupName = nameof(Strings.Heatmap), Order = 430)]
        public Color BestBidColor
        {
            get => _bestBidLinePen.Color;
            set => _bestBidLinePen.Color = value;
        }

        #endregion

        #region DOM

        [Browsable(false)]
        public int DomWidth
        {
            get => _domWidth;
            // Values below 100 are raised to 100; for example, assigning 40 stores 100. The upper
            // limit is applied only by the splitter drag in ProcessMouseMove.
            set => _domWidth = Math.Max(100, value);
        }

        #endregion

        #endregion

        #region Public methods

        /// <summary>
        /// Runs after the object is deserialized and sets Enabled on a fixed list of filters. Each
        /// member is null-checked because it may not be assigned when this runs.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Once AlredyResetFilter is true, later deserializations leave the saved Enabled flags
            // as they are, so this reset happens at most once for each object state that carries
            // the flag.
            if (AlredyResetFilter)
                return;

            AlredyResetFilter = true;

            if (MinorLevelsStep != null)
                MinorLevelsStep.Enabled = true;

            if (MajorLevelsStep != null)
                MajorLevelsStep.Enabled = true;

            if (HeatmapType != null)
                HeatmapType.Enabled = true;

            if (CalbeVanSize != null)
                CalbeVanSize.Enabled = true;

            if (CalbeVanCustomMaximumValue != null)
                CalbeVanCustomMaximumValue.Enabled = true;

            if (CumulativeModeFilter != null)
                CumulativeModeFilter.Enabled = true;

            if (CalbeVanLineFilter != null)
                CalbeVanLineFilter.Enabled = true;

            if (CalbeVanTextColorFilter != null)
                CalbeVanTextColorFilter.Enabled = true;

            if (BestAskHistogramFilter != null)
                BestAskHistogramFilter.Enabled = true;

            if (BestBidHistogramFilter != null)
                BestBidHistogramFilter.Enabled = true;

            if (NegativeProfitColor != null)
                NegativeProfitColor.Enabled = true;

            if (PositiveProfitColor != null)
                PositiveProfitColor.Enabled = true;
        }

        /// <summary>
        /// Derives every default color from ChartInfo.ColorsStore and does nothing while ChartInfo
        /// is null. Buy-side elements use the up-candle color and sell-side elements the
        /// down-candle color: the ask histogram and background take the sell color, and the bid
        /// ones take the buy color.
        /// </summary>
        protected override void OnApplyDefaultColors()
        {
            if (ChartInfo != null)
            {
                #region Highlighting and Main

                MinorLevels.Color = MajorLevels.Color = ChartInfo.ColorsStore.Grid.Color.Convert();

                // The level steps are switched on or off together with the chart's horizontal
                // grid.
                MinorLevelsStep.Enabled = MajorLevelsStep.Enabled = ChartInfo.ColorsStore.HorizontalGridIsEnabled;

                HeatmapType.Value = ChartInfo.ColorsStore.HeatmapType;

                DomTextColor = ChartInfo.ColorsStore.FootprintMaximumVolumeTextColor.Convert();

                var buyColor = ChartInfo.ColorsStore.UpCandleColor;
                var sellColor = ChartInfo.ColorsStore.DownCandleColor;

                BestAskHistogramFilter.Value = sellColor.Convert();
                BestBidHistogramFilter.Value = buyColor.Convert();

                // The transparency argument sets how the shades differ: 0.8 for backgrounds, 0.7
                // for speed markers and 0.5 for trade markers and order colors.
                AskBackground = sellColor.SetTransparency(0.8m).Convert();
                BidBackground = buyColor.SetTransparency(0.8m).Convert();

                HistogramColor.Value = ChartInfo.ColorsStore.BaseBackgroundColor.Convert();
                HistogramColor.Enabled = true;

                CalbeVanTextColor = ChartInfo.ColorsStore.MouseTextColor.Convert();

                CalbeVanBuyColor = buyColor.Convert();

                CalbeVanSellColor = sellColor.Convert();

                CalbeVanSellBorder.Color = CalbeVanBuyBorder.Color = ChartInfo.ColorsStore.PaneSeparators.Color.Convert();

                CalbeVanLineFilter.Value.Color = ChartInfo.ColorsStore.MouseBackground.Convert();

                #endregion

                #region Heatmap

                HeatmapBuyTrades = buyColor.SetTransparency(0.5m).Convert();

                HeatmapSellTrades = sellColor.SetTransparency(0.5m).Convert();

                HeatmapBuyTradesBorder.Color = buyColor.Convert();

                HeatmapSellTradesBorder.Color = sellColor.Convert();

                HeatmapSpeedBuys = buyColor.SetTransparency(0.7m).Convert();

                HeatmapSpeedSells = sellColor.SetTransparency(0.7m).Convert();

                BestBidLine.Color = buyColor.Convert();

                BestAskLine.Color = sellColor.Convert();

                #endregion

                #region Scalping DOM

                BuyColor = ChartInfo.ColorsStore.BuyOrdersColor.SetTransparency(0.5m).Convert();

                SellColor = ChartInfo.ColorsStore.SellOrdersColor.SetTransparency(0.5m).Convert();

                RulerColor = ChartInfo.ColorsStore.FootprintMainColor.Convert();

                MouseOverColor = ChartInfo.ColorsStore.FootprintMainColor.SetTransparency(0.5m).Convert();

                PositiveProfitColor.Value = ChartInfo.ColorsStore.PositiveProfitColor.Convert();

                NegativeProfitColor.Value = ChartInfo.ColorsStore.NegativeProfitColor.Convert();

                PositionBorder.Color = ChartInfo.ColorsStore.FootprintMainColor.Convert();

                #endregion
            }
        }

        /// <summary>
        /// One-time setup happens only when the bar being calculated is CurrentBar - 1, which is
        /// the last bar loaded. _snapshotIsReceived stops later passes from repeating it. Repeating
        /// it would attach every handler a second time, and each trading event would then be
        /// processed twice.
        /// </summary>
        protected override void OnCalculate(int bar, decimal value)
        {
            if (!_snapshotIsReceived && bar == CurrentBar - 1)
            {
                _snapshotIsReceived = true;

                InitializeData();

                TradingManager.NewOrder += TradingManager_NewOrder;
                TradingManager.OrderChanged += TradingManager_OrderChanged;
                TradingManager.PositionChanged += TradingManager_PositionChanged;
                TradingManager.NewMyTrade += TradingManager_NewMyTrade;
                TradingManager.PortfolioSelected += TradingManager_PortfolioSelected;
                TradingManager.OrderCancelFailed += TradingManager_OrderCancelFailed;
                TradingManager.OrderRegisterFailed += TradingManager_OrderRegisterFailed;
                TradingManager.OrderModifyFailed += TradingManager_OrderModifyFailed;

                // The heatmap control is built from the chart's price step at the moment of setup.
                _heatmapControl = new HeatmapControl(ChartInfo.PriceChartContainer.Step);
            }
        }

        /// <summary>
        /// The three failure handlers ignore the order and the error text and add only a fixed
        /// localized message.
        /// </summary>
        private void TradingManager_OrderRegisterFailed(Order order, string error)
        {
            AddError(Strings.OrderRegisterFailed);
        }

        private void TradingManager_OrderCancelFailed(Order order, string error)
        {
            AddError(Strings.OrderCancelFailed);
        }

        private void TradingManager_OrderModifyFailed(Order order, Order newOrder, string error)
        {
            AddError(Strings.OrderModifyFailed);
        }

        /// <summary>
        /// Rebuilds _depth, _orders and _positions from scratch. It is called at setup and again
        /// when the portfolio changes, so nothing from the previous state survives.
        /// </summary>
        private void InitializeData()
        {
            _depth.Clear();

            _orders.Clear();

            _positions.Clear();

            if (MarketDepthInfo != null)
            {
                var data = MarketDepthInfo.GetMarketDepthSnapshot();

                foreach (var item in data)
                    _depth.MarketDepthChanged(item);

                // The best bid is the highest-priced Bid entry and the best ask is the
                // lowest-priced Ask entry. For example, bids at 100.25 and 100.50 give 100.50, and
                // asks at 100.75 and 101.00 give 100.75.
                var bestBid = data
                    .Where(t => t.DataType == MarketDataType.Bid)
                    .OrderByDescending(t => t.Price)
                    .FirstOrDefault();

                var bestAsk = data
                    .Where(t => t.DataType == MarketDataType.Ask)
                    .OrderBy(t => t.Price)
                    .FirstOrDefault();

                // If the snapshot has no entries for one side, the earlier best value for that
                // side is kept rather than reset.
                if (bestBid != null)
                    _bestBid = bestBid;

                if (bestAsk != null)
                    _bestAsk = bestAsk;
            }

            if (TradingManager != null)
            {
                // Orders, then the trade history, then the current position are fed into the
                // stores, so positions are built from trades before the position record is
                // applied.
                foreach (var order in TradingManager.Orders)
                    _orders.ProcessOrder(order);

                foreach (var myTrade in TradingManager.MyTrades)
                    _positions.AddMyTrade(myTrade);

                _positions.ProcessPosition(TradingManager.Position);
            }
        }

        #endregion

        #region Private methods

        #region Filters

        /// <summary>
        /// Only Add and Remove change the PropertyChanged subscriptions. Replace, Reset and Move
        /// attach and detach nothing, but every action still ends in a redraw.
        /// </summary>
        private void Filters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    FilterOnAdded(e.NewItems.OfType<DomFilter>());

                    break;

                case NotifyCollectionChangedAction.Remove:

                    FilterOnRemoved(e.OldItems.OfType<DomFilter>());

                    break;

                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                case NotifyCollectionChangedAction.Move:
                    break;
            }

            RedrawChart();
        }

        /// <summary>
        /// Detaching removed filters stops their later property changes from triggering redraws.
        /// </summary>
        private void FilterOnRemoved(IEnumerable<DomFilter> filters)
        {
            foreach (var filter in filters)
                filter.PropertyChanged -= Filter_PropertyChanged;
        }

        private void FilterOnAdded(IEnumerable<DomFilter> filters)
        {
            foreach (var filter in filters)
                filter.PropertyChanged += Filter_PropertyChanged;
        }

        private void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RedrawChart();
        }

        #endregion

        #region Even processing

        /// <summary>
        /// These order, trade and position handlers only update the stores and set _redrawAll. None
        /// of them calls RedrawChart itself.
        /// </summary>
        private void TradingManager_OrderChanged(Order order)
        {
            _orders.ProcessOrder(order);

            _pingWatcher.OnChangingOrder(order);

            _redrawAll = true;
        }

        private void TradingManager_NewOrder(Order order)
        {
            _orders.ProcessOrder(order);

            _pingWatcher.OnNewOrder(order);

            _redrawAll = true;
        }

        private void TradingManager_NewMyTrade(MyTrade myTrade)
        {
            _positions.AddMyTrade(myTrade);

            _redrawAll = true;
        }

        private void TradingManager_PositionChanged(Position position)
        {
            _positions.ProcessPosition(position);

            _redrawAll = true;
        }

        /// <summary>
        /// A portfolio switch reloads orders, trades and position for the new portfolio. It also
        /// reloads depth from the snapshot.
        /// </summary>
        private void TradingManager_PortfolioSelected(Portfolio portfolio)
        {
            Utils.Common.Logging.LoggerHelper.LogInfo(this, "selected portfolio changed");

            InitializeData();
        }

        /// <summary>
        /// A null argument throws before any state changes; otherwise the update time is recorded
        /// and the change is applied to _depth.
        /// </summary>
        protected override void MarketDepthChanged(MarketDataArg arg)
        {
            if (arg == null)
                throw new ArgumentNullException(nameof(arg));

            _lastMarketDataUpdate = DateTime.Now;

            _depth.MarketDepthChanged(arg);

            _redrawAll = true;
        }

        /// <summary>
        /// The update time is recorded before the null check. Any DataType other than Ask is stored
        /// as the best bid.
        /// </summary>
        protected override void OnBestBidAskChanged(MarketDataArg depth)
        {
            _lastMarketDataUpdate = DateTime.Now;

            if (depth == null)
                throw new ArgumentNullException(nameof(depth));

            if (depth.DataType == MarketDataType.Ask)
                _bestAsk = depth;
            else
                _bestBid = depth;

            _redrawAll = true;
        }

        /// <summary>
        /// Trades are ignored entirely unless CumulativeMode is on.
        /// </summary>
        protected override void OnCumulativeTrade(CumulativeTrade trade)
        {
            if (!CumulativeMode)
                return;

            _lastMarketDataUpdate = DateTime.Now;

            // The comparison is strict, so a trade equal to the filter passes. With a filter of
            // 10, a volume of 4 is counted only as a small trade and sets no redraw flag, while a
            // volume of 10 goes to the collector.
            if (HideFilteredTrades && trade.Volume < CalbeVanFilter.Value)
            {
                _calbeVanCollector.OnNewSmallCumulativeTrade();

                return;
            }

            _calbeVanCollector.OnCumulativeTrade(trade);

            _redrawAll = true;
        }

        /// <summary>
        /// Unlike OnCumulativeTrade, an update leaves the last-update time unchanged. Updates under
        /// the filter are dropped without being counted.
        /// </summary>
        protected override void OnUpdateCumulativeTrade(CumulativeTrade trade)
        {
            if (!CumulativeMode)
                return;

            if (HideFilteredTrades && trade.Volume < CalbeVanFilter.Value)
                return;

            _calbeVanCollector.OnUpdateCumulativeTrade(trade);

            _redrawAll = true;
        }

        #endregion

        #region Mouse events

        /// <summary>
        /// Process mouse move
        /// </summary>
        /// <param name="e">Мouse event data</param>
        public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
        {
            // The stored position is relative to the container's left edge plus 3 px. The hit
            // tests that use _lastMousePosition work in this space.
            _lastMousePosition = new Point(e.Location.X - Container.Region.X + 3, e.Location.Y);

            if (CalbeVanVisualType != CalbeVanVisualTypes.None && _mousePressedElement == MouseSelectedType.Splitter)
            {
                // The splitter drag works in increments: the anchor moves to the current point on
                // every event. Moving right shrinks the DOM.
                var offset = e.X - _pressedMousePosition.X;

                DomWidth -= offset;

                // The width is clamped twice, by this line and by the setter. With a region 120 px
                // wide, Math.Min gives 70 and the setter raises it to 100, so the 100 px minimum
                // wins.
                DomWidth = Math.Min(Container.Region.Width - 50, DomWidth);

                _pressedMousePosition = e.Location;

                _redrawAll = true;

                RedrawChart();

                return true;
            }

            if (_mousePressedElement == MouseSelectedType.Heatmap)
            {
                // Dragging left gives a positive diffX and raises _barsShift. The X anchor is
                // reset only when diffX is nonzero, so small moves that produce zero keep adding
                // up against the old anchor.
                var diffX = (_pressedMousePositionForX.X - e.X) / _heatmapBarWidth;

                if (diffX != 0)
                {
                    _barsShift += diffX;

                    _pressedMousePositionForX = e.Location;

                    _redrawAll = true;
                }

                // The vertical part is passed on as raw pixels, and its anchor moves on every
                // event.
                var diffY = e.Y - _pressedMousePosition.Y;

                ChartInfo.CoordinatesManager.MoveChartUpAndDown(diffY);

                _pressedMousePosition = e.Location;

                RedrawChart();
            }

            // Apart from the splitter drag, this method returns false, so the chart still sees the
            // move. Leaving _drawingRegion only sets _isMouseLeave.
            if (IsPointInsideRectangle(_lastMousePosition, _drawingRegion))
            {
                _isMouseLeave = false;

                return false;
            }

            _isMouseLeave = true;

            return false;
        }

        /// <summary>
        /// The mouse down.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
        {
            // While the position panel is shown, it takes priority. The close button is tested
            // against the chart-space LastPosition, and the other panel areas against the
            // container-relative _lastMousePosition. A press anywhere else inside the panel is
            // consumed with no effect.
            if (_isPositionPanelVisible)
            {
                if (IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, _closePositionRectangle))
                {
                    ClosePosition();

                    return true;
                }
                else if (IsPointInsideRectangle(_lastMousePosition, _profitPanelRectangle))
                {
                    // Each press moves through the cycle Cash to Percent, Percent to Ticks, then
                    // Ticks back to Cash.
                    PnLType = PnLType switch
                    {
                        PnLTypes.Percent => PnLTypes.Ticks,
                        PnLTypes.Cash => PnLTypes.Percent,
                        PnLTypes.Ticks => PnLTypes.Cash,
                        _ => PnLType
                    };

                    return true;
                }
                else if (IsPointInsideRectangle(_lastMousePosition, _positionPanelRectangle))
                    return true;
            }

            if (CalbeVanVisualType != CalbeVanVisualTypes.None && e.Button is RenderControlMouseButtons.Left)
            {
                if (IsPointInsideRectangle(_lastMousePosition, _splitter))
                {
                    _pressedMousePosition = e.Location;

                    _mousePressedElement = MouseSelectedType.Splitter;

                    return true;
                }
            }

            // A nonzero _pressedPrice means an order level was picked on an earlier press, with
            // zero meaning no level. A left press now moves that level's orders and a right press
            // cancels the pick. In both cases the pick is cleared and the event is consumed.
            if (_pressedPrice != decimal.Zero)
            {
                if (e.Button is RenderControlMouseButtons.Left)
                {
                    if (_orders.Orders.TryGetValue(_pressedPrice, out var levelOrderInfo))
                    {
                        // The target is the price under the mouse. If the pointer is over another
                        // level's move area, the target becomes that level's price instead.
                        var movingPrice = ChartInfo.MouseLocationInfo.PriceBelowMouse;

                        foreach (var item in _orders.Orders.Where(t => t.Key != _pressedPrice))
                        {
                            if (!IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, item.Value.MoveRectangle))
                                continue;

                            movingPrice = item.Key;

                            break;
                        }

                        MoveOrders(levelOrderInfo, movingPrice);
                    }

                    _pressedPrice = default;

                    return true;
                }

                if (e.Button is RenderControlMouseButtons.Right)
                {
                    _pressedPrice = default;

                    return true;
                }
            }

            if (e.Button is RenderControlMouseButtons.Left)
            {
                if (IsPointInsideRectangle(_lastMousePosition, _fifoMode))
                {
                    PositionCalculationType = PositionCalculationType == PositionCalculationTypes.Fifo ? PositionCalculationTypes.Lifo : PositionCalculationTypes.Fifo;

                    return true;
                }

                if (IsPointInsideRectangle(_lastMousePosition, _changeCenterModeButton))
                {
                    EnableAutoCenter = !EnableAutoCenter;

                    return true;
                }

                // Scrolling back resets the shift and recenters only when the view is shifted. It
                // does not return, so the same press can still reach the order and panel checks
                // below.
                if (IsPointInsideRectangle(_lastMousePosition, _scrollRectangle) && _barsShift != 0)
                {
                    _barsShift = 0;

                    CenterPrice();
                }

                bool isPressed = false;

                // Every level whose close area contains the pointer has its orders cancelled. A
                // level is picked for moving only when nothing is already picked, so the first
                // matching level wins. Picking alone does not end the handler.
                foreach (var levelOrderInfo in _orders.Orders)
                {
                    if (IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, levelOrderInfo.Value.CloseRectangle))
                    {
                        CancelOrders(levelOrderInfo.Value);

                        isPressed = true;
                    }
                    else if (_pressedPrice == decimal.Zero && IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, levelOrderInfo.Value.MoveRectangle))
                    {
                        _pressedPrice = levelOrderInfo.Key;
                    }
                }

                if (isPressed)
                    return true;

                // Pressing inside the calbevan panel in full mode starts a drag. The same point
                // becomes the anchor for both horizontal bar shifting and vertical scrolling.
                if (CalbeVanVisualType == CalbeVanVisualTypes.FullMode && IsPointInsideRectangle(_lastMousePosition, _calbeVanRectangle))
                {
                    _mousePressedElement = MouseSelectedType.Heatmap;

                    _pressedMousePosition = _pressedMousePositionForX = e.Location;

                    return true;
                }
            }

            // LevelOrders

            if (_newOrderRectangle.Width == 0 || !IsPointInsideRectangle(_lastMousePosition, _newOrderRectangle))
                return false;

            if (e.Button is not RenderControlMouseButtons.Left and not RenderControlMouseButtons.Right)
                return false;

            // A left click in the area above the high places no order, and neither does a right
            // click in the area below the low.
            if (e.Button is RenderControlMouseButtons.Left && IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, _aboveHighOrdersRectangle))
                return false;

            if (e.Button is RenderControlMouseButtons.Right && IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, _belowLowOrdersRectangle))
                return false;

            // Left places a buy and right places a sell, at the price under the mouse. The order
            // is a stop order while StopOrdersModeKey is held and a limit order otherwise.
            var price = ChartInfo.MouseLocationInfo.PriceBelowMouse;

            var orderType = ChartInfo.KeyboardInfo.PressedKey != null
                            && IsKeyPressed(StopOrdersModeKey, ChartInfo.KeyboardInfo.PressedKey.Key)
                                ? OrderTypes.Stop
                                : OrderTypes.Limit;

            var direction = e.Button == RenderControlMouseButtons.Left ? OrderDirections.Buy : OrderDirections.Sell;

            return PlaceOrder(price, direction, orderType);
        }

        /// <summary>
        /// Any press gesture ends here, and the event is reported as handled only if one was
        /// active.
        /// </summary>
        public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
        {
            if (_mousePressedElement != MouseSelectedType.Unknown)
            {
                _mousePressedElement = MouseSelectedType.Unknown;

                return true;
            }

            return false;
        }

        /// <summary>
        /// The mouse click.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
        {
            // Right clicks inside the new-order area or to its right are reported as handled.
            // Every other click is passed on.
            if (_newOrderRectangle.Width == 0)
                return false;

            if (_lastMousePosition.X < _newOrderRectangle.X
                && !IsPointInsideRectangle(_lastMousePosition, _newOrderRectangle))
                return false;

            if (e.Button is not RenderControlMouseButtons.Right)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Process key down
        /// </summary>
        public override bool ProcessKeyDown(KeyEventArgs e)
        {
            // Keys are ignored while the last mouse position is outside the bounds of _mainLayout.
            if (_lastMousePosition.X < 0
                || _lastMousePosition.Y < 0
                || _lastMousePosition.X > _mainLayout.Width
                || _lastMousePosition.Y > _mainLayout.Height)
                return false;

            if (IsKeyPressed(StopOrdersModeKey, e.Key))
            {
                RedrawChart();

                return true;
            }

            // _centerButtonKeyPressed latches the center key, so repeated key-down events center
            // only once until a key is released.
            if (_centerButtonKeyPressed || !IsKeyPressed(SetCenterPrice, e.Key))
                return false;

            _centerButtonKeyPressed = true;

            CenterPrice();

            return true;
        }
        public override bool ProcessKeyUp(KeyEventArgs e)
        {
            // Any key release clears the latch and requests a redraw. The release is never
            // consumed.
            _centerButtonKeyPressed = false;

            RedrawChart();

            return false;
        }

        /// <summary>
        /// Mouse wheel
        /// </summary>
        /// <param name="delta">Wheel delta</param>
        public override bool ProcessMouseWheel(int delta)
        {
            if (IsPointInsideRectangle(_lastMousePosition, _drawingRegion))
            {
                // Holding the SetCenterPrice key turns the wheel into a row-height change, both
                // here and in the calbevan panel.
                if (ChartInfo.KeyboardInfo.PressedKey != null
                    && IsKeyPressed(SetCenterPrice, ChartInfo.KeyboardInfo.PressedKey.Key))
                {
                    ChangeRowsHeight(delta);

                    return true;
                }

                // The wheel scrolls by 7% of the visible rows, truncated to a whole number. For
                // example, a height of 700 with 10 px rows gives 70 rows, 4.9, and 4 rows. With
                // fewer than 15 rows visible the step is 0 and nothing scrolls.
                var depthRows = (int)(ChartArea.Height / ChartInfo.PriceChartContainer.PriceRowHeight
                                      * 0.07m);

                ChartInfo.CoordinatesManager.ScrollPrice(delta > 0 ? depthRows : -depthRows);

                _redrawAll = true;

                RedrawChart();

                _isMouseLeave = true;

                return true;
            }

            if (IsPointInsideRectangle(_lastMousePosition, _calbeVanRectangle))
            {
                if (ChartInfo.KeyboardInfo.PressedKey != null
                    && IsKeyPressed(SetCenterPrice, ChartInfo.KeyboardInfo.PressedKey.Key))
                {
                    ChangeRowsHeight(delta);

                    return true;
                }

                if (CalbeVanVisualType == CalbeVanVisualTypes.FullMode)
                {
                    // In full mode the wheel zooms the heatmap, with bar width kept between 1 and
                    // 10 px. In other modes it changes CalbeVanInterval, with no clamp applied
                    // here.
                    _heatmapBarWidth += delta > 0 ? 1 : -1;

                    if (_heatmapBarWidth > 10)
                        _heatmapBarWidth = 10;

                    if (_heatmapBarWidth < 1)
                        _heatmapBarWidth = 1;
                }
                else
                {
                    CalbeVanInterval += delta > 0 ? 1 : -1;
                }

                _redrawAll = true;

                RedrawChart();

                _isMouseLeave = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// The mouse double click.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
        {
            // A double click over the orders region turns chart auto-scale back on. In the
            // calbevan panel it clears the bar shift and recenters, but returns false so the
            // chart also sees the click.
            if (IsMouseOverOrdersRegion)
            {
                // Handled here, so the calbevan branch below does not run for the same double
                // click.
                ChartInfo.CoordinatesManager.EnableAutoScale();

                return true;
            }

            if (IsPointInsideRectangle(_lastMousePosition, _calbeVanRectangle))
            {
                _barsShift = 0;

                CenterPrice();
            }

            return false;
        }

        #endregion

        #endregion
    }
}
