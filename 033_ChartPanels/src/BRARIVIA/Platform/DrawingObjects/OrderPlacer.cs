/*
 * A chart drawing object that turns clicks in the chart area into order requests sent to
 * subscribed handlers. Mouse moves store the price under the cursor. Rendering draws a price label
 * on the axis and a pair of buy and sell buttons at the cursor. A click reads bid and ask the same
 * way the rendering does, then chooses the order's direction and type from the mouse button, the
 * trading mode and where the cursor price sits against the spread. Everything is gated by
 * IsEnabled and IsPlacementAllowed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Windows.Forms;
using SyveFen;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Logging;

namespace BRARIVIA.Platform.DrawingObjects
{
	[DataContract]
	[ChartKind(1)]
	[MarketKind(0)]
	public sealed class OrderPlacer : DrawingObject
	{
		#region Fields
		/// <summary>
		/// Overwritten on every mouse move and read by both RenderTag and ProcessMouseClick, so a
		/// click always uses the price from the latest move.
		/// </summary>
		[DataMember]
		private double _price;
		public bool IsEnabled = false;
		public bool IsLocked;
		public bool IsPlacementAllowed = true;
		[NonSerialized]
		private Action<decimal, OrderDirections, OrderTypes> _onPlaceOrder;
		private readonly Color TagColor = Color.FromArgb(144, 26, 127, 244);
		private readonly RenderFont _priceFont = new(Strings.SourceCodeProBold, 9.0f, FontStyle.Bold, GraphicsUnit.Point, 204);
		private readonly RenderStringFormat _priceSf = new()
		{
			Alignment = StringAlignment.Center,
			LineAlignment = StringAlignment.Center,
			Trimming = StringTrimming.EllipsisCharacter
		};
		#endregion

		#region Constructors

		public OrderPlacer(ChartViewModel chart)
			: base(chart)
		{
		}

		#endregion

		#region Public methods
		
		public void AddOrderRequestedHandler(Action<decimal, OrderDirections, OrderTypes> actionOnPlaceOrder)
		{
			_onPlaceOrder += actionOnPlaceOrder;
		}

		public void RemoveOrderRequestedHandler(Action<decimal, OrderDirections, OrderTypes> actionOnPlaceOrder)
		{
			_onPlaceOrder -= actionOnPlaceOrder;
		}
		#endregion
		#region Protected methods

		protected override void OnRender(RenderContext context)
		{
			RenderTag(context);
		}

		public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
		{
			return false;
		}

		public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
		{
			return false;
		}

		public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
		{
			// Both bounds start at the last price. Feed Ask and Bid replace them only when
			// non-zero, and DOM best prices are used only when both sides exist. When neither
			// source applies, low equals high and the click is refused below with a notification.
			var low = GetChartSource().LastPrice;
			var high = GetChartSource().LastPrice;

			if (GetChartSource().marketFeed != null)
			{
				if (GetChartSource().marketFeed.Ask != 0)
				{
					high = GetChartSource().marketFeed.Ask;
				}

				if (GetChartSource().marketFeed.Bid != 0)
				{
					low = GetChartSource().marketFeed.Bid;
				}
			}
			else if (GetChartSource().Instrument?.Dom.BestAsk != null && GetChartSource().Instrument.Dom.BestBid != null)
			{
				high = GetChartSource().Instrument.Dom.BestAsk.price;
				low = GetChartSource().Instrument.Dom.BestBid.price;
			}
			// The bounds are read before these gates, but a disabled placer still returns false
			// without side effects.
			if (!IsEnabled)
				return false;
			if (!IsPlacementAllowed)
				return false;
			var _rect = GetChartCoordinates().ChartArea;
			var mouseY = GetChartParameters().LastMousePosition.Y;
			// Clicks at or beyond the chart area's bottom or right edge go to other handlers.
			if (mouseY >= _rect.Height)
				return false;

			if (GetChartParameters().LastMousePosition.X >= GetChartCoordinates().RightBottom.X)
				return false;
			if (low >= high)
			{
				LoggerHelper.LogWarn(this, "chart issue", low, high, GetChartSource().LastPrice);
				ChartCore.ShowNotification(Strings.NotPossibleToPlaceOrderDueToIncorrectBestPrices, true);
				return false;
			}
			_lastScale = GetChartParameters().ChartScale;
			// ChartScale is read twice, so price reduces to _price * Step when the scale is
			// unchanged. For example, _price 100, scale 2 and Step 0.5 give btnPrice 200 and price
			// 200 * 0.5 / 2 = 50.
			var btnPrice = _price * _lastScale;
			var price = (decimal)(btnPrice * GetChartParameters().Step / GetChartParameters().ChartScale);
			// In AutoDetection mode the button fixes the direction (left buys, right sells) and
			// the price picks the type. A buy above the ask is a Stop, and a sell below the bid is
			// a Stop.
			var isLmt = ChartCore.tradingContext.TradingSettings.TradingMode == ChartTradingSettings.TradingFromChartMode.AutoDetection;
			if (e.Button == MouseButtons.Left)
			{
				if (isLmt)
				{
					_onPlaceOrder?.Invoke(price, OrderDirections.Buy, btnPrice > high ? OrderTypes.Stop : OrderTypes.Limit);

					return true;
				}

				// Outside AutoDetection the price side picks the direction. With bid 99 and ask
				// 101, a left click at 98 sends Buy Limit and at 102 sends Sell Limit. A click at
				// 100 is inside the spread and is not handled.
				if (btnPrice <= low)
				{
					_onPlaceOrder?.Invoke(price, OrderDirections.Buy, OrderTypes.Limit);
				}
				else if (btnPrice >= high)
				{
					_onPlaceOrder?.Invoke(price, OrderDirections.Sell, OrderTypes.Limit);
				}
				else
				{
					return false;
				}
				return true;
			}
			if (e.Button == MouseButtons.Right)
			{
				if (isLmt)
				{
					_onPlaceOrder?.Invoke(price, OrderDirections.Sell, btnPrice < low ? OrderTypes.Stop : OrderTypes.Limit);

					return true;
				}
				// The right button mirrors the left with Stop orders. With bid 99 and ask 101, 98
				// sends Sell Stop and 102 sends Buy Stop.
				if (btnPrice <= low)
				{
					_onPlaceOrder?.Invoke(price, OrderDirections.Sell, OrderTypes.Stop);
				}
				else if (btnPrice >= high)
				{
					_onPlaceOrder?.Invoke(price, OrderDirections.Buy, OrderTypes.Stop);
				}
				else
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public override StdCursor GetCursor(RenderControlMouseEventArgs e)
		{
			var _rect = GetChartCoordinates().ChartArea;
			var mouseY = GetChartParameters().LastMousePosition.Y;
			// These bounds use strict comparisons, while ProcessMouseClick uses >=, so the split
			// cursor also shows exactly on the edge.
			if (!IsEnabled || !IsPlacementAllowed || mouseY > _rect.Height || GetChartParameters().LastMousePosition.X > GetChartCoordinates().RightBottom.X)
				return base.GetCursor(e);
			return StdCursor.HSplit;
		}

		public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
		{
			_price = GetChartParameters().CurrentPriceBelowMouse;
			return base.ProcessMouseMove(e);
		}

		public override void OnChartAttached(ChartViewModel chart)
		{
		}

		public override string ToString()
		{
			return "Order Placer";
		}
		#endregion
		#region Methods
		public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
		{
			if (e.Button == MouseButtons.Middle)
				// Пропускаем для перемещения
				return false;

			// Returning true claims non-middle presses and releases while placement is active, so
			// they are not passed on to other chart handlers.
			if (!IsEnabled)
				return false;
			if (!IsPlacementAllowed)
				return false;
			return true;
		}
		
		public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
		{
			if (e.Button == MouseButtons.Middle)
				// Пропускаем для перемещения
				return false;

			if (!IsEnabled)
				return false;
			if (!IsPlacementAllowed)
				return false;
			return true;
		}
		#endregion

		private void RenderTag(RenderContext context)
		{
			// The base object is rendered first so the buttons are drawn over it.
			base.OnRender(context);

			var low = GetChartSource().LastPrice;
			var high = GetChartSource().LastPrice;

			if (GetChartSource().marketFeed != null)
			{
				if (GetChartSource().marketFeed.Ask != 0)
				{
					high = GetChartSource().marketFeed.Ask;
				}

				if (GetChartSource().marketFeed.Bid != 0)
				{
					low = GetChartSource().marketFeed.Bid;
				}
			}
			else if (GetChartSource().Instrument?.Dom.BestAsk != null)
			{
				if (GetChartSource().Instrument?.Dom.BestBid != null)
				{
					high = GetChartSource().Instrument.Dom.BestAsk.price;
					low = GetChartSource().Instrument.Dom.BestBid.price;
				}
			}
			if (!IsEnabled)
				return;
			if (!IsPlacementAllowed)
				return;

			var mouseY = GetChartParameters().LastMousePosition.Y;
			const int btnSideMargin = 5;
			var priceText = FormatPrice(_price);
			var btnPrice = _price * GetChartParameters().ChartScale;
			var _rect = GetChartCoordinates().ChartArea;
			if (mouseY > _rect.Height)
				return;
			if (GetChartParameters().LastMousePosition.X > GetChartCoordinates().RightBottom.X)
				return;
			// No tag is drawn strictly inside the spread, matching the clicks there that are not
			// handled. Prices equal to bid or ask still show buttons.
			if (btnPrice > low && btnPrice < high)
				return;
			DrawAxisLabel(priceText, mouseY, GetChartParameters().Settings.AxisCurrentForeBrush, TagColor, context, GetChartCoordinates().RightBottom.X, true, 1, true, DashStyle.Solid, null, false, 0);
			var isLmt = ChartCore.tradingContext.TradingSettings.TradingMode == ChartTradingSettings.TradingFromChartMode.AutoDetection;

			// Labels follow the click logic so each button names what its mouse button will do.
			// Below the ask, left is BUY in green. At or above the ask, the sides swap. In
			// AutoDetection, left is always BUY in green and right SELL in crimson.
			var t1 = Strings.BUY + " " + priceText;
			var t2 = Strings.SELL + " " + priceText;
			var	left = Color.Green;
			var right = Color.Crimson;
			if (btnPrice >= high)
			{
				t1 = Strings.SELL + " " + priceText;
				t2 = Strings.BUY + " " + priceText;
				left = Color.Crimson;
				right = Color.Green;
			}

			if (isLmt)
			{
				left = Color.Green;
				right = Color.Crimson;
				if (btnPrice >= high)
				{
					t1 = Strings.BUY + " " + priceText;
					t2 = Strings.SELL + " " + priceText;
				}
				else
				{
					t1 = Strings.BUY + " " + priceText;
					t2 = Strings.SELL + " " + priceText;
				}
			}
			var textSize = context.MeasureString(t1, _priceFont);
			var x = 0;
			var y = mouseY;
			// Clamps the buttons upward so they stay inside the chart area's height.
			if (y + textSize.Height > _rect.Height)
				y = _rect.Height - textSize.Height;
			var leftRect = new Rectangle(x, y, textSize.Width + btnSideMargin * 2, textSize.Height);

			var textSize2 = context.MeasureString(t2, _priceFont);
			var xRight = x + leftRect.Width;
			// If the pair would cross the right edge, both buttons shift left so the right button
			// ends exactly at RightBottom.X.
			if (xRight + textSize2.Width + btnSideMargin * 2 > GetChartCoordinates().RightBottom.X)
			{
				xRight = GetChartCoordinates().RightBottom.X - textSize2.Width - btnSideMargin * 2;
				leftRect.X = xRight - leftRect.Width;
			}
			var rightRect = new Rectangle(xRight, y, textSize2.Width + btnSideMargin * 2, textSize2.Height);

			context.FillRectangle(right, rightRect);
			context.DrawString(t2, _priceFont, Color.White, rightRect, _priceSf);

			context.FillRectangle(left, leftRect);
			context.DrawString(t1, _priceFont, Color.White, leftRect, _priceSf);
		}
	}
}
