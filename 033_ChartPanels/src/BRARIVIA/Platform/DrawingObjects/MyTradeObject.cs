/*
 * Draws a filled triangle for one executed trade at its bar and price, and shows a callout with
 * the trade's details while the mouse is over it. Whether anything is drawn depends on the
 * trade-visibility setting and on whether the chart trader is enabled. The bar index and the price
 * in steps are resolved on the first render and cached. Mouse down and double click return false,
 * so the marker never takes those events.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using OBVENO.DataFeedsCore;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using ChartTradingSettings = SyveFen.ChartTradingSettings;

namespace BRARIVIA.Platform.DrawingObjects
{
	[DataContract]
	[ChartKind(1)]
	[MarketKind(0)]
	public sealed class MyTradeObject : DrawingObject
	{
		private readonly MyTrade _trade;
		private readonly ChartTrader2 _settings;
		/// <summary>
		/// Trade price in whole steps; for example, 101.5 with a step of 0.25 gives 406.
		/// </summary>
		private int _price;
		/// <summary>
		/// The value -1 means the bar index and price have not been resolved yet.
		/// </summary>
		private int _firstPos = -1;

		private Color _tradeColor = Color.Chocolate;
		private Color _red = Color.Gray;

		internal MyTradeObject(MyTrade trade, ChartTrader2 settings, ChartViewModel chart) : base(chart)
		{
			_settings = settings;
			_trade = trade;
		}

		protected override void OnRender(RenderContext context)
		{
			if (_settings.TradingSettings.ShowTrades == ChartTradingSettings.TradingObjectVisibility.Hidden)
			{
				return;
			}

			if (_settings.TradingSettings.ShowTrades == ChartTradingSettings.TradingObjectVisibility.VisibleWhenChartTraderIsEnabled && !GetChartParameters().ChartTraderIsEnabled)
			{
				return;
			}

			var size = _settings.TradingSettings.Size;

			// The colour is chosen on each render from the direction: TradesColor for buys and
			// TradesSellColor otherwise.
			_red = _trade.OrderDirection == OrderDirections.Buy ? _settings.TradingSettings.TradesColor.To() : _settings.TradingSettings.TradesSellColor.To();
			_tradeColor = _red;

			// The bar and price are resolved only on the first render and reused afterwards.
			if (_firstPos == -1)
			{
				_firstPos = GetChartSource().GetBarIndexAt(_trade.Time);
				_price = Convert.ToInt32((double) _trade.Price / GetChartParameters().Step);
			}

			var y = GetChartCoordinates().GetYByPrice(_price, false);
			var x = GetChartCoordinates().GetXByBar(_firstPos, false);

			if (x > GetChartCoordinates().RightBottom.X)
				return;

			if (y > GetChartCoordinates().ChartArea.Height || y < 0)
				return;

			if (x < 0)
				return;

			// The apex is at the trade point, and the base is size pixels toward y + size for buys
			// and toward y - size for sells.
			var order = new[]
			{
				new Point(x, y),
				_trade.OrderDirection == OrderDirections.Buy ? new Point(x + size, y + size) : new Point(x + size, y - size),
				_trade.OrderDirection == OrderDirections.Buy ? new Point(x - size, y + size) : new Point(x - size, y - size),
			};

			context.FillPolygon(_tradeColor, order);

			// The hover test uses the triangle's bounding box: x within size of the apex, and y
			// between the apex (excluded) and the base (included).
			if (GetChartParameters().LastMousePosition.X >= x - size &&
			    GetChartParameters().LastMousePosition.X <= x + size)
			{
				if (_trade.OrderDirection == OrderDirections.Buy && GetChartParameters().LastMousePosition.Y > y && GetChartParameters().LastMousePosition.Y <= y + size ||
				    _trade.OrderDirection == OrderDirections.Sell && GetChartParameters().LastMousePosition.Y > y - size && GetChartParameters().LastMousePosition.Y <= y)
				{
					var text = string.Format(EmbeddedStringLoader.Lookup(1805351950), _trade.Security, Environment.NewLine, _trade.Price, _trade.Volume, _trade.OrderDirection, _trade.Time);
					// The callout is anchored at the apex and uses the direction colour, the axis
					// font and the background start colour.
					ChartRenderExtensions.DrawCallout(context, text, x, y, _red, GetChartParameters().Settings.Axisfont, GetChartParameters().Settings.BackgroundBrushSettings.StartColor.To(), true, 12, 20, _red);
				}
			}
		}

		public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
		{
			return false;
		}

		public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
		{
			return false;
		}
	}
}
