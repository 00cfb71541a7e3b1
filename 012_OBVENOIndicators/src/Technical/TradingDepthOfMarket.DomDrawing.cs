/*
 * Renders the depth-of-market ladder in one of two layouts and frames the open position on it. The
 * detailed layout steps through every price row from one step above the chart's high, drawing row
 * backgrounds, volume bars, volume text and price cells, and shading profit or loss cells. The
 * simplified layout shades the whole ask and bid blocks, gathers volume bars into a multi-colour
 * histogram drawn in one pass, then places the major and minor price labels. Both layouts set the
 * shared _drawingRegion and _priceRectangle and end by calling DrawPositionRange. DrawPositions
 * separately draws a boxed volume label for each position entry at its price.
 */
namespace OBVENO.Indicators.Technical
{
	using System;
	using System.Drawing;
	using System.Linq;
	using BRARIVIA.Attributes;
	using BRARIVIA.Rendering.Context;
	using BRARIVIA.Rendering.Heatmap;
	using BRARIVIA.Rendering.Helpers;
	using BRARIVIA.Rendering.Settings;
	using BRARIVIA.Rendering.Tools;
	using Math = System.Math;

	public partial class TradingDepthOfMarket : Indicator, IHeatmap
	{
		#region Private methods

		/// <summary>
		/// Walks each price step top-down, so a row that no longer fits the region ends the loop
		/// and rows above the region are skipped.
		/// </summary>
		private void DrawDetailedDom(RenderContext context, Rectangle region)
		{
			// Starting one step above the chart's high covers the partly visible top row.
			var highPrice = this.ChartInfo.PriceChartContainer.High + this.ChartInfo.PriceChartContainer.Step;

			// The window spans the rows that fit plus two spare. For example, high 100, step 0.25,
			// height 400 and row height 20 give highPrice 100.25 and lowPrice 100.25 - 22 * 0.25 =
			// 94.75.
			var lowPrice = highPrice -
				((region.Height / this.ChartInfo.PriceChartContainer.PriceRowHeight) + 2) * this.ChartInfo.PriceChartContainer.Step;

			var levels = _depth.GetLevels(highPrice, lowPrice);
			// lastY caches the previous row's bottom edge so the next row starts exactly there
			// with no gap; 0 means no cached edge.
			var lastY = 0;
			decimal prevPrice = 0;

			var position = 0M;
			var positionPrice = 0M;

			if (this.TradingManager?.Position != null)
			{
				position = this.TradingManager.Position.Volume;
				positionPrice = this.TradingManager.Position.AveragePrice;
			}

			// The position is read first, but nothing at all is drawn while the volumes column has
			// no width.
			if (_volumesColumnWidth <= 0)
				return;

			var histogramColor = this._histogramColor.Value.Convert();

			var left = region.X;
			_drawingRegion = region;
			var sepW = (int)this.ChartInfo.ColorsStore.PaneSeparators.Width;
			// One separator sits at the right edge of the volumes column and one just past the
			// price column, each offset by the separator's pen width.
			context.DrawLine(this.ChartInfo.ColorsStore.PaneSeparators, left + _volumesColumnWidth - sepW, 0, left + _volumesColumnWidth - sepW, region.Height);
			context.DrawLine(this.ChartInfo.ColorsStore.PaneSeparators, left + _volumesColumnWidth + _priceColumnWidth + sepW, 0, left + _volumesColumnWidth + _priceColumnWidth + sepW, region.Height);

			var width = _volumesColumnWidth - sepW;

			var minlevel = int.MaxValue;

			var heatmapSampler = new HeatmapSampler(this.HeatmapType.Value);

			// The bar scale is the custom filter value when enabled, else the largest volume in
			// the window; with no levels it is 0, which turns bars off below.
			var max = this.CustomFilter.Enabled
				? this.CustomFilter.Value
				: levels.Any()
					? levels.Max(t => t.Volume)
					: 0;

			var cCalc = CreateColorCalculator(0, max);

			if (CalbeVanVisualType == CalbeVanVisualTypes.FullMode)
			{
				// In full mode every row's bar is scaled to the heatmap's maximum; the colour
				// calculator keeps the scale it was built with.
				max = _maxHeatmapVolume;
			}

			for (var price = highPrice; price >= lowPrice; price -= this.ChartInfo.PriceChartContainer.Step)
			{
				// A drop of more than one step since the last row drops the cached edge, so the
				// row's top is recomputed from its price.
				if (price < prevPrice - this.ChartInfo.PriceChartContainer.Step)
				{
					lastY = 0;
				}

				prevPrice = price;

				var yy = lastY != 0 ? lastY : this.ChartInfo.PriceChartContainer.GetYByPrice(price, true);
				// Prices descend, so once a row's top is below the region every later row is too.
				if (yy > region.Height)
				{
					break;
				}

				lastY = this.ChartInfo.PriceChartContainer.GetYByPrice(price - this.ChartInfo.PriceChartContainer.Step, true);
				// Rows keep at least 1 px of height so a very dense scale still shows them.
				var hh = Math.Max(lastY - yy, 1);
				// A row whose bottom is still above the region's top is skipped but still
				// refreshes lastY.
				if (yy + hh < 0)
				{
					continue;
				}

				var value = string.Format(this.ChartInfo.StringFormat, price);

				// Levels are matched by exact price; a price with no level gets only its price
				// cell.
				var t = levels.FirstOrDefault(t => t.Price == price);

				if (t != null)
				{
					var domRectangle = new Rectangle(left, yy, _priceColumnWidth + _volumesColumnWidth, hh);
					context.FillRectangle(GetRowColor(t), domRectangle);

					if (max != 0)
					{
						// Bar length is proportional to volume and capped at the column width.
						// With width 80, volume 50 and max 200 the bar is 20 px; a custom max
						// below the volume gives a full-width bar.
						var lineH = (int)Math.Min(width, t.Volume * width / max);

						var lineRectangle = new Rectangle(left, yy, lineH, hh);

						var c = CustomDomColorScheme ? histogramColor : cCalc.GetColorAndHeight(heatmapSampler, t.IsAsk, t.Volume, 0).Item1;

						// Each enabled filter whose threshold the volume exceeds overrides the
						// colour, so the last matching filter in list order wins.
						foreach (var domFilter in Filters.Where(t => t != null && t.Filter.Enabled))
						{
							if (t.Volume > domFilter.Filter.Value)
							{
								c = domFilter.DrawingColor;
							}
						}

						context.FillRectangle(c, lineRectangle);
					}

					// The best-level highlight also covers the orders column and paints over the
					// bar; if one price is both best bid and best ask, the bid takes precedence.
					if (price == _bestBid.Price && this.BestBidHistogramFilter.Enabled)
					{
						domRectangle = new Rectangle(left, yy, _priceColumnWidth + _volumesColumnWidth + _ordersWidth, hh);
						context.FillRectangle(this.BestBidHistogramFilter.Value.Convert(), domRectangle);
					}
					else if (price == _bestAsk.Price && this.BestAskHistogramFilter.Enabled)
					{
						domRectangle = new Rectangle(left, yy, _priceColumnWidth + _volumesColumnWidth + _ordersWidth, hh);
						context.FillRectangle(this.BestAskHistogramFilter.Value.Convert(), domRectangle);
					}

					var stringRectangle = new Rectangle(left, yy, _volumesColumnWidth, hh);
					context.DrawString(this.ChartInfo.TryGetMinimizedVolumeString(t.Volume), _domFont, _domTextColor, stringRectangle, _stringLeftFormat);
				}

				// The price cell is set for every row, with or without a level.
				_priceRectangle = new Rectangle(left + _volumesColumnWidth, yy, _priceColumnWidth, hh);

				var profitBackground = Color.Transparent;
				var textColor = _domTextColor;

				// For a long position, cells between the average price (within a tick) and a
				// higher best bid are shaded as profit, and cells between a lower best bid and the
				// average price as loss. For example, entry 100, tick 0.25 and best bid 101 shade
				// 100 to 101 as profit.
				if (position > 0)
				{
					if (price > positionPrice - InstrumentInfo.TickSize && price <= _bestBid.Price)
					{
						profitBackground = PositiveProfitColor.Value.Convert();
					}
					else if (price < positionPrice + InstrumentInfo.TickSize && price >= _bestBid.Price)
					{
						profitBackground = NegativeProfitColor.Value.Convert();
					}
				}
				else if (position < 0)
				{
					if (price < positionPrice + InstrumentInfo.TickSize && price >= this._bestAsk.Price)
					{
						profitBackground = PositiveProfitColor.Value.Convert();
					}
					else if (price > positionPrice - InstrumentInfo.TickSize && price <= _bestAsk.Price)
					{
						profitBackground = NegativeProfitColor.Value.Convert();
					}
				}

				// Only shaded cells switch to the profit text colour; the others keep the ladder
				// text colour.
				if (profitBackground.A != 0)
				{
					textColor = this.ChartInfo.ColorsStore.ProfitTextColor;

					if (_priceRectangle.Y < minlevel)
						minlevel = _priceRectangle.Y;

					context.FillRectangle(profitBackground, _priceRectangle);
				}

				context.DrawString(value, _domFont, textColor, _priceRectangle, _centerFormat);
			}

			// No fill is requested because the detailed loop has already shaded the price cells.
			this.DrawPositionRange(context, position, positionPrice, left, _volumesColumnWidth, _priceColumnWidth, false);
		}

		/// <summary>
		/// Draws block backgrounds, histogram bars, the position frame and the price labels, in
		/// that order, so labels end up on top.
		/// </summary>
		private void DrawSimplificatedDom(RenderContext context, Rectangle region)
		{
			var highPrice = this.ChartInfo.PriceChartContainer.High + this.ChartInfo.PriceChartContainer.Step;

			var lowPrice = highPrice -
				((region.Height / this.ChartInfo.PriceChartContainer.PriceRowHeight) + 2) * this.ChartInfo.PriceChartContainer.Step;

			// Ascending price order lets the loop below detect a level exactly one step above the
			// previous one.
			var levels = _depth.GetLevels(highPrice, lowPrice).OrderBy(t => t.Price).ToArray();
			decimal prevPrice = 0;

			var position = 0M;
			var positionPrice = 0M;

			if (this.TradingManager?.Position != null)
			{
				position = this.TradingManager.Position.Volume;
				positionPrice = this.TradingManager.Position.AveragePrice;
			}

			if (_volumesColumnWidth <= 0)
				return;

			var histogramColor = this._histogramColor.Value.Convert();

			var left = region.X;
			_drawingRegion = region;
			var sepW = (int)this.ChartInfo.ColorsStore.PaneSeparators.Width;
			context.DrawLine(this.ChartInfo.ColorsStore.PaneSeparators, left + _volumesColumnWidth - sepW, 0, left + _volumesColumnWidth - sepW, region.Height);
			context.DrawLine(this.ChartInfo.ColorsStore.PaneSeparators, left + _volumesColumnWidth + _priceColumnWidth + sepW, 0, left + _volumesColumnWidth + _priceColumnWidth + sepW, region.Height);

			var width = _volumesColumnWidth - sepW;

			// lowLevel holds the highest ask price and highLevel the lowest; the block runs from
			// the top of the highest ask row to the bottom of the lowest.
			if (levels.Any(t => t.DataType == MarketDataType.Ask))
			{
				var lowLevel = levels.Where(t => t.DataType == MarketDataType.Ask).Max(t => t.Price);
				var highLevel = levels.Where(t => t.DataType == MarketDataType.Ask).Min(t => t.Price);

				var y1 = this.ChartInfo.PriceChartContainer.GetYByPrice(lowLevel, true);
				var y2 = this.ChartInfo.PriceChartContainer.GetYByPrice(
					highLevel - this.ChartInfo.PriceChartContainer.Step,
					true);
				var height1 = y2 - y1;

				var domRectangle = new Rectangle(left, y1, _priceColumnWidth + _volumesColumnWidth, height1);
				context.FillRectangle(_askBackground, domRectangle);
				if (BestAskHistogramFilter.Enabled)
				{
					// The best-ask strip is one row high (at least 2 px) and ends at the block's
					// bottom, the lowest ask.
					domRectangle = new Rectangle(left, y2 - (int)this.ChartInfo.PriceChartContainer.PriceRowHeight,
						_priceColumnWidth + _volumesColumnWidth + _ordersWidth, (int)Math.Max(2, this.ChartInfo.PriceChartContainer.PriceRowHeight));
					context.FillRectangle(this.BestAskHistogramFilter.Value.Convert(), domRectangle);
				}
			}

			if (levels.Any(t => t.DataType == MarketDataType.Bid))
			{
				var lowLevel = levels.Where(t => t.DataType == MarketDataType.Bid).Max(t => t.Price);
				var highLevel = levels.Where(t => t.DataType == MarketDataType.Bid).Min(t => t.Price);

				var y1 = this.ChartInfo.PriceChartContainer.GetYByPrice(lowLevel, true);
				var y2 = this.ChartInfo.PriceChartContainer.GetYByPrice(
					highLevel - this.ChartInfo.PriceChartContainer.Step,
					true);
				var height = y2 - y1;

				var domRectangle = new Rectangle(left, y1, _priceColumnWidth + _volumesColumnWidth, height);
				context.FillRectangle(_bidBackground, domRectangle);
				if (BestBidHistogramFilter.Enabled)
				{
					// The best-bid strip starts at the block's top, the highest bid row.
					domRectangle = new Rectangle(left, y1,
						_priceColumnWidth + _volumesColumnWidth + _ordersWidth, (int)Math.Max(2, this.ChartInfo.PriceChartContainer.PriceRowHeight));
					context.FillRectangle(this.BestBidHistogramFilter.Value.Convert(), domRectangle);
				}
			}

			// Bars are collected here and drawn together after the loop.
			var hist = new MultiColorsHistogramRender(this._histogramColor.Value.Convert(), true);

			var minlevel = 0;

			var max = this.CustomFilter.Enabled
				? this.CustomFilter.Value
				: levels.Any()
					? levels.Max(t => t.Volume)
					: 0;

			var heatmapSampler = new HeatmapSampler(this.HeatmapType.Value);
			var cCalc = CreateColorCalculator(0, max);

			foreach (var level in levels)
			{
				var y = 0;
				// yy is the level's top and y its bottom. When the level sits exactly one step
				// above the previous one, its bottom is the previous level's top, so adjacent bars
				// touch.
				var yy = (y = this.ChartInfo.PriceChartContainer.GetYByPrice(level.Price, true));
				if (level.Price == prevPrice + this.ChartInfo.PriceChartContainer.Step)
				{
					y = minlevel;
				}
				else
				{
					y = this.ChartInfo.PriceChartContainer.GetYByPrice(level.Price - this.ChartInfo.PriceChartContainer.Step, true);
				}

				minlevel = yy;
				prevPrice = level.Price;

				if (max != 0)
				{
					var lineH = (int)Math.Min(width, level.Volume * width / max);

					// On rows under 3 px the colour is a fixed heatmap sample instead of a
					// volume-based one.
					var c = CustomDomColorScheme ? histogramColor :
						this.ChartInfo.PriceChartContainer.PriceRowHeight < 3
							? heatmapSampler.Sample(50)
							: cCalc.GetColorAndHeight(heatmapSampler, level.IsAsk, level.Volume, 0).Item1;

					foreach (var domFilter in Filters.Where(t => t != null && t.Filter.Enabled))
					{
						if (level.Volume > domFilter.Filter.Value)
						{
							c = domFilter.DrawingColor;
						}
					}

					// Only the last level's rectangle survives; the labels below take its X and
					// Width.
					_priceRectangle = new Rectangle(left + _volumesColumnWidth, yy, _priceColumnWidth, y - yy);

					hist.AddPrice(left, left + lineH, y, yy, c);
				}
			}

			hist.Draw(context, true);

			this.DrawPositionRange(context, position, positionPrice, left, _volumesColumnWidth, _priceColumnWidth, true);

			// Starting at -100 lets the first major label draw. A later label is skipped when its
			// top is within _labelsMinSize of the last one drawn, and Item1 is printed centred on
			// the Y in Item2.
			var coloredLevelsOffset = -100;
			foreach (var majorLevel in this._majorLevels)
			{
				var yLowerBound = majorLevel.Item2 - this._labelsMinSize / 2;
				if (Math.Abs(yLowerBound - coloredLevelsOffset) >= this._labelsMinSize)
				{
					coloredLevelsOffset = yLowerBound;
					var value = majorLevel.Item1;
					var rect = new Rectangle(this._priceRectangle.X, yLowerBound, this._priceRectangle.Width, this._labelsMinSize);

					var text = string.Format(this.ChartInfo.StringFormat, value);
					context.DrawString(text, _domFont, ChartInfo.ColorsStore.MouseTextColor, rect, _centerFormat);
				}
			}

			var shouldDrawMinorLevels = true;
			// Minor labels are all or nothing: one minor label within _labelsMinSize of any major
			// label suppresses every minor label.
			foreach (var minorLevel in this._minorLevels)
			{
				if (this._majorLevels.Any(t => Math.Abs(t.Item2 - minorLevel.Item2) < this._labelsMinSize))
				{
					shouldDrawMinorLevels = false;
					break;
				}
			}

			if (shouldDrawMinorLevels)
			{
				foreach (var minorLevel in this._minorLevels)
				{
					var yLowerBound = minorLevel.Item2 - this._labelsMinSize / 2;
					var value = minorLevel.Item1;
					var rect = new Rectangle(this._priceRectangle.X, yLowerBound, this._priceRectangle.Width, this._labelsMinSize);

					var text = string.Format(this.ChartInfo.StringFormat, value);
					context.DrawString(text, _domFont, ChartInfo.ColorsStore.MouseTextColor, rect, _centerFormat);
				}
			}
		}

		/// <summary>
		/// Frames the price-column span between the average price and the best bid (long) or best
		/// ask (short), in profit colour when that side is at or beyond the entry and in loss
		/// colour otherwise. A border line is drawn across the volumes column at the edge of the
		/// span that lies at the entry price.
		/// </summary>
		private void DrawPositionRange(RenderContext context, decimal position, decimal positionPrice, int leftX, int volumesColumnWidth, int priceColumnWidth, bool needFill)
		{
			// A flat position draws nothing.
			if (position == 0)
				return;

			var y1 = 0;
			var height = 0;
			var sepW = (int)this.ChartInfo.ColorsStore.PaneSeparators.Width;

			var clr = PositiveProfitColor.Value.Convert();

			var pw = (int)this._positionBorder.RenderObject.Width;

			if (position > 0)
			{
				if (this._bestBid.Price >= positionPrice)
				{
					clr = PositiveProfitColor.Value.Convert();
					// The top edge is raised by the border's width so the border does not cover
					// the best-bid row.
					y1 = this.ChartInfo.PriceChartContainer.GetYByPrice(this._bestBid.Price, true) - pw;
					var y2 = this.ChartInfo.PriceChartContainer.GetYByPrice(
						positionPrice - this.ChartInfo.PriceChartContainer.Step,
						true);

					height = y2 - y1;
					context.DrawLine(this._positionBorder.RenderObject, leftX, y2, leftX + volumesColumnWidth - sepW, y2);
				}
				else
				{
					clr = NegativeProfitColor.Value.Convert();
					y1 = this.ChartInfo.PriceChartContainer.GetYByPrice(positionPrice, true);
					height = this.ChartInfo.PriceChartContainer.GetYByPrice(
						_bestBid.Price - this.ChartInfo.PriceChartContainer.Step,
						true) - pw - y1;
					context.DrawLine(this._positionBorder.RenderObject, leftX, y1, leftX + volumesColumnWidth - sepW, y1);
				}
			}
			else if (position < 0)
			{
				if (_bestAsk.Price <= positionPrice)
				{
					clr = PositiveProfitColor.Value.Convert();
					y1 = this.ChartInfo.PriceChartContainer.GetYByPrice(positionPrice, true);
					height = this.ChartInfo.PriceChartContainer.GetYByPrice(
						_bestAsk.Price - this.ChartInfo.PriceChartContainer.Step,
						true) - pw - y1;
					context.DrawLine(this._positionBorder.RenderObject, leftX, y1, leftX + volumesColumnWidth - sepW, y1);
				}
				else
				{
					clr = NegativeProfitColor.Value.Convert();
					y1 = this.ChartInfo.PriceChartContainer.GetYByPrice(this._bestAsk.Price, true) - pw;
					var y2 = this.ChartInfo.PriceChartContainer.GetYByPrice(positionPrice - this.ChartInfo.PriceChartContainer.Step,
								true);
					height = y2 - y1;
					context.DrawLine(this._positionBorder.RenderObject, leftX, y2, leftX + volumesColumnWidth - sepW, y2);
				}
			}

			// The frame covers the price column and is widened by one separator width on each
			// side.
			var rect = new Rectangle(leftX + volumesColumnWidth - sepW, y1, priceColumnWidth + 2 * sepW, height);

			// Only the simplified layout fills the frame, because the detailed layout has already
			// shaded the cells.
			if (needFill)
				context.FillRectangle(clr, rect);
			context.DrawRectangle(this._positionBorder.RenderObject, rect);

		}

		/// <summary>
		/// Draws labels only while a nonzero position exists and there are entries by price; x is
		/// the labels' right anchor when no calbevan view is shown.
		/// </summary>
		private void DrawPositions(RenderContext context, int x)
		{
			if (this.TradingManager?.Position != null && this.TradingManager.Position.Volume != 0 &&
				this._positions.PositionsByPrice.Any())
			{
				var pen = new RenderPen(this._positionBorder.Color.Convert());

				var ticks = this._positions.PositionsByPrice;

				// Entries other than the one to close get the bid background for a long position
				// or the ask background for a short one. The entry to close gets the positive
				// profit colour when long and the negative one when short.
				var bid = this.TradingManager.Position.Volume > 0 ? this._bidBackground : this._askBackground;
				var ask = this.TradingManager.Position.Volume > 0
					? this.PositiveProfitColor.Value.Convert()
					: this.NegativeProfitColor.Value.Convert();

				foreach (var v in ticks)
				{
					var background = v == this._positions.PositionToClose ? ask : bid;

					var price = v.Price;
					var volume = v.Volume;
					var y = this.ChartInfo.PriceChartContainer.GetYByPrice(price, true);

					var h = this.ChartInfo.PriceChartContainer.GetYByPrice(
						price - this.ChartInfo.PriceChartContainer.Step,
						true) - y;

					// Rows too short for text are grown around their centre: y 100 and h 6 with a
					// minimum of 14 give yMiddle 103, h 14 and y 96.
					if (h < this._labelsMinSize)
					{
						var yMiddle = y + h / 2;

						h = this._labelsMinSize;
						y = yMiddle - h / 2;
					}

					var stringMeasure = volume.ToString();
					var size = context.MeasureString(stringMeasure, this._domFont);
					// With an calbevan view shown, the box is moved left past its own width so
					// it does not cover it.
					var stringWidthOffset = CalbeVanVisualType != CalbeVanVisualTypes.None ? size.Width + 16 : 0;
					// The box is the text width plus 15 px, so the text has room inside the
					// border.
					var rectangle = new Rectangle(x - stringWidthOffset, y, size.Width + 15, h);
					context.FillRectangle(background, rectangle);
					context.DrawRectangle(pen, rectangle);

					context.DrawString(volume.ToString(), this._domFont, this.ChartInfo.ColorsStore.ProfitTextColor, rectangle, this._centerFormat);
				}
			}
		}

		#endregion
	}
}
