/*
 * Draws a group of orders that share one price as a horizontal chart line, with an axis price
 * label, a side/type box, a quantity box and a cross box, and lets the user cancel or drag the
 * group. Draw works out the box rectangles on every frame and stores them in fields, and the mouse
 * handlers hit-test against those stored rectangles, so every hit result reflects the last
 * rendered frame. A left click on the cross box cancels the group through the chart trader.
 * Pressing elsewhere on the line starts a drag: mouse moves record the price under the cursor, and
 * mouse up asks the chart trader to move the pending orders there. Prices are held as counts of
 * the chart step.
 */
using SyveFen;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

public sealed class OrderLine : DrawingObject
{
	private readonly List<Order> _orders = new List<Order>();
	private Rectangle _textRect;
	/// <summary>
	/// Square box holding the cross; a left click inside it cancels the group.
	/// </summary>
	private Rectangle _directionRect;
	private readonly RenderStringFormat _textStringFormat = new RenderStringFormat
	{
		Alignment = StringAlignment.Center,
		LineAlignment = StringAlignment.Center,
		Trimming = StringTrimming.EllipsisCharacter
	};
	private double _price;
	/// <summary>
	/// Drag target price in step units; zero means no drag is in progress, and every mouse up
	/// resets it to zero.
	/// </summary>
	private int _newPrice;
	/// <summary>
	/// Set by the hit test when the cursor lies inside the cross box; a left click then cancels the
	/// orders, and Draw draws a larger cross.
	/// </summary>
	private bool _isHover;
	/// <summary>
	/// Thin band around the price line, used only as a hit area.
	/// </summary>
	private Rectangle _stopLossRect;
	/// <summary>
	/// Stays true until the first Draw, which loads the colors from the trading settings before
	/// anything is painted.
	/// </summary>
	private bool _drawFromCache = true;
	private Color _textColor = Color.Black;
	private Color _color = Color.SkyBlue;
	private Color _pendingColor = Color.FromArgb(255, 255, 160, 162);
	/// <summary>
	/// Position of this line among its siblings; Draw shifts the boxes 120 pixels left per index.
	/// </summary>
	private readonly int _index;
	private readonly ChartTrader2 _chartTrader;
	private readonly IDataFeedSession _session;

	internal OrderLine(List<Order> orders, int index, ChartTrader2 chartTrader, ChartViewModel chart, IDataFeedSession session)
		: base(chart)
	{
		_chartTrader = chartTrader;
		_session = session;
		_index = index;
		_orders = orders;
		base.IsUnderCursor = false;
	}

	public bool IsVirtualOCO { get; set; }

	public override void OnUpdated()
	{
		_color = _chartTrader.TradingSettings.BuyOrdersColors.To();
		// Buy orders use the buy color, and every other direction uses the sell color held in
		// _pendingColor.
		_pendingColor = _chartTrader.TradingSettings.SellOrdersColor.To();
		_textColor = _chartTrader.TradingSettings.OrderstextColor.To();
	}

	protected override void OnRender(RenderContext context)
	{
		Draw(context);
	}

	/// <summary>
	/// Serves as the hit test for the cursor, mouse-down and mouse-move handlers. It returns false
	/// when orders are hidden or no order in the group is active. Otherwise it returns true while
	/// the line is pressed or when the cursor lies in the cross box, the label strip or the line
	/// band. An exception is swallowed, and the result found up to that point is returned.
	/// </summary>
	public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
	{
		bool hit = false;
		try
		{
			if (_chartTrader.TradingSettings.ShowOrders == ChartTradingSettings.TradingObjectVisibility.Hidden || (_chartTrader.TradingSettings.ShowOrders == ChartTradingSettings.TradingObjectVisibility.VisibleWhenChartTraderIsEnabled && !GetChartParameters().ChartTraderIsEnabled) || _orders.All((Order x) => x.State != OrderStates.Active))
			{
				return false;
			}
			_isHover = e.Y >= _directionRect.Y && e.Y <= _directionRect.Y + _directionRect.Height && e.X >= _directionRect.X && e.X <= _directionRect.X + _directionRect.Width;
			if (_isHover)
			{
				hit = true;
			}
			if (Pressed)
			{
				hit = true;
			}
			if (e.Y >= _textRect.Y && e.Y <= _textRect.Y + _textRect.Height && e.X >= _textRect.X && e.X <= _textRect.X + _textRect.Width)
			{
				hit = true;
			}
			if (e.Y >= _stopLossRect.Y && e.Y <= _stopLossRect.Y + _stopLossRect.Height && e.X >= _stopLossRect.X && e.X <= _stopLossRect.X + _stopLossRect.Width)
			{
				hit = true;
			}
			// A miss sets the tolerance to 1 and a hit sets it to 2, but a hit while it is already
			// 2 sets 3, so consecutive hits go 2, 3, 2, 3; a selected line always ends at 4.
			if (hit && Math.Abs(hitTolerance - 2.0) < 0.1)
			{
				hitTolerance = 3.0;
			}
			else
			{
				hitTolerance = ((!hit) ? 1 : 2);
			}
			if (Selected)
			{
				hitTolerance = 4.0;
			}
		}
		catch
		{
		}
		return hit;
	}

	public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
	{
		try
		{
			if (_chartTrader.TradingSettings.ShowOrders == ChartTradingSettings.TradingObjectVisibility.Hidden || (_chartTrader.TradingSettings.ShowOrders == ChartTradingSettings.TradingObjectVisibility.VisibleWhenChartTraderIsEnabled && !GetChartParameters().ChartTraderIsEnabled) || _orders.All((Order x) => x.State != OrderStates.Active))
			{
				return false;
			}
			if (e.Button == MouseButtons.Left)
			{
				if (_isHover)
				{
					// Cancels every order in the group, not only the one that is displayed.
					_chartTrader.CancelOrders(_orders);
					return true;
				}
				return false;
			}
		}
		catch
		{
		}
		return false;
	}

	public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
	{
		return false;
	}

	public override StdCursor GetCursor(RenderControlMouseEventArgs e)
	{
		if (_isHover || IsDoubleClickHandled(e))
		{
			return StdCursor.Hand;
		}
		if (Selected && IsDoubleClickHandled(e))
		{
			return StdCursor.SizeAll;
		}
		return base.GetCursor(e);
	}

	public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
	{
		try
		{
			if (_chartTrader.TradingSettings.ShowOrders == ChartTradingSettings.TradingObjectVisibility.Hidden || (_chartTrader.TradingSettings.ShowOrders == ChartTradingSettings.TradingObjectVisibility.VisibleWhenChartTraderIsEnabled && !GetChartParameters().ChartTraderIsEnabled) || _orders.All((Order x) => x.State != OrderStates.Active))
			{
				return false;
			}
			if (IsDoubleClickHandled(e) && e.Button == MouseButtons.Left)
			{
				// isCreating is set only when the chart context reports a pressed key that is
				// still being processed.
				if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
				{
					isCreating = true;
				}
				Pressed = true;
				return true;
			}
		}
		catch
		{
		}
		return base.ProcessMouseDown(e);
	}

	public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
	{
		try
		{
			// Example: Price 100.25 with Step 0.25 gives 401; after a drag to 405, the modify
			// request is 405 × 0.25 = 101.25. It compares against the first order's Price, even
			// for stop orders, whose line Draw places at the trigger price. It returns true early
			// only when the modify call reports failure; otherwise it resets the drag state and
			// falls through to the base handler.
			if (Convert.ToInt32((double)_orders[0].Price / GetChartParameters().Step) != _newPrice && _newPrice != 0 && e.Button == MouseButtons.Left && !_chartTrader.ModifyPendingOrders(_orders, (decimal)(_newPrice * GetChartParameters().Step)))
			{
				_newPrice = 0;
				Pressed = false;
				return true;
			}
		}
		catch
		{
		}
		_newPrice = 0;
		Pressed = false;
		return base.ProcessMouseUp(e);
	}

	public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
	{
		try
		{
			// This first call refreshes _isHover, so hovering over the cross box takes priority
			// over updating the drag.
			IsDoubleClickHandled(e);
			if (_isHover)
			{
				return true;
			}
			if (Pressed)
			{
				// Records the target while dragging; Draw then shows a preview label at this
				// price.
				_newPrice = GetChartParameters().CurrentPriceBelowMouse;
				return true;
			}
			if (IsDoubleClickHandled(e))
			{
				return true;
			}
		}
		catch
		{
		}
		return base.ProcessMouseMove(e);
	}

	public override void OnChartAttached(ChartViewModel chart)
	{
		try
		{
			base.OnChartAttached(chart);
			if (Panel != null)
			{
				return;
			}
			if (_lastScale != GetChartParameters().ChartScale)
			{
				// Example: when the last scale is 2 and the chart scale is now 4, _price is
				// halved.
				double scaleRatio = (double)_lastScale / (double)GetChartParameters().ChartScale;
				_price *= scaleRatio;
				_lastScale = GetChartParameters().ChartScale;
			}
		}
		catch
		{
		}
	}

	public override string ToString()
	{
		return "OSO";
	}

	private void Draw(RenderContext context)
	{
		try
		{
			// Resets the rectangles to an empty box off screen, so hit tests miss whenever Draw
			// returns early.
			_directionRect = (_textRect = new Rectangle(-1, -1, 0, 0));
			_stopLossRect = new Rectangle(-1, -1, 0, 0);
			if (_drawFromCache)
			{
				_drawFromCache = false;
				OnUpdated();
			}
			if (_chartTrader.TradingSettings.ShowOrders == ChartTradingSettings.TradingObjectVisibility.Hidden || (_chartTrader.TradingSettings.ShowOrders == ChartTradingSettings.TradingObjectVisibility.VisibleWhenChartTraderIsEnabled && !GetChartParameters().ChartTraderIsEnabled))
			{
				return;
			}
			Order order = _orders.FirstOrDefault((Order x) => x.State == OrderStates.Active);
			if (IsVirtualOCO)
			{
				// A virtual OCO line shows its first order whatever that order's state is.
				order = _orders.First();
			}
			if (order == null)
			{
				return;
			}
			// A virtual OCO uses the order's quantity to fill; otherwise the unfilled amounts of
			// all non-canceled orders in the group are summed.
			decimal quantity = (IsVirtualOCO ? order.QuantityToFill : _orders.Where((Order x) => x.State != OrderStates.Canceled).Sum((Order x) => x.Unfilled));
			_price = (double)order.Price / GetChartParameters().Step;
			if (order.Type == OrderTypes.Stop || order.Type == OrderTypes.StopLimit)
			{
				// Stop and stop-limit orders sit at their trigger price rather than their limit
				// price.
				_price = (double)order.TriggerPrice / GetChartParameters().Step;
			}
			// The preview appears only when the drag target differs from the current price by more
			// than a tenth of a step.
			bool hasNewPrice = Math.Abs(_newPrice - _price) > 0.1 && _newPrice != 0;
			Color lineColor = _color;
			if (order.Direction != OrderDirections.Buy)
			{
				lineColor = _pendingColor;
			}
			string orderLabel = "BUY ";
			if (order.Direction == OrderDirections.Sell)
			{
				orderLabel = "SELL ";
			}
			// Any type other than Limit, stop types included, is labelled MARKET.
			orderLabel += (order.Type == OrderTypes.Limit) ? "LIMIT" : "MARKET";
			if (IsVirtualOCO)
			{
				lineColor = Color.Orange;
			}
			Color fillColor = lineColor;
			Color labelTextColor = _textColor;
			RenderPen crossPen = new RenderPen(_textColor);
			if (hasNewPrice || Pressed)
			{
				// While the line is pressed or being dragged, its boxes and text drop to alpha 100
				// so the preview stands out.
				fillColor = Color.FromArgb(100, lineColor);
				labelTextColor = Color.FromArgb(100, _textColor);
				crossPen = new RenderPen(labelTextColor);
			}
			string yAxisValue = FormatPrice(_price);
			string yAxisValue2 = FormatPrice((double)_newPrice);
			int yByPrice = GetChartCoordinates().GetYByPrice(Convert.ToInt32(_price), false);
			int yByPrice2 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(_newPrice), false);
			// Only a price below the chart area is skipped here.
			if (yByPrice > GetChartCoordinates().ChartArea.Height)
			{
				return;
			}
			int ordersOffset = _chartTrader.TradingSettings.OrdersOffset;
			// Example: with OrdersOffset 50 and index 1, ordersOffset becomes 170. The line still
			// ends 50 pixels left of the axis, while the boxes start 170 pixels left of it.
			int indexOffset = _index * 120;
			ordersOffset += indexOffset;
			context.RenderRightAxisLabel(GetChartCoordinates().RightBottom.X, yByPrice, yAxisValue, fillColor, labelTextColor, GetChartParameters().Settings.Axisfont);
			context.DrawLine(new RenderPen(lineColor), GetChartCoordinates().RightBottom.X, yByPrice, GetChartCoordinates().RightBottom.X - ordersOffset + indexOffset, yByPrice);
			_stopLossRect = new Rectangle(GetChartCoordinates().RightBottom.X - ordersOffset + indexOffset, yByPrice - 2, ordersOffset + indexOffset, 4);
			Size labelSize = context.MeasureString(orderLabel, GetChartParameters().Settings.Axisfont);
			// Rounds the box height down to an even number so it centres on the line, e.g. text
			// height 13 gives 15 / 2 = 7 and a box height of 14.
			int halfBoxHeight = (labelSize.Height + 2) / 2;
			int boxHeight = halfBoxHeight * 2;
			int labelWidth = Math.Max(70, labelSize.Width + 20);
			int labelX = GetChartCoordinates().RightBottom.X - ordersOffset - labelWidth;
			int boxY = yByPrice - halfBoxHeight;
			Rectangle labelRect = new Rectangle(labelX + 2, boxY, labelWidth, boxHeight);
			context.FillRectangle(fillColor, labelRect);
			context.DrawString(orderLabel, GetChartParameters().Settings.Axisfont, labelTextColor, labelRect, _textStringFormat);
			// The format gives a whole number with a trailing space, e.g. 3 becomes "3 ".
			string quantityText = quantity.ToString("0 ", CultureInfo.InvariantCulture);
			int quantityWidth = Math.Max(context.MeasureString(quantityText, GetChartParameters().Settings.Axisfont).Width + 5, 25);
			int quantityX = GetChartCoordinates().RightBottom.X - ordersOffset - labelRect.Width - quantityWidth;
			Rectangle quantityRect = new Rectangle(quantityX + 1, boxY, quantityWidth, boxHeight);
			context.FillRectangle(fillColor, quantityRect);
			context.DrawString(quantityText, GetChartParameters().Settings.Axisfont, labelTextColor, quantityRect, _textStringFormat);
			// The boxes run leftwards from the offset: label (at least 70 wide), then quantity (at
			// least 25 wide), then the square cross box.
			int directionX = GetChartCoordinates().RightBottom.X - ordersOffset - labelRect.Width - quantityWidth - boxHeight;
			_directionRect = new Rectangle(directionX, boxY, boxHeight, boxHeight);
			context.FillRectangle(fillColor, _directionRect);
			// Hovering moves the cross inset from 4 to 2 pixels, so the cross grows.
			if (_isHover)
			{
				context.DrawLine(crossPen, _directionRect.X + 2, _directionRect.Y + 2, _directionRect.X + _directionRect.Width - 2, _directionRect.Y + _directionRect.Height - 2);
				context.DrawLine(crossPen, _directionRect.X + _directionRect.Width - 2, _directionRect.Y + 2, _directionRect.X + 2, _directionRect.Y + _directionRect.Height - 2);
			}
			else
			{
				context.DrawLine(crossPen, _directionRect.X + 4, _directionRect.Y + 4, _directionRect.X + _directionRect.Width - 4, _directionRect.Y + _directionRect.Height - 4);
				context.DrawLine(crossPen, _directionRect.X + _directionRect.Width - 4, _directionRect.Y + 4, _directionRect.X + 4, _directionRect.Y + _directionRect.Height - 4);
			}
			// Spans from the cross box's left edge to the label's right edge, so the whole strip
			// counts as a hit.
			_textRect = new Rectangle(_directionRect.X, _directionRect.Y, labelRect.X + labelRect.Width - _directionRect.X, boxHeight);
			if (hasNewPrice)
			{
				context.RenderRightAxisLabel(GetChartCoordinates().RightBottom.X, yByPrice2, yAxisValue2, fillColor, labelTextColor, GetChartParameters().Settings.Axisfont);
				context.DrawLine(new RenderPen(lineColor), GetChartCoordinates().RightBottom.X, yByPrice2, GetChartCoordinates().RightBottom.X - 90, yByPrice2);
				// The preview reuses the label and quantity widths but places them 7 pixels above
				// the new price line instead of centring them.
				labelRect.Y = (quantityRect.Y = yByPrice2 - 7);
				context.FillRectangle(fillColor, labelRect);
				context.DrawString(orderLabel, GetChartParameters().Settings.Axisfont, labelTextColor, labelRect, _textStringFormat);
				context.FillRectangle(fillColor, quantityRect);
				context.DrawString(quantityText, GetChartParameters().Settings.Axisfont, labelTextColor, quantityRect, _textStringFormat);
			}
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError((object)this, "Oso Render Error", ex, true);
		}
	}
}
