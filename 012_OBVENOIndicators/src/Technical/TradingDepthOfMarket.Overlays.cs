/*
 * Draws the interactive overlays of the depth-of-market view: working-order rows with volume
 * labels and close crosses, collapsed strips for orders priced off screen, the position panel, the
 * ping strip, the scroll, auto-center and position-mode buttons, the hover band with its trade
 * labels, and the bottom notification bar. Besides painting, most methods store the rectangles
 * they lay out into fields or onto each price's orders info, and other methods hit-test the mouse
 * against them. DrawMouse reads the move and close rectangles, the outside-strip rectangles and
 * the modify rectangle left by DrawOrders, and the close-position box left by DrawPositionPanel,
 * so it sees whatever those methods stored on their latest call.
 */
namespace OBVENO.Indicators.Technical
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using OBVENO.DataFeedsCore;
	using BRARIVIA.Localization;
	using BRARIVIA.Rendering;
	using BRARIVIA.Rendering.Context;
	using BRARIVIA.Rendering.Tools;
	using Color = System.Drawing.Color;

	public partial class TradingDepthOfMarket : Indicator, IHeatmap
	{
		/// <summary>
		/// Paints one coloured band per price row of working orders, with a label column beside it,
		/// and stores each row's move and close rectangles for hit testing. Rows beyond the ping
		/// panel margin at either edge are gathered and summarised in a single strip per edge
		/// instead. Screen Y grows downward, so a row spans from the Y of its price down to the Y
		/// of the next lower step.
		/// </summary>
		private void DrawOrders(RenderContext context, IEnumerable<KeyValuePair<decimal, OrdersStore.OrdersByPriceInfo>> orders,
			Color buyColor, Color sellColor, int x, int width, int ordersWidth, RenderFont font, Rectangle region)
		{
			var outsideTopOrders = new List<KeyValuePair<decimal, OrdersStore.OrdersByPriceInfo>>();
			var outsideBottomOrders = new List<KeyValuePair<decimal, OrdersStore.OrdersByPriceInfo>>();
			foreach (var priceAndOrders in orders)
			{
				var price = priceAndOrders.Key;
				var upperBound = ChartInfo.PriceChartContainer.GetYByPrice(price, true);
				var lowerBound = ChartInfo.PriceChartContainer.GetYByPrice(price - ChartInfo.PriceChartContainer.Step, true);

				// A row whose lower edge is still inside the top margin cannot be seen, so it goes
				// to the top strip.
				if (lowerBound < _pingsPanelHeight)
				{
					outsideTopOrders.Add(priceAndOrders);
					continue;
				}

				if (upperBound > region.Height - _pingsPanelHeight)
				{
					outsideBottomOrders.Add(priceAndOrders);
					continue;
				}

				// For example, with 20-pixel rows, a price at Y 120 whose next lower step sits at
				// Y 140 gives a band 20 pixels tall.
				var height = lowerBound - upperBound;

				var priceAndOrderInfo = priceAndOrders.Value;

				// A row holding any sell order takes the sell colour, even when buy orders share
				// the price.
				var isSellOrders = priceAndOrderInfo.Orders.Any(t => t.Direction == OrderDirections.Sell);
				var isStops = priceAndOrderInfo.Orders.Any(t => t.Type == OrderTypes.Stop || t.Type == OrderTypes.StopLimit);
				var isLimits = priceAndOrderInfo.Orders.Any(t => t.Type == OrderTypes.Limit);

				var color = isSellOrders ? sellColor : buyColor;

				var rect = new Rectangle(x, upperBound, width, height);

				// The row being dragged for modification is recoloured, and its rectangle is saved
				// for the modify band that DrawMouse draws.
				if (price == _pressedPrice)
				{
					color = _modifyOrdersColor;
					_modifyOrdersRectangle = rect;
				}

				var borderColor = RemoveTransparency(color);

				context.FillRectangle(color, rect);
				context.DrawRectangle(new RenderPen(borderColor), rect);

				var ordersLabelWidth = ordersWidth - _labelsMinSize;

				var ordersRect = new Rectangle(x + width, upperBound, ordersLabelWidth, height);
				// In simplified mode the label shrinks to the minimum label height, centred
				// vertically on the row.
				if (_simplificatedLabelsMode)
				{
					var middleY = ordersRect.Y + ordersRect.Height / 2;
					ordersRect = new Rectangle(ordersRect.X, middleY - _labelsMinSize / 2, ordersLabelWidth, _labelsMinSize);
				}

				var volumeLabel = $"{priceAndOrderInfo.TotalVolume:G26}";
				var ordersPrefix = $"";
				// Mixed stop and limit orders get "STP+LMT ", stops alone get "STP ", and plain
				// limits get no prefix. The volume is printed with up to 26 significant digits.
				if (isLimits && isStops)
				{
					ordersPrefix = $"STP+LMT ";
				}
				else if (isStops)
				{
					ordersPrefix = $"STP ";
				}

				volumeLabel = ordersPrefix + volumeLabel;

				var textWidth = context.MeasureString(volumeLabel, font).Width + 5;

				// A label wider than its column grows leftward, so its right edge stays fixed. For
				// example, a 40-pixel column and 55-pixel text move X left by 15 and set the width
				// to 55.
				var enlargeOrdersWidth = textWidth - ordersRect.Width;
				if (enlargeOrdersWidth > 0)
					ordersRect = new Rectangle(ordersRect.X - enlargeOrdersWidth, ordersRect.Y, textWidth, ordersRect.Height);

				if (IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, ordersRect))
					borderColor = _modifyOrdersColor;

				context.FillRectangle(borderColor, ordersRect);
				context.DrawString(volumeLabel, font, ChartInfo.ColorsStore.MouseTextColor, ordersRect, _centerFormat);

				// The close box is a square of the minimum label size placed just right of the
				// label. The label itself doubles as the move target that DrawMouse tests.
				priceAndOrderInfo.CloseRectangle = new Rectangle(ordersRect.X + ordersRect.Width, ordersRect.Y, _labelsMinSize, ordersRect.Height);
				priceAndOrderInfo.MoveRectangle = ordersRect;

				var crossRect = priceAndOrderInfo.CloseRectangle;
				DrawCross(context, crossRect, true);
			}

			var fontHeight = _pingsPanelHeight;
			// The strip rectangles are kept so DrawMouse can tell when the cursor is over an
			// off-screen group. An empty group yields an empty rectangle that no point falls
			// inside.
			_aboveHighOrdersRectangle = DrawOutsideOrders(context, outsideTopOrders, x, width + _ordersWidth - fontHeight, fontHeight, _outsideOrdersFont, region.Y - 1);
			_belowLowOrdersRectangle = DrawOutsideOrders(context, outsideBottomOrders, x, width + _ordersWidth - fontHeight, fontHeight, _outsideOrdersFont, region.Y + region.Height - fontHeight - 1);
		}

		/// <summary>
		/// Draws one strip for a group of off-screen price rows. The strip is one pixel taller than
		/// the given height, has separator lines along its top and bottom, and carries a label with
		/// the group's stop and limit quantities summed across every price. A square delete box
		/// sits just right of the strip. The strip's rectangle is returned, or an empty rectangle
		/// when the group is empty.
		/// </summary>
		private Rectangle DrawOutsideOrders(RenderContext context, IEnumerable<KeyValuePair<decimal, OrdersStore.OrdersByPriceInfo>> orders, int x, int width, int height, RenderFont font, int y)
		{
			if (!orders.Any())
				return default;

			var rect = new Rectangle(x, y, width, height + 1);

			context.FillRectangle(ChartInfo.ColorsStore.BaseBackgroundColor, rect);

			context.DrawLine(ChartInfo.ColorsStore.PaneSeparators, rect.X, rect.Y, rect.X + rect.Width, rect.Y);
			context.DrawLine(ChartInfo.ColorsStore.PaneSeparators, rect.X, rect.Y + rect.Height, rect.X + rect.Width, rect.Y + rect.Height);

			var label = "";
			var stopOrders = new List<Order>();
			var limitOrders = new List<Order>();
			// Quantities are split by type, and order types other than stop, stop-limit and limit
			// are skipped. If only skipped types are present, the label stays empty.
			foreach (var priceAndOrders in orders)
			{
				foreach (var ord in priceAndOrders.Value.Orders)
				{
					if (ord.Type == OrderTypes.StopLimit || ord.Type == OrderTypes.Stop)
					{
						stopOrders.Add(ord);
					}
					else if (ord.Type == OrderTypes.Limit)
					{
						limitOrders.Add(ord);
					}
				}
			}

			if (stopOrders.Any() && limitOrders.Any())
			{
				label = $"STP {stopOrders.Sum(t => t.QuantityToFill)} lots/ LMT {limitOrders.Sum(t => t.QuantityToFill)} lots";
			}
			else if (stopOrders.Any())
			{
				label = $"Stops {stopOrders.Sum(t => t.QuantityToFill)} lots";
			}
			else if (limitOrders.Any())
			{
				label = $"Limits {limitOrders.Sum(t => t.QuantityToFill)} lots";
			}

			context.DrawString(label, font, ChartInfo.ColorsStore.AxisTextColor, rect, _centerFormat);

			// The delete box is as wide as the strip is tall, and it is then inset by one pixel on
			// each side so the cross stays inside its outline.
			var deleteRect = new Rectangle(rect.X + rect.Width, rect.Y, rect.Height, rect.Height);
			context.DrawRectangle(ChartInfo.ColorsStore.PaneSeparators, deleteRect);

			deleteRect = new Rectangle(deleteRect.X + 1, deleteRect.Y + 1, deleteRect.Height - 2, deleteRect.Height - 2);

			DrawCross(context, deleteRect, true);

			// Every row in the group gets the same shared box as its close rectangle, so a hit on
			// any of them lands on that one box.
			foreach (var priceAndOrders in orders)
			{
				priceAndOrders.Value.CloseRectangle = deleteRect;
			}

			return rect;
		}

		/// <summary>
		/// A hovered box is filled with the modify colour and gets a white cross. Otherwise it is
		/// filled with the background and the cross takes the modify colour. Both diagonals are
		/// inset by one pixel. The flag picks the chart's mouse position or the last stored one,
		/// and every call here passes true.
		/// </summary>
		private void DrawCross(RenderContext context, Rectangle rectangle, bool useAbsoluteMouseLocation = true)
		{
			RenderPen crossPen;
			if (IsPointInsideRectangle(useAbsoluteMouseLocation ? ChartInfo.MouseLocationInfo.LastPosition : _lastMousePosition, rectangle))
			{
				context.FillRectangle(_modifyOrdersColor, rectangle);
				crossPen = new RenderPen(Color.White, 2f);
			}
			else
			{
				context.FillRectangle(ChartInfo.ColorsStore.BaseBackgroundColor, rectangle);
				crossPen = new RenderPen(_modifyOrdersColor, 2f);
			}

			context.DrawLine(crossPen, rectangle.X + 1, rectangle.Y + 1, rectangle.X + rectangle.Width - 1, rectangle.Y + rectangle.Height - 1);
			context.DrawLine(crossPen, rectangle.X + 1, rectangle.Y + rectangle.Height - 1, rectangle.X + rectangle.Width - 1, rectangle.Y + 1);
		}

		/// <summary>
		/// Splits the panel into thirds for average price and signed volume, then a profit cell,
		/// then a square close box as wide as the panel is tall. For example, a 300 by 20 panel
		/// gives cells of 100, 100 and 80 pixels and a 20-pixel box. When the panel is hidden, both
		/// stored rectangles are reset so no hit test can match them.
		/// </summary>
		private void DrawPositionPanel(RenderContext context, Rectangle region)
		{
			if (!_isPositionPanelVisible)
			{
				_profitPanelRectangle = _closePositionRectangle = default;
				return;
			}

			_isPositionPanelVisible = true;

			var averageWidth = region.Width / 3;
			var priceRectangle = new Rectangle(region.X, region.Y, averageWidth, region.Height);
			var averagePriceLabel = string.Format(ChartInfo.StringFormat, TradingManager.Position.AveragePrice);
			context.FillRectangle(ChartInfo.ColorsStore.NeutralProfitColor, priceRectangle);
			context.DrawString(averagePriceLabel, _positionsPanelFont, ChartInfo.ColorsStore.ProfitTextColor, priceRectangle, _centerFormat);

			var position = TradingManager.Position;

			var volumeWidth = averageWidth;
			var volumeRect = new Rectangle(priceRectangle.X + priceRectangle.Width, region.Y, volumeWidth, region.Height);

			// A positive volume (long) takes the positive colour, and zero or short volume takes
			// the negative colour.
			var volumeColor = position.Volume > 0 ? PositiveProfitColor.Value.Convert() : NegativeProfitColor.Value.Convert();
			context.FillRectangle(volumeColor, volumeRect);
			var volumeLabel = $"{position.Volume}{Strings.Lot}";
			context.DrawString(volumeLabel, _positionsPanelFont, ChartInfo.ColorsStore.ProfitTextColor, volumeRect, _centerFormat);

			var profitWidth = region.Width - averageWidth - averageWidth - region.Height;

			_profitPanelRectangle = new Rectangle(volumeRect.X + volumeRect.Width, region.Y, profitWidth, region.Height);

			// Profit in ticks per unit held: unrealized PnL divided by absolute volume, then
			// divided by the cost of one tick.
			var profit = position.UnrealizedPnL / Math.Abs(position.Volume) / TradingManager.Security.TickCost;

			Color color;
			if (profit == 0)
			{
				color = ChartInfo.ColorsStore.NeutralProfitColor;
			}
			else if (profit > 0)
			{
				color = PositiveProfitColor.Value.Convert();
			}
			else
			{
				color = NegativeProfitColor.Value.Convert();
			}

			context.FillRectangle(color, _profitPanelRectangle);

			string profitLabel;
			if(PnLType == PnLTypes.Pip)
			{
				// Converts ticks into chart rows. For example, a 0.25 tick on a 1.0 step gives 4
				// ticks per row, so 9 ticks show as 2, because the int cast truncates toward zero.
				var pips = (int)(profit / (ChartInfo.PriceChartContainer.Step / (TradingManager.Security.TickSize)));
				profitLabel = $"{pips}{Strings.Pip}";
			}
			else if (PnLType == PnLTypes.Cash)
			{
				profitLabel = $"{position.UnrealizedPnL:F} {TradingManager.Security.QuoteCurrency} ";
			}
			else
			{
				// The average price expressed in ticks. Dividing the tick profit by it gives a
				// fraction of the entry price. For example, entry 100 with a 0.25 tick is 400
				// ticks, so a 4-tick profit shows as 1 %.
				var tmp = position.AveragePrice / TradingManager.Security.TickSize;
				profitLabel = (profit / tmp).ToString("P");
			}

			context.DrawString(profitLabel, _positionsPanelFont, ChartInfo.ColorsStore.ProfitTextColor, _profitPanelRectangle, _centerFormat);

			context.DrawRectangle(ChartInfo.ColorsStore.PaneSeparators, priceRectangle);
			context.DrawRectangle(ChartInfo.ColorsStore.PaneSeparators, volumeRect);
			context.DrawRectangle(ChartInfo.ColorsStore.PaneSeparators, _profitPanelRectangle);

			_closePositionRectangle = new Rectangle(
				_profitPanelRectangle.X + _profitPanelRectangle.Width,
				_profitPanelRectangle.Y,
				_profitPanelRectangle.Height,
				_profitPanelRectangle.Height);

			context.DrawRectangle(ChartInfo.ColorsStore.PaneSeparators, _closePositionRectangle);

			// The stored close box is inset by one pixel inside its outline and shifted by
			// MainLayoutOffset. DrawMouse draws the cross at this stored position.
			_closePositionRectangle = new Rectangle(
				_closePositionRectangle.X + 1 + MainLayoutOffset,
				_closePositionRectangle.Y + 1,
				_closePositionRectangle.Width - 2,
				_closePositionRectangle.Height - 2);
		}

		/// <summary>
		/// Splits the region into equal cells, one per ping. The last cell takes the remainder, so
		/// 100 pixels for 3 pings give 33, 33 and 34. The visibility flag is cleared first, so an
		/// empty ping list leaves the panel marked hidden.
		/// </summary>
		private void DrawPings(RenderContext context, Rectangle region)
		{
			var pings = _pingWatcher.GetPings();

			_isPingsPanelVisible = false;
			if (!pings.Any())
				return;

			var n = pings.Count;
			var width = region.Width / n;

			var x = 0;

			for (var i = 0; i < n; i++)
			{
				var left = region.X + i * width;
				var rect = new Rectangle(left, region.Y, i != n - 1 ? width : region.Width - x, region.Height);
				var ping = pings[i];

				// Pings below 500 take the up-candle colour, 500 to 999 the background, and 1000
				// or more the down-candle colour. A null ping fails both comparisons, so it also
				// takes the up-candle colour and is shown as "...".
				var bgColor = ping is >= 500 && ping < 1000 ? ChartInfo.ColorsStore.BaseBackgroundColor : ping >= 1000 ? ChartInfo.ColorsStore.DownCandleColor : ChartInfo.ColorsStore.UpCandleColor;

				context.FillRectangle(bgColor, rect);
				var pingLabel = ping is null ? "..." : $"{ping}";
				context.DrawString(pingLabel, _pingFont, ChartInfo.ColorsStore.MouseTextColor, rect, _centerFormat);
				x += width;
			}

			_isPingsPanelVisible = true;
		}

		/// <summary>
		/// Shown only while the bars are shifted, as a 20-pixel square 25 pixels in from the right
		/// edge and 2 from the top. Otherwise its rectangle is cleared so it cannot be hit.
		/// </summary>
		private void DrawScrollButton(RenderContext graphics, Rectangle area)
		{
			if (_barsShift == 0)
			{
				_scrollRectangle = default;
				return;
			}
			_scrollRectangle = new Rectangle(area.Width - 25, 2, 20, 20);

			var renderPen = new RenderPen(ChartInfo.ColorsStore.AxisTextColor, 1f);
			var color = renderPen.Color;

			graphics.FillRectangle(ChartInfo.ColorsStore.BaseBackgroundColor, _scrollRectangle);
			graphics.DrawRectangle(renderPen, _scrollRectangle);

			var points = new Point[3];
			// A right-pointing triangle runs from one third of the width, between 1/5 and 4/5 of
			// the height, to an apex at two thirds of the width. A 2-pixel bar at the apex
			// completes an arrow-to-bar glyph. In a 20-pixel square the base sits at X+5 from Y+4
			// to Y+16, and the apex is at X+13, Y+10.
			points[0] = new Point(_scrollRectangle.X + _scrollRectangle.Width / 3 - 1, _scrollRectangle.Y + (_scrollRectangle.Height / 5));
			points[1] = new Point(points[0].X, _scrollRectangle.Y + _scrollRectangle.Height - (_scrollRectangle.Height / 5));
			var height = points[1].Y - points[0].Y;
			var arrowCoef = points[0].Y + height / 2;
			points[2] = new Point(_scrollRectangle.X + 2 * _scrollRectangle.Width / 3, arrowCoef);

			graphics.FillPolygon(color, points);
			graphics.FillRectangle(
				color,
				new Rectangle(
					new Point(points[2].X, points[0].Y),
					new Size(2, height)));
		}

		/// <summary>
		/// Draws a square "C" button at the top-left corner, as tall as the editors. A diagonal
		/// from bottom-left to top-right strikes it out while auto-centering is off, and a tooltip
		/// appears while the cursor is over it.
		/// </summary>
		private void DrawCenteringButton(RenderContext context)
		{
			_changeCenterModeButton = new Rectangle(0, 0, _editorsHeight, _editorsHeight);

			if (IsPointInsideRectangle(_lastMousePosition, _changeCenterModeButton))
			{
				context.DrawRectangle(new RenderPen(ChartInfo.ColorsStore.AxisTextColor), _changeCenterModeButton);
				context.FillRectangle(ChartInfo.ColorsStore.BaseBackgroundColor, _changeCenterModeButton);
			}

			context.DrawString("C", _editorFont, ChartInfo.ColorsStore.AxisTextColor, _changeCenterModeButton, _centerFormat);

			if (!EnableAutoCenter)
			{
				context.DrawLine(new RenderPen(ChartInfo.ColorsStore.AxisTextColor), _changeCenterModeButton.X, _changeCenterModeButton.Y + _changeCenterModeButton.Height, _changeCenterModeButton.X + _changeCenterModeButton.Width, _changeCenterModeButton.Y);
			}

			if (IsPointInsideRectangle(_lastMousePosition, _changeCenterModeButton))
				DrawToolTip(context, "Auto center", _lastMousePosition.X, _lastMousePosition.Y, Color.FromArgb(255, 0, 122, 204), _editorFont, Color.FromArgb(255, 0, 122, 204), true, -30, 30, Color.White);
		}


		/// <summary>
		/// Shows the position calculation type in a 40-pixel box to the right of the centering
		/// button. The hover test runs before the rectangle is reassigned, so it uses the box from
		/// the previous call, which on the first call is empty.
		/// </summary>
		private void DrawFifoMode(RenderContext context)
		{
			var text = PositionCalculationType.ToString();
			if (IsPointInsideRectangle(_lastMousePosition, _fifoMode))
			{
				context.FillRectangle(ChartInfo.ColorsStore.BaseBackgroundColor, _fifoMode);
				context.DrawRectangle(new RenderPen(ChartInfo.ColorsStore.AxisTextColor), _fifoMode);
			}

			_fifoMode = new Rectangle(_editorsHeight, 0, 40, _editorsHeight);
			context.DrawString(text, _editorFont, ChartInfo.ColorsStore.AxisTextColor, _fifoMode, _centerFormat);
		}

		/// <summary>
		/// Draws the hover feedback for the price row under the cursor. This is only done while the
		/// mouse is in the chart and above the position panel, or the panel is hidden. Otherwise
		/// the new-order rectangle is cleared so clicks cannot place an order. The close-position
		/// cross is redrawn at the end whenever the panel is visible.
		/// </summary>
		private void DrawMouse(RenderContext context)
		{
			if (!_isMouseLeave)
			{
				if ((!_isPositionPanelVisible) || (_lastMousePosition.Y < _positionPanelRectangle.Y))
				{
					var upperY = ChartInfo.PriceChartContainer.GetYByPrice(ChartInfo.MouseLocationInfo.PriceBelowMouse, isStartOfPriceLevel: true);
					var lowerY = ChartInfo.PriceChartContainer.GetYByPrice(ChartInfo.MouseLocationInfo.PriceBelowMouse - ChartInfo.PriceChartContainer.Step, isStartOfPriceLevel: true);
					// With no calbevan visual, the hover band reaches 100 pixels further left.
					var overlayOffset = CalbeVanVisualType == CalbeVanVisualTypes.None ? 100 : 0;
					// The band covers the DOM column minus the orders column, and it also covers
					// the orders column while a modification is in progress.
					var mouseRect = new Rectangle(_domRectangle.X + Container.Region.X - 3 - overlayOffset, upperY, _domRectangle.Width - (_pressedPrice != 0 ? 0 : _ordersWidth) + overlayOffset, lowerY - upperY);

					var priceRect = mouseRect.Y;
					var priceHeight = mouseRect.Height;

					if (_simplificatedLabelsMode)
					{
						priceRect = (upperY + lowerY) / 2 - _labelsMinSize / 2;
						priceHeight = _labelsMinSize;
					}

					// Clicks inside this rectangle, the DOM column minus the orders column on the
					// hovered row, are treated as the new-order area.
					_newOrderRectangle = new Rectangle(_domRectangle.X, mouseRect.Y, _domRectangle.Width - _ordersWidth, mouseRect.Height);

					var font = GetFont(priceHeight);

					var priceLabelWidth = 50;

					// True when the cursor is over either off-screen order strip. In that case the
					// trade labels and the hover band are suppressed.
					var mouseOverAnyOrder = IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, _aboveHighOrdersRectangle) || IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, _belowLowOrdersRectangle);

					// There are three label cases: a modification in progress shows MODIFY; a
					// cursor left of the new-order area's right edge shows a BUY and SELL pair;
					// otherwise the order rows are scanned for the move or close target under the
					// cursor.
					if (_pressedPrice != 0)
					{
						const string label = "MODIFY";
						priceLabelWidth = Math.Max(priceLabelWidth, context.MeasureString(label, font).Width + 10);
						var priceRectModify = new Rectangle(mouseRect.X - priceLabelWidth - 3, priceRect, priceLabelWidth, priceHeight);

						context.FillRectangle(_modifyOrdersColor, priceRectModify);
						context.DrawString(label, font, ChartInfo.ColorsStore.MouseTextColor, priceRectModify, _centerFormat);
					}
					else if (!mouseOverAnyOrder && _lastMousePosition.X < _newOrderRectangle.X + _newOrderRectangle.Width)
					{
						string label;
						string label2;

						// While the stop-order key is held, the pair switches to stop orders with
						// an 80-pixel minimum width.
						if (ChartInfo.KeyboardInfo.PressedKey != null && IsKeyPressed(StopOrdersModeKey, ChartInfo.KeyboardInfo.PressedKey.Key))
						{
							label = "BUY STOP";
							label2 = "SELL STOP";
							priceLabelWidth = 80;
						}
						else
						{
							label = "BUY";
							label2 = "SELL";
						}
						if (!string.IsNullOrEmpty(label))
						{
							// Both boxes take the width of the second word, which is the longer
							// one of each pair. The second word sits 3 pixels left of the band,
							// and the first word one box further left.
							priceLabelWidth = Math.Max(priceLabelWidth, context.MeasureString(label2, font).Width + 10);
							var priceRectBuy = new Rectangle(mouseRect.X - priceLabelWidth - 3, priceRect, priceLabelWidth, priceHeight);
							var priceRectSell = new Rectangle(priceRectBuy.X - priceLabelWidth - 3, priceRect, priceLabelWidth, priceHeight);

							var transparentSellOrdersColor = _sellOrdersColor.SetTransparency(0);
							var transparentBuyOrdersColor = _buyOrdersColor.SetTransparency(0);

							context.FillRectangle(transparentSellOrdersColor, priceRectBuy);
							context.FillRectangle(transparentBuyOrdersColor, priceRectSell);

							context.DrawString(label, font, ChartInfo.ColorsStore.MouseTextColor, priceRectSell, _centerFormat);
							context.DrawString(label2, font, ChartInfo.ColorsStore.MouseTextColor, priceRectBuy, _centerFormat);
						}
					}
					else
					{
						// MoveRectangle and CloseRectangle are the ones DrawOrders and
						// DrawOutsideOrders stored on each price's info during their latest call.
						foreach (var priceAndOrdersInfo in _orders.Orders.Values)
						{
							if (IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, priceAndOrdersInfo.MoveRectangle))
							{
								const string label = "MODIFY";
								priceLabelWidth = Math.Max(priceLabelWidth, context.MeasureString(label, font).Width + 10);
								var priceRectModify = new Rectangle(mouseRect.X - priceLabelWidth - 3, priceRect, priceLabelWidth, priceHeight);

								context.FillRectangle(_modifyOrdersColor, priceRectModify);
								context.DrawString(label, font, ChartInfo.ColorsStore.MouseTextColor, priceRectModify, _centerFormat);

								mouseOverAnyOrder = true;
							}
							else if (IsPointInsideRectangle(ChartInfo.MouseLocationInfo.LastPosition, priceAndOrdersInfo.CloseRectangle))
							{
								const string label = "CLOSE";
								priceLabelWidth = Math.Max(priceLabelWidth, context.MeasureString(label, font).Width + 10);
								var priceRectClose = new Rectangle(mouseRect.X - priceLabelWidth - 3, priceRect, priceLabelWidth, priceHeight);

								context.FillRectangle(_modifyOrdersColor, priceRectClose);
								context.DrawString(label, font, ChartInfo.ColorsStore.MouseTextColor, priceRectClose, _centerFormat);

								mouseOverAnyOrder = true;
							}
						}
					}

					if (!mouseOverAnyOrder)
					{
						context.FillRectangle(_mouseOverColor, mouseRect);
					}

					if (RulerMode != RulerModes.None && !mouseOverAnyOrder)
					{
						var rulerRect = new Rectangle(Container.Region.X + _priceRectangle.X - 3, priceRect, _priceRectangle.Width, priceHeight);

						context.FillRectangle(_mouseRulerColor, rulerRect);

						// The ruler measures from the midpoint of the best bid and best ask. A
						// zero midpoint is taken to mean there is no book, and no label is drawn.
						var price = (_bestAsk.Price + _bestBid.Price) / 2;

						if (price != 0)
						{
							string label = "";
							if (RulerMode == RulerModes.Ticks)
							{
								var ticks = Math.Abs(ChartInfo.MouseLocationInfo.PriceBelowMouse - price) / InstrumentInfo.TickSize;
								// The "####" format prints a zero distance as an empty string and
								// rounds fractions to whole ticks.
								label = ticks.ToString("####");
							}
							else
							{
								var percentage = Math.Abs((price - ChartInfo.MouseLocationInfo.PriceBelowMouse) / price);
								label = percentage.ToString("P");
							}
							context.DrawString(label, font, ChartInfo.ColorsStore.MouseTextColor, rulerRect, _centerFormat);
						}
					}

					if (_pressedPrice != 0)
					{
						// Estimates the visible price range from the DOM height in rows. For
						// example, 400 pixels of 20-pixel rows is 20 rows, so with a High of 110
						// and a step of 1 the range runs from 111 down to 89.
						var domV = _domRectangle.Height / ChartInfo.PriceChartContainer.PriceRowHeight;
						var upperBound = ChartInfo.PriceChartContainer.High + ChartInfo.PriceChartContainer.Step; // верхняя граница
						var lowerBound = upperBound - (domV + 2) * ChartInfo.PriceChartContainer.Step; // нижняя граница

						var modifyRect = new Rectangle();

						// A dragged price above the range shades from the DOM top down to the
						// hovered row, and one below it shades from the hovered row to the DOM
						// bottom. Otherwise the shading spans from the order's row to the hovered
						// row in either direction, and it stays empty when the two rows share a Y.
						// The X position comes from the last modify rectangle DrawOrders stored.
						if (_pressedPrice > upperBound)
						{
							modifyRect = new Rectangle(_modifyOrdersRectangle.X, _domRectangle.Y, mouseRect.Width, mouseRect.Y + mouseRect.Height - _domRectangle.Y);
						}
						else if (_pressedPrice < lowerBound)
						{
							modifyRect = new Rectangle(_modifyOrdersRectangle.X, mouseRect.Y, mouseRect.Width, _domRectangle.Y + _domRectangle.Height - mouseRect.Y);
						}
						else
						{
							if (mouseRect.Y > _modifyOrdersRectangle.Y)
							{
								modifyRect = new Rectangle(_modifyOrdersRectangle.X, _modifyOrdersRectangle.Y, mouseRect.Width, mouseRect.Y + mouseRect.Height - _modifyOrdersRectangle.Y);
							}
							if (mouseRect.Y < _modifyOrdersRectangle.Y)
							{
								modifyRect = new Rectangle(_modifyOrdersRectangle.X, mouseRect.Y, mouseRect.Width, _modifyOrdersRectangle.Y + _modifyOrdersRectangle.Height - mouseRect.Y);
							}
						}
						context.FillRectangle(_modifyOrdersColorBackground, modifyRect);
					}
				}
				else
				{
					_newOrderRectangle = default;
				}
			}
			else
			{
				_newOrderRectangle = default;
			}

			if (_isPositionPanelVisible)
			{
				DrawCross(context, _closePositionRectangle, true);
			}
		}


		/// <summary>
		/// Fills a 20-pixel bar along the chart bottom in near-opaque black. The stop-order hint
		/// wins while its key is held. Otherwise the last error is shown in red for 3 seconds after
		/// it was recorded.
		/// </summary>
		private void DrawMessage(RenderContext context)
		{
			if (ChartInfo.KeyboardInfo.PressedKey != null && IsKeyPressed(StopOrdersModeKey, ChartInfo.KeyboardInfo.PressedKey.Key))
			{
				var messageRect = new Rectangle(0, ChartArea.Height - 20, ChartArea.Width, 20);
				context.FillRectangle(System.Drawing.Color.FromArgb(230, 0, 0, 0), messageRect);
				context.DrawString(Strings.PlaceStopOrder, _notificationfont, System.Drawing.Color.White, messageRect, _centerFormat);
			}
			else if (DateTime.Now < _errorTime.AddSeconds(3))
			{
				var messageRect = new Rectangle(0, ChartArea.Height - 20, ChartArea.Width, 20);
				context.FillRectangle(System.Drawing.Color.FromArgb(230, 0, 0, 0), messageRect);
				context.DrawString(_error, _notificationfont, System.Drawing.Color.Red, messageRect, _centerFormat);
			}
		}
	}
}
