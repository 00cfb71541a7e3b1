/*
 * Handles the depth-of-market indicator's mouse cursor, its trading actions and its drawing. Order
 * actions build Order objects from the trading manager's current security and portfolio, check
 * them, log them and pass them to the trading manager; a failed check stores an error message with
 * its time and requests a redraw. OnRender locks _syncRoot and rebuilds the cached main layout
 * through DrawAll only when its size or price scale changed or _redrawAll is set, then draws
 * orders, mouse and message over it on each call. DrawAll stores the DOM, splitter, calbevan and
 * panel rectangles in fields that GetCursor and the hit tests read afterwards. OnInitialize starts
 * a 30 ms timer, and OnDispose stops it, clears the stores and removes the trading event handlers.
 */
namespace OBVENO.Indicators.Technical
{
    using OBVENO.DataFeedsCore;
    using Utils.Common.Logging;
    using Newtonsoft.Json;
    using BRARIVIA.Attributes;
    using BRARIVIA.Attributes.Editors;
    using BRARIVIA.Localization;
    using BRARIVIA.Rendering;
    using BRARIVIA.Rendering.Context;
    using BRARIVIA.Rendering.Control;
    using BRARIVIA.Rendering.Settings;
    using BRARIVIA.Rendering.Tools;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Threading;
    using System.Windows.Input;

    public partial class TradingDepthOfMarket : Indicator, IHeatmap
    {
        /// <summary>
        /// Chooses the cursor by hit-testing rectangles that the last DrawAll stored, so the cursor
        /// follows the layout as it was last drawn, not as it is now.
        /// </summary>
        public override StdCursor GetCursor(RenderControlMouseEventArgs e)
        {
            // The splitter has a cursor only when an calbevan view is shown. The checks run in
            // order, and the first match wins.
            if (CalbeVanVisualType != CalbeVanVisualTypes.None && IsPointInsideRectangle(_lastMousePosition, _splitter))
                return StdCursor.HSplit;
            if (IsPointInsideRectangle(_lastMousePosition, _fifoMode))
                return StdCursor.Hand;
            if (IsPointInsideRectangle(_lastMousePosition, _scrollRectangle))
                return StdCursor.Hand;
            if (IsPointInsideRectangle(_lastMousePosition, _changeCenterModeButton))
                return StdCursor.Hand;
            // A nonzero _pressedPrice means a price row is being held, so the hand shows wherever
            // the pointer is, even outside every button.
            if (_pressedPrice != 0)
                return StdCursor.Hand;
            if (IsPointInsideRectangle(_lastMousePosition, _newOrderRectangle))
                return StdCursor.Hand;
            if (IsPointInsideRectangle(_lastMousePosition, _profitPanelRectangle))
                return StdCursor.Hand;
            // The close-position button and the per-price order buttons are tested against the
            // chart's own last mouse position rather than _lastMousePosition.
            if (IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, _closePositionRectangle))
                return StdCursor.Hand;
            // Each price level that holds orders has its own close and move rectangles, and a hit
            // on either one shows the hand.
            foreach (OrdersStore.OrdersByPriceInfo info in _orders.Orders.Values)
            {
                if (IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, info.CloseRectangle) || IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, info.MoveRectangle))
                    return StdCursor.Hand;
            }
            return StdCursor.Default;
        }

        /// <summary>
        /// Builds an order at the given price for the trading manager's current security and
        /// portfolio, then notifies the ping watcher before the trading manager receives it, the
        /// same call order MoveOrders uses.
        /// </summary>
        private Boolean PlaceOrder(Decimal price, OrderDirections direction, OrderTypes type)
        {
            Order order = new Order
            {
                Type = type,
                Direction = direction,
                Security = TradingManager.Security,
                Portfolio = TradingManager.Portfolio
            };

            // A stop order fires at the price, so the price goes into TriggerPrice; limit and all
            // other types take it as Price.
            if (type == OrderTypes.Stop)
                order.TriggerPrice = price;
            else
                order.Price = price;

            // When portfolio or security is missing, the check shows the error and nothing is
            // sent.
            if (CheckIsPortfolioOrSecurityAreWrong(order))
                return true;

            LoggerHelper.LogInfo(this, "Opening new order: {0}", order);
            _pingWatcher.OnOpenOrder(order);
            TradingManager.OpenOrder(order);
            return true;
        }

        /// <summary>
        /// Flattens the position with one market order on the opposite side for its absolute
        /// volume; for example, volume -3 gives a Buy for 3. A flat position sends nothing.
        /// </summary>
        private void ClosePosition()
        {
            Decimal position = TradingManager.Position.Volume;
            if (position == 0)
                return;
            Order order = new Order
            {
                Type = OrderTypes.Market,
                Direction = position > 0 ? OrderDirections.Sell : OrderDirections.Buy,
                QuantityToFill = Math.Abs(position),
                Security = TradingManager.Security,
                Portfolio = TradingManager.Portfolio
            };
            if (CheckIsPortfolioOrSecurityAreWrong(order))
                return;
            LoggerHelper.LogInfo(this, "Closing position using order: {0}", order);
            TradingManager.OpenOrder(order, false);
        }

        /// <summary>
        /// Sends one market order on the opposite side for twice the absolute volume. For example,
        /// a long of 5 gives a Sell of 10: 5 close the long and 5 open a short of 5, if it fills in
        /// full.
        /// </summary>
        private void ReversePosition()
        {
            Decimal position = TradingManager.Position.Volume;
            if (position == 0)
                return;
            Order order = new Order
            {
                Type = OrderTypes.Market,
                Direction = position > 0 ? OrderDirections.Sell : OrderDirections.Buy,
                QuantityToFill = 2 * Math.Abs(position),
                Security = TradingManager.Security,
                Portfolio = TradingManager.Portfolio
            };
            if (CheckIsPortfolioOrSecurityAreWrong(order))
                return;
            LoggerHelper.LogInfo(this, "Reversing position using order: {0}", order);
            TradingManager.OpenOrder(order, false);
        }

        /// <summary>
        /// Every order at the price level gets its own cancel request.
        /// </summary>
        private void CancelOrders(OrdersStore.OrdersByPriceInfo info)
        {
            foreach (Order order in info.Orders)
                TradingManager.CancelOrder(order);
        }

        /// <summary>
        /// Moves every order at a price level to a new price by handing the trading manager the old
        /// order together with a modified clone that replaces it.
        /// </summary>
        private void MoveOrders(OrdersStore.OrdersByPriceInfo info, Decimal price)
        {
            foreach (Order orderToCancel in info.Orders)
            {
                Order orderToOpen = orderToCancel.Clone();
                // Clearing Id makes the clone a new order, and QuantityToFill takes only the
                // unfilled part. An order of 10 with 4 filled is placed again for 6, so filled
                // volume is not repeated.
                orderToOpen.Id = "";
                orderToOpen.QuantityToFill = orderToCancel.Unfilled;
                if (orderToOpen.Type == OrderTypes.StopLimit)
                {
                    // A stop-limit keeps the gap between its limit and trigger. For example,
                    // trigger 100 and limit 101 moved to 105 gives trigger 105 and limit 106.
                    Decimal diff = orderToOpen.Price - orderToOpen.TriggerPrice;
                    orderToOpen.TriggerPrice = price;
                    orderToOpen.Price = orderToOpen.TriggerPrice + diff;
                    LoggerHelper.LogInfo(this, $"Modifying stoplimit order #{orderToCancel.Id}.{orderToCancel.TriggerPrice}=>{orderToOpen.TriggerPrice}");
                }
                else if (orderToOpen.Type == OrderTypes.Stop)
                {
                    // A stop order has only a trigger, so only TriggerPrice moves.
                    orderToOpen.TriggerPrice = price;
                    LoggerHelper.LogInfo(this, $"Modifying stop order #{orderToCancel.Id}.{orderToCancel.TriggerPrice}=>{orderToOpen.TriggerPrice}");
                }
                else
                {
                    // Limit orders and any other type move their Price.
                    orderToOpen.Price = price;
                    LoggerHelper.LogInfo(this, $"Modifying limit order #{orderToCancel.Id}.{orderToCancel.Price}=>{orderToOpen.Price}");
                }
                _pingWatcher.OnOpenOrder(orderToOpen);
                TradingManager.ModifyOrder(orderToCancel, orderToOpen);
            }
        }

        /// <summary>
        /// Cancels orders of one kind at every price level. Limit cancels only Limit orders; Stop
        /// cancels both Stop and StopLimit; any other type cancels nothing.
        /// </summary>
        private void CancelOrders(OrderTypes type)
        {
            if (type == OrderTypes.Limit)
            {
                foreach (OrdersStore.OrdersByPriceInfo info in _orders.Orders.Values)
                {
                    foreach (Order order in info.Orders.Where(t => t.Type == OrderTypes.Limit))
                        TradingManager.CancelOrder(order);
                }
            }
            else if (type == OrderTypes.Stop)
            {
                foreach (OrdersStore.OrdersByPriceInfo info in _orders.Orders.Values)
                {
                    foreach (Order order in info.Orders.Where(t => t.Type == OrderTypes.Stop || t.Type == OrderTypes.StopLimit))
                        TradingManager.CancelOrder(order);
                }
            }
        }

        /// <summary>
        /// Returns true when the order cannot be sent. The portfolio is checked first, so when both
        /// are missing only the portfolio error is shown.
        /// </summary>
        private Boolean CheckIsPortfolioOrSecurityAreWrong(Order order)
        {
            if (order.Portfolio == null)
            {
                AddError(Strings.PortfolioIsNotSelected);
                return true;
            }
            if (order.Security == null)
            {
                AddError(Strings.SecurityIsNotSelected);
                return true;
            }
            return false;
        }

        protected override void OnInitialize()
        {
            // A zero due time runs OnTimerTick at once and then every 30 ms on a thread-pool
            // thread. The timer is kept in _timer so OnDispose can stop it.
            _timer = new Timer(OnTimerTick, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(30));
        }

        /// <summary>
        /// Scrolls the price axis by 10 when the bid/ask midpoint nears the top or bottom of the
        /// view. Exceptions are logged and not thrown, because this runs repeatedly.
        /// </summary>
        private void TryCenterPrice()
        {
            try
            {
                // Centring is skipped when it is turned off or while the heatmap is being dragged
                // with the mouse.
                if (!_enableAutoCenter || _mousePressedElement == MouseSelectedType.Heatmap)
                    return;

                if (_bestBid == null || _bestBid.Price == decimal.Zero ||
                    _bestAsk == null || _bestAsk.Price == decimal.Zero)
                    return;

                // When LastVisibleBarNumber differs from TotalBars, the view has been scrolled
                // away from the newest bar, so the price is left alone. It is also left alone
                // while the chart is being moved with the mouse.
                if (ChartInfo == null || ChartInfo.MouseLocationInfo.IsMovingChartUsingMouse ||
                    LastVisibleBarNumber != ChartInfo.PriceChartContainer.TotalBars)
                    return;

                // Scrolling happens only when the pointer has left the chart or lies horizontally
                // outside the DOM columns; while the pointer is over the DOM, the rows stay where
                // they are.
                if (ChartInfo.MouseLocationInfo.IsMouseLeave || (_lastMousePosition.X < _domRectangle.X || _lastMousePosition.X > _domRectangle.X + _domRectangle.Width))
                {
                    // The margin is 10% of the visible range. With High 110 and Low 100 the margin
                    // is 1, so a midpoint of 109.3 (bid 109.2, ask 109.4) is above 109 and scrolls
                    // by 10, and a midpoint below 101 scrolls by -10.
                    Decimal topBottomDelta = (ChartInfo.PriceChartContainer.High - ChartInfo.PriceChartContainer.Low) * 0.1m;
                    Decimal mid = _bestBid.Price + (_bestAsk.Price - _bestBid.Price) / 2;
                    if (mid > ChartInfo.PriceChartContainer.High - topBottomDelta)
                    {
                        ChartInfo.CoordinatesManager.ScrollPrice(10);
                        // _redrawAll makes OnRender rebuild the cached layout even though its size
                        // is unchanged.
                        _redrawAll = true;
                        RedrawChart();
                    }

                    if (mid < ChartInfo.PriceChartContainer.Low + topBottomDelta)
                    {
                        ChartInfo.CoordinatesManager.ScrollPrice(-10);
                        _redrawAll = true;
                        RedrawChart();
                    }
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogError(this, "Centering price error: ", e, true);
            }
        }

        /// <summary>
        /// Scrolls so the bid/ask midpoint sits in the middle of the visible rows. Unlike
        /// TryCenterPrice, it has no auto-centre, mouse or bar checks and does not set _redrawAll.
        /// </summary>
        private void CenterPrice()
        {
            if (_bestBid == null || _bestBid.Price == decimal.Zero ||
                    _bestAsk == null || _bestAsk.Price == decimal.Zero)
                return;

            // The top row is two steps above High, and the bottom row is the number of rows that
            // fit in the region, plus one, below it.
            Decimal topRowPrice = ChartInfo.PriceChartContainer.High + 2 * ChartInfo.PriceChartContainer.Step;

            Decimal bottomRowPrice = topRowPrice - ((Decimal)Container.Region.Height /
                ChartInfo.PriceChartContainer.PriceRowHeight + 1) * ChartInfo.PriceChartContainer.Step;

            Decimal midPrice = bottomRowPrice + (topRowPrice - bottomRowPrice) / 2;
            Decimal mid = _bestBid.Price + (_bestAsk.Price - _bestBid.Price) / 2;
            // For example, High 100 and Step 0.25 put the top at 100.5; a height of 400 with rows
            // of 20 gives 21 rows, so the bottom is 95.25 and the middle 97.875. Bid 99 and ask
            // 99.25 give a midpoint of 99.125, delta is -5 and the view scrolls by 5. The cast
            // truncates toward zero.
            Int32 delta = (Int32)((midPrice - mid) / ChartInfo.PriceChartContainer.Step);
            ChartInfo.CoordinatesManager.ScrollPrice(-delta);

            RedrawChart();
        }

        private Boolean IsKeyPressed(Key[] keys, Key key)
        {
            // True only when exactly one key is down and it is the given key, so key combinations
            // never match.
            return keys.Length == 1 && keys.Contains(key);
        }

        private Color RemoveTransparency(Color color)
        {
            // Forces alpha to 255 and keeps the RGB channels.
            return Color.FromArgb(255, color);
        }

        private Color GetRowColor(MarketDataArg arg)
        {
            // Only Ask rows get the ask background; every other data type falls through to the bid
            // background.
            if (arg.DataType == MarketDataType.Ask)
                return _askBackground;
            return _bidBackground;
        }

        /// <summary>
        /// Heights below 3 return the base font unchanged. Other heights are divided by DpiY,
        /// capped at 17 and scaled by 0.74. At DpiY 1, a row height of 20 gives 17 × 0.74 = 12.58,
        /// and simplified mode's fixed 13 gives 9.62.
        /// </summary>
        private RenderFont GetFont(Decimal height)
        {
            Decimal k = ChartInfo.DpiY;
            if (height < 3)
                return _font;
            height = Math.Min(17, height / k);
            height *= 0.74m;
            // A bold base font keeps only the Bold style; any other base font keeps its own style.
            if (_font.Bold)
                return new RenderFont(_font.FontFamily, (Single)height, FontStyle.Bold);
            else
                return new RenderFont(_font.FontFamily, (Single)height, _font.Style);
        }

        private Boolean IsPointInsideRectangle(Point location, Rectangle rectangle)
        {
            // All edges count as inside. A rectangle at X 10 with width 5 contains X 10 through
            // 15, one pixel more than Rectangle.Contains, which leaves out the right and bottom
            // edges.
            return location.X >= rectangle.X &&
                   location.X <= rectangle.X + rectangle.Width &&
                   location.Y >= rectangle.Y &&
                   location.Y <= rectangle.Y + rectangle.Height;
        }

        private void AddError(String message)
        {
            // Only the latest message is kept, replacing any earlier one, and its time is stored
            // with it before a redraw is requested.
            _error = message;
            _errorTime = DateTime.Now;
            RedrawChart();
        }


        private void ChangeRowsHeight(Int32 delta)
        {
            // Each call scales the row height by 10% whatever the size of delta. A height of 20
            // becomes 22 for a positive delta and 18 for zero or a negative delta.
            Decimal height = ChartInfo.PriceChartContainer.PriceRowHeight;
            if (delta > 0)
                height *= 1.1m;
            else
                height *= 0.9m;
            ChartInfo.CoordinatesManager.ChangeRowsHeight(height);
        }

        protected override void OnDispose()
        {
            // Only _timer is null-checked, since it is created in OnInitialize; the other stores
            // are used directly.
            _timer?.Dispose();
            _paceCalculator.Dispose();
            _orders.Clear();
            _positions.Clear();
            _depth.Clear();
            _calbeVanCollector.Clear();
            // The trading event handlers are removed only when a snapshot was received and a
            // trading manager exists.
            if (_snapshotIsReceived && TradingManager != null)
            {
                TradingManager.NewOrder -= TradingManager_NewOrder;
                TradingManager.OrderChanged -= TradingManager_OrderChanged;
                TradingManager.PositionChanged -= TradingManager_PositionChanged;
                TradingManager.NewMyTrade -= TradingManager_NewMyTrade;
            }
        }

        protected override void OnRender(RenderContext context, DrawingLayouts layout)
        {
            // _syncRoot serialises the whole render, and _mainLayout is locked separately around
            // each use of the cached layout.
            lock (_syncRoot)
            {
                Boolean needToRedraw;
                lock (_mainLayout)
                    needToRedraw = _mainLayout.SetSizeAndCheckIsNeedToRedraw(context, Container.Region.Width + 3, Container.Region.Height);
                // When the size did not change and the layout is not Historical, the call returns
                // at once, so the overlays below are not redrawn either.
                if (!needToRedraw && layout != DrawingLayouts.Historical)
                    return;

                Int32 highY = ChartInfo.PriceChartContainer.GetYByPrice(ChartInfo.PriceChartContainer.High, true);
                // Comparing the top row's Y, the row height and High detects scrolling or zooming.
                // The stored values are updated so that the next call compares against this one.
                if (highY != _lastHighY ||
                    ChartInfo.PriceChartContainer.PriceRowHeight != _lastPriceRowHeight ||
                    _lastHigh != ChartInfo.PriceChartContainer.High)
                {
                    _redrawAll = true;
                    _lastHighY = highY;
                    _lastPriceRowHeight = ChartInfo.PriceChartContainer.PriceRowHeight;
                    _lastHigh = ChartInfo.PriceChartContainer.High;
                }
                if (needToRedraw || _redrawAll)
                {
                    lock (_mainLayout)
                    {
                        RenderContext localContext = null;
                        try
                        {
                            // BeginRender may return null; then nothing is drawn and _redrawAll
                            // stays set, so the next render tries again. EndRender runs in finally
                            // even for null or after an exception.
                            localContext = _mainLayout.BeginRender(context);
                            if (localContext != null)
                            {
                                localContext.SetTextRenderingHint(RenderTextRenderingHint.AntiAliasGridFit);
                                localContext.SetSmoothingMode(RenderSmoothingModes.AntiAlias);
                                Rectangle region = new Rectangle(0, 0, _mainLayout.Width, _mainLayout.Height);
                                DrawAll(localContext, region);
                                _redrawAll = false;
                            }
                        }
                        finally
                        {
                            _mainLayout.EndRender(localContext);
                        }
                    }
                }

                lock (_mainLayout)
                    context.DrawLayout(_mainLayout, new Point(MainLayoutOffset, Container.Region.Y));

                // Orders are drawn on every call, outside the cached layout, so they follow the
                // latest order state. Their X adds MainLayoutOffset because _domRectangle is in
                // layout coordinates.
                DrawOrders(context, _orders.Orders, _buyOrdersColor, _sellOrdersColor,
                    _domRectangle.X + MainLayoutOffset, _priceColumnWidth + _volumesColumnWidth, _ordersWidth, _domFont, _domRectangle);
                DrawMouse(context);
                DrawMessage(context);
            }
        }

        /// <summary>
        /// Lays out and draws everything in the cached layout. The rectangles, fonts and column
        /// widths set here are read later by DrawOrders, GetCursor and the hit tests.
        /// </summary>
        private void DrawAll(RenderContext context, Rectangle region)
        {
            ChartInfo.ColorsStore.DrawBackground(context, region);

            _isPositionPanelVisible = TradingManager != null && TradingManager.Position != null && TradingManager.Position.Volume != 0;

            // The DOM takes DomWidth when a calbevan view is shown and the full width otherwise.
            // Its height loses the position panel's height plus 2 while a position is open.
            Int32 domWidth = CalbeVanVisualType != CalbeVanVisualTypes.None
                ? DomWidth
                : region.Width;
            _domRectangle = new Rectangle(region.X + region.Width - domWidth, region.Y,
                domWidth, region.Height - (_isPositionPanelVisible ? _positionPanelHeight + 2 : 0));

            if (CalbeVanVisualType != CalbeVanVisualTypes.None)
            {
                // The splitter sits just left of the DOM, and the calbevan area takes the width
                // left over after the DOM and 4 more pixels.
                _splitter = new Rectangle(_domRectangle.X - _splitterWidth, _domRectangle.Y, _splitterWidth, _domRectangle.Height);
                // A further 25 pixels are taken from the calbevan area in Trades and Rectangles
                // modes while a position is open.
                _calbeVanRectangle = new Rectangle(region.X, region.Y, region.Width - 4 - _domRectangle.Width -
                    (TradingManager?.Position != null && TradingManager.Position.Volume != 0 && (CalbeVanVisualType == CalbeVanVisualTypes.Trades || CalbeVanVisualType == CalbeVanVisualTypes.Rectangles) ? 25 : 0),
                    region.Height);
            }

            // Rows of 10 pixels or less switch to the simplified DOM with a fixed font height of
            // 13, and rows no taller than _labelsMinSize simplify the labels.
            _simplificatedMode = ChartInfo.PriceChartContainer.PriceRowHeight <= 10;
            _simplificatedLabelsMode = ChartInfo.PriceChartContainer.PriceRowHeight <= _labelsMinSize;
            _domFont = GetFont(_simplificatedMode ? 13 : ChartInfo.PriceChartContainer.PriceRowHeight);
            // The price column fits the text of High plus 3, and volumes get the rest of the DOM.
            // For example, a DOM of 300 with orders 60 and price 50 leaves 190 for volumes.
            _priceColumnWidth = context.MeasureString(string.Format(ChartInfo.StringFormat, ChartInfo.PriceChartContainer.High), _domFont).Width + 3;
            _volumesColumnWidth = _domRectangle.Width - _ordersWidth - _priceColumnWidth;


            // The grid spans the region minus the orders and price columns, so its lines run under
            // the calbevan area and the volumes.
            Rectangle gridRegion = new Rectangle(region.X, region.Y, region.Width - _ordersWidth - _priceColumnWidth, region.Height);
            DrawGrid(context, gridRegion);

            if (CalbeVanVisualType != CalbeVanVisualTypes.None && _calbeVanRectangle.Width > 0)
            {
                if (IsPointInsideRectangle(_lastMousePosition, _splitter))
                    context.FillRectangle(ChartInfo.ColorsStore.PaneSeparators.Color.SetTransparency(0.4m), _splitter);
                else
                {
                    Int32 x = _splitter.X + _splitter.Width - 1;
                    context.DrawLine(ChartInfo.ColorsStore.PaneSeparators, x, _splitter.Y, x, _splitter.Y + _splitter.Height);
                }
                // After drawing, the splitter is widened by 2 pixels on each side, so its hit area
                // is larger than the drawn line. Width 4 at X 100 becomes width 8 at X 98.
                _splitter = new Rectangle(_splitter.X - 2, _splitter.Y, _splitter.Width + 4, _splitter.Height);
            }

            DrawDom(context, _domRectangle);
            if (_calbeVanRectangle.Width > 0)
            {
                // FullMode has its own renderer, while Rectangles and Trades share one.
                if (CalbeVanVisualType == CalbeVanVisualTypes.FullMode)
                    RenderCalbeVanFullMode(context, _calbeVanRectangle);
                else if (CalbeVanVisualType == CalbeVanVisualTypes.Rectangles || CalbeVanVisualType == CalbeVanVisualTypes.Trades)
                    RenderCalbeVanTradesMode(context, _calbeVanRectangle);
            }
            DrawPositions(context, _domRectangle.X);
            // The position panel rectangle is set at the bottom of the region, one pixel above its
            // edge, and DrawPositionPanel is called whether or not a position is open.
            _positionPanelRectangle = new Rectangle(region.X, region.Y + region.Height - _positionPanelHeight - 1,
                region.Width, _positionPanelHeight);
            DrawPositionPanel(context, _positionPanelRectangle);


            // The pings panel sits just above the position panel when that panel is visible, and
            // otherwise at the container's bottom. Its width leaves out the DOM.
            Int32 bottomRegionY = _isPositionPanelVisible ? _positionPanelRectangle.Y - 1 : Container.RelativeRegion.Height;
            Rectangle pingsPanelRegion = new Rectangle(region.X, bottomRegionY - _pingsPanelHeight,
                   region.Width - _domRectangle.Width - 1, _pingsPanelHeight);
            // Pings are drawn only when the calbevan area is shown.
            if (CalbeVanVisualType != CalbeVanVisualTypes.None && _calbeVanRectangle.Width > 0)
                DrawPings(context, pingsPanelRegion);

            // The centring, FIFO and scroll buttons appear only while the mouse is over the
            // calbevan area.
            if (IsPointInsideRectangle(_lastMousePosition, _calbeVanRectangle))
            {
                DrawCenteringButton(context);
                DrawFifoMode(context);
                DrawScrollButton(context, _calbeVanRectangle);
            }
        }

        /// <summary>
        /// Collects minor and major horizontal levels in step units and then draws them. Here
        /// topRowPrice counts steps (High / Step + 1), while bottomRowPrice is a price.
        /// </summary>
        private void DrawGrid(RenderContext context, Rectangle region)
        {
            _minorLevels.Clear();
            _majorLevels.Clear();
            Decimal topRowPrice = 1 + ChartInfo.PriceChartContainer.High / ChartInfo.PriceChartContainer.Step;
            Decimal bottomRowPrice = (topRowPrice - ((Decimal)region.Height / ChartInfo.PriceChartContainer.PriceRowHeight + 2)) * ChartInfo.PriceChartContainer.Step;

            if (_minorLevelsStep.Enabled)
            {
                // The start rounds up to a multiple of the level step above the top, and each loop
                // pass steps down before using the price. With High 100, Step 0.25 and a minor
                // step of 10, the top is 401, the start is 420 steps (105) and the first candidate
                // is 410 steps (102.5).
                Decimal price = (topRowPrice + (2 * _minorLevelsStep.Value - topRowPrice % _minorLevelsStep.Value)) * ChartInfo.PriceChartContainer.Step;
                while (price >= bottomRowPrice && price > 0)
                {
                    price -= _minorLevelsStep.Value * ChartInfo.PriceChartContainer.Step;
                    // When major levels are on, minor levels that fall on a major multiple are
                    // skipped.
                    if (_majorLevelsStep.Enabled &&
                        (price / ChartInfo.PriceChartContainer.Step) % _majorLevelsStep.Value == 0)
                    {
                        continue;
                    }

                    Int32 csy = ChartInfo.PriceChartContainer.GetYByPrice(price, false);
                    // Only positive Y values are kept, which drops levels above the top of the
                    // region.
                    if (csy > 0)
                        _minorLevels.Add(new Tuple<Decimal, Int32>(price, csy));
                }
            }

            Int32 lastY = -100;
            if (_majorLevelsStep.Enabled)
            {
                Decimal price = (topRowPrice + (2 * _majorLevelsStep.Value - topRowPrice % _majorLevelsStep.Value)) * ChartInfo.PriceChartContainer.Step;
                while (price >= bottomRowPrice && price > 0)
                {
                    price -= _majorLevelsStep.Value * ChartInfo.PriceChartContainer.Step;
                    Int32 csy = ChartInfo.PriceChartContainer.GetYByPrice(price, false);
                    // A major level closer than _labelsMinSize + 1 pixels to the last kept one is
                    // skipped, which thins the levels when zoomed out. lastY moves only for levels
                    // that are not skipped.
                    if (Math.Abs(csy - lastY) < _labelsMinSize + 1)
                        continue;

                    lastY = csy;
                    if (csy > 0)
                    {
                        _majorLevels.Add(new Tuple<Decimal, Int32>(price, csy));
                    }
                }
            }

            foreach (Tuple<Decimal, Int32> majorLevel in _majorLevels)
                context.DrawLine(_majorLevelsPenSettings.RenderObject, region.X, majorLevel.Item2, region.X + region.Width, majorLevel.Item2);

            // Minor lines are all or nothing: if any minor level lies within _labelsMinSize pixels
            // of any major level, no minor line is drawn at all.
            Boolean iMinorLevelNotNearbyAnyMajor = true;
            foreach (Tuple<Decimal, Int32> minorLevel in _minorLevels)
            {
                if (_majorLevels.Any(t => Math.Abs(t.Item2 - minorLevel.Item2) < _labelsMinSize))
                {
                    iMinorLevelNotNearbyAnyMajor = false;
                    break;
                }
            }

            if (iMinorLevelNotNearbyAnyMajor)
            {
                foreach (Tuple<Decimal, Int32> minorLevel in _minorLevels)
                    context.DrawLine(_minorLevelsPenSettings.RenderObject, region.X, minorLevel.Item2, region.X + region.Width, minorLevel.Item2);
            }
        }

        private void DrawDom(RenderContext context, Rectangle region)
        {
            // The detailed DOM is used unless DrawAll found the rows 10 pixels or shorter.
            if (!_simplificatedMode)
            {
                DrawDetailedDom(context, region);
                return;
            }
            DrawSimplificatedDom(context, region);
        }
    }
}
