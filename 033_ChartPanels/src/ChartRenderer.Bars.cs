using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using SyveFen;
using SyveFen.Chartingg;
using SyveFen.Indicators.other;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

public sealed partial class ChartRenderer
{
	/// <summary>
	/// Draws the price series between the indicator layers. A full pass redraws the history and a
	/// last-bar pass redraws only the newest bar on top.
	/// </summary>
	private void RenderBars(RenderContext context, bool lastBarOnly)
	{
		const DrawingLayouts historicalLayout = (DrawingLayouts)2;
		const DrawingLayouts finalLayout = (DrawingLayouts)4;
		try
		{
			// True when the chart is scrolled back and the last candle is off screen. It is passed
			// on as drawLastBar. When it is false, the full pass skips the rightmost bar and
			// leaves it to the last-bar pass.
			bool flag = this.GetChartModel().Candles.Count - 1 != this.Parameters.LastVisibleBar;
			// The order sets the z-order. Under-chart indicators go first, then the panels (full
			// pass only), then the clipped series, then the indicators drawn over it, and last the
			// unclipped indicators and panels.
			this.DrawIndicatorPanels(context, true, lastBarOnly, false);
			if (!lastBarOnly)
			{
				this.DrawPanels(context, false, historicalLayout);
			}
			// Series and overlay indicators are clipped to the chart area so they cannot paint
			// over scales or other panels.
			context.SetClip(this.GetCoordinates().ChartArea);
			this.RenderSeries(context, lastBarOnly, flag);
			this.DrawIndicatorPanels(context, true, lastBarOnly, true);
			context.ResetClip();
			this.DrawIndicatorPanels(context, false, lastBarOnly, true);
			// The last-bar pass draws panels with a different layout from the full pass.
			this.DrawPanels(context, true, lastBarOnly ? finalLayout : historicalLayout);
		}
		catch (ArgumentOutOfRangeException ex)
		{
			// Out-of-range errors are logged only at debug level; every other exception is logged
			// as an error.
			LoggerHelper.LogDebug(this, "OnRender", ex);
		}
		catch (Exception ex2)
		{
			LoggerHelper.LogError(this, "OnRender", ex2, true);
		}
		finally
		{
			// The clip is reset even after an exception, so later drawing on this context is not
			// clipped.
			context.ResetClip();
		}
	}

	/// <summary>
	/// Picks the renderer for the current bars type. Nothing at all is drawn when a paintbars
	/// series on the main panel hides the chart.
	/// </summary>
	private void RenderSeries(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		const SymbolType nonClusterSymbolType = (SymbolType)10;
		foreach (SyveFen.Indicators.other.IPanel ipanel in this.GetChartModel().Panels)
		{
			if (ipanel.Id == "chart_panel")
			{
				foreach (IDataSeries dataSeries in ipanel.DataSeries)
				{
					PaintbarsDataSeries paintbarsDataSeries;
					if ((paintbarsDataSeries = (dataSeries as PaintbarsDataSeries)) != null && paintbarsDataSeries.HideChart)
					{
						// This return leaves the whole method, so one hiding paintbars series
						// turns off every chart type.
						return;
					}
				}
			}
		}
		if (this.Parameters.BarsType == BarsType.Bars)
		{
			this.RenderOhlcBars(context, lastBarOnly, drawLastBar);
			return;
		}
		// Cluster mode falls back to plain candles for instruments of this symbol type.
		if (this.Parameters.BarsType == BarsType.Candles || this.Parameters.BarsType == BarsType.HollowCandles || (this.Parameters.BarsType == BarsType.Clusters && this.GetChartModel().Instrument.Type == nonClusterSymbolType))
		{
			this.RenderCandles(context, lastBarOnly, drawLastBar);
			return;
		}
		if (this.Parameters.BarsType == BarsType.Line)
		{
			this.RenderLineChart(context, lastBarOnly, drawLastBar);
			return;
		}
		if (this.Parameters.BarsType == BarsType.Mountain)
		{
			this.RenderMountainChart(context, lastBarOnly, drawLastBar);
			return;
		}
		if (this.Parameters.BarsType == BarsType.Clusters)
		{
			this.RenderClusters(context, lastBarOnly, drawLastBar, this.GetCoordinates(), (int)this.Parameters.RowsHeight, this.Parameters.BarsWidth, this.Parameters.FirstVisibleBar, this.Parameters.LastVisibleBar, this.Parameters.HigherPrice, this.Parameters.LowerPrice, false);
		}
	}

	/// <summary>
	/// Bars are walked from the last visible bar leftwards. The offset from the right edge (0 =
	/// last visible bar) gives the X position, not the candle index.
	/// </summary>
	private void RenderOhlcBars(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		int num = 0;
		for (int i = this.Parameters.LastVisibleBar; i >= this.Parameters.FirstVisibleBar; i--)
		{
			// In the last-bar pass only offset 0 is drawn.
			if (lastBarOnly && num > 0)
			{
				break;
			}
			// Offset 0 is skipped in the full pass unless drawLastBar is set, so the newest bar is
			// not drawn twice.
			if (lastBarOnly || drawLastBar || num >= 1)
			{
				Candle candle = this.GetChartModel().Candles[i];
				int bar = this.GetCoordinates().GetXByBarNumber(num);
				// Candles for which IsWithinSession returns true are skipped.
				if (!this.IsWithinSession(candle.BeginTime))
				{
					int num2 = this.GetCoordinates().GetMiddleOfBody(bar);
					RenderPen renderPen = this.GetColorSettings().DojiBarPen;
					if (candle.Close > candle.Open)
					{
						renderPen = this.GetColorSettings().UpBarPen;
					}
					if (candle.Close < candle.Open)
					{
						renderPen = this.GetColorSettings().DownBarPen;
					}
					// A paint-bar colour overrides the up, down or doji pen.
					Color? color = this.GetPaintbarColor(i);
					if (color != null)
					{
						renderPen = new RenderPen(color.Value, (float)this.GetColorSettings().BarsWidth);
					}
					int num3 = this.GetColorSettings().BarsWidth / 2;
					int yByPrice = this.GetCoordinates().GetYByPrice(candle.Open, false);
					int yByPrice2 = this.GetCoordinates().GetYByPrice(candle.Close, false);
					// The wick is drawn only when the bar has a range; a zero-length line is
					// skipped.
					bool flag = candle.Low != candle.High;
					if (flag)
					{
						context.DrawLine(renderPen, num2, this.GetCoordinates().GetYByPrice(candle.Low, false), num2, this.GetCoordinates().GetYByPrice(candle.High, false));
					}
					// Open and close ticks need a bar wider than 2 px.
					if (this.Parameters.BarsWidth > new decimal(2))
					{
						if (this.GetColorSettings().ShowOpenOfBar)
						{
							context.DrawLine(renderPen, num2 - (int)(this.Parameters.BarsWidth / new decimal(2)), yByPrice, num2 + num3, yByPrice);
						}
						if (this.GetColorSettings().ShowCloseOfBar)
						{
							context.DrawLine(renderPen, num2 + (int)(this.Parameters.BarsWidth / new decimal(2)) - 1 + num3, yByPrice2, num2 - num3, yByPrice2);
						}
					}
					else if (!flag && (this.GetColorSettings().ShowOpenOfBar || this.GetColorSettings().ShowCloseOfBar))
					{
						context.DrawLine(renderPen, num2 - (int)(this.Parameters.BarsWidth / new decimal(2)), yByPrice2, num2 + (int)(this.Parameters.BarsWidth / new decimal(2)) - 1 + num3, yByPrice2);
					}
				}
			}
			num++;
		}
	}

	/// <summary>
	/// Same walk as RenderOhlcBars. Up, down and doji candles get their own colours, and hollow
	/// candles keep a transparent body.
	/// </summary>
	private void RenderCandles(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		int num = 0;
		for (int i = this.Parameters.LastVisibleBar; i >= this.Parameters.FirstVisibleBar; i--)
		{
			if (lastBarOnly && num > 0)
			{
				break;
			}
			if (lastBarOnly || drawLastBar || num >= 1)
			{
				Candle candle = this.GetChartModel().Candles[i];
				int bar = this.GetCoordinates().GetXByBarNumber(num);
				int close = candle.Close;
				int open = candle.Open;
				if (!this.IsWithinSession(candle.BeginTime))
				{
					int num2 = this.GetCoordinates().GetMiddleOfBody(bar);
					bool flag2 = true;
					Color color = this.GetColorSettings().BuyColorBrush;
					RenderPen renderPen = this.GetColorSettings().CandleBorderPen;
					if (close < open)
					{
						color = this.GetColorSettings().SellColorBrush;
						if (this.GetColorSettings().CandleBorderColorAsBody)
						{
							renderPen = this.GetColorSettings().DownCandleBorderPen;
						}
					}
					else if (close == open)
					{
						color = this.GetColorSettings().CandleBorderPen.Color;
					}
					else if (this.GetColorSettings().CandleBorderColorAsBody)
					{
						renderPen = this.GetColorSettings().UpCandleBorderPen;
					}
					if (this.Parameters.BarsType == BarsType.HollowCandles)
					{
						color = Color.Transparent;
					}
					Color? color2 = this.GetPaintbarColor(i);
					if (color2 != null)
					{
						color = color2.Value;
						// A fully transparent paint-bar colour hides the candle completely, wick
						// included.
						if (color2.Value.A == 0)
						{
							flag2 = false;
						}
					}
					// num3 and num4 are the body's top and bottom prices. num5 is the body height
					// in pixels.
					int num3 = Math.Max(open, close);
					int num4 = Math.Min(open, close);
					int num5 = Math.Abs(this.GetCoordinates().GetYByPrice(close, false) - this.GetCoordinates().GetYByPrice(open, false));
					bool flag = candle.High != candle.Low;
					if (flag2)
					{
						if (this.Parameters.BarsWidth > new decimal(2))
						{
							if (this.Parameters.BarsType == BarsType.Candles)
							{
								context.DrawLine(renderPen, num2, this.GetCoordinates().GetYByPrice(candle.High, false), num2, this.GetCoordinates().GetYByPrice(candle.Low, false));
							}
							else
							{
								context.DrawLine(renderPen, num2, this.GetCoordinates().GetYByPrice(candle.High, false), num2, this.GetCoordinates().GetYByPrice(num3, false));
								context.DrawLine(renderPen, num2, this.GetCoordinates().GetYByPrice(candle.Low, false), num2, this.GetCoordinates().GetYByPrice(num4, false));
							}
						}
						else if (flag)
						{
							context.DrawLine(renderPen, num2, this.GetCoordinates().GetYByPrice(candle.High, false), num2, this.GetCoordinates().GetYByPrice(candle.Low, false));
						}
						// A zero-height body becomes a horizontal line at least 2 px long. For
						// example, bar=100 and width 1 give a line from 101 to max(100, 102) =
						// 102.
						if (num5 == 0)
						{
							int yByPrice = this.GetCoordinates().GetYByPrice(num3, false);
							int num6 = bar + 1;
							int num7 = (int)Math.Max((decimal)bar + this.Parameters.BarsWidth - decimal.One, (decimal)(num6 + 1));
							context.DrawLine(renderPen, num6, yByPrice, num7, yByPrice);
						}
						else
						{
							Rectangle rectangle = new Rectangle(new Point(bar, this.GetCoordinates().GetYByPrice(num3, false)), new Size((int)this.Parameters.BarsWidth, num5));
							if (this.Parameters.BarsType == BarsType.Candles)
							{
								// Filled candles narrower than 2 px get no body, only the wick.
								if (this.Parameters.BarsWidth >= new decimal(2))
								{
									this.FillRegion(context, color, rectangle);
									if (this.GetColorSettings().DrawCandleBorder)
									{
										context.DrawRectangle(renderPen, rectangle);
									}
								}
							}
							else
							{
								this.FillRegion(context, color, rectangle);
								context.DrawRectangle(renderPen, rectangle);
							}
						}
					}
				}
			}
			num++;
		}
	}

	/// <summary>
	/// Joins bar closes into a polyline, newest point first.
	/// </summary>
	private void RenderLineChart(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		LineCache lineCache = new LineCache();
		int num2 = 0;
		for (int i = this.Parameters.LastVisibleBar; i >= this.Parameters.FirstVisibleBar; i--)
		{
			// The last-bar pass keeps offsets 0 and 1, which is the segment from the previous
			// close to the newest close.
			if (lastBarOnly && num2 > 1)
			{
				break;
			}
			if (lastBarOnly || drawLastBar || num2 >= 1)
			{
				Candle candle = this.GetChartModel().Candles[i];
				if (!this.IsWithinSession(candle.BeginTime))
				{
					int xByBarNumber = this.GetCoordinates().GetXByBarNumber(num2);
					int yByPrice = this.GetCoordinates().GetYByPrice(candle.Close, false, false);
					lineCache.AddPoint(xByBarNumber, yByPrice);
				}
			}
			num2++;
		}
		List<Point> points = lineCache.GetPoints();
		// In the last-bar pass the stored point is added to the end of the line.
		if (lastBarOnly && this.mouseLocation.X != -1)
		{
			points.Add(this.mouseLocation);
		}
		Point[] array = points.ToArray();
		if (array.Length > 1)
		{
			if (!lastBarOnly)
			{
				// The full pass stores the first (rightmost) point in mouseLocation, for use by
				// the next last-bar pass.
				this.mouseLocation = Enumerable.First<Point>(array);
			}
			context.DrawLines(this.GetColorSettings().ChartLinePen.RenderObject, array);
		}
	}

	private void RenderMountainChart(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		// The mountain is redrawn as a whole, so the last-bar pass draws it only when drawLastBar
		// is set.
		if (lastBarOnly && !drawLastBar)
		{
			return;
		}
		LineCache lineCache = new LineCache();
		int num = 0;
		for (int i = this.Parameters.LastVisibleBar; i >= this.Parameters.FirstVisibleBar; i--)
		{
			Candle candle = this.GetChartModel().Candles[i];
			if (!this.IsWithinSession(candle.BeginTime))
			{
				int xByBarNumber = this.GetCoordinates().GetXByBarNumber(num);
				int yByPrice = this.GetCoordinates().GetYByPrice(candle.Close, false, false);
				lineCache.AddPoint(xByBarNumber, yByPrice);
			}
			num++;
		}
		List<Point> points = lineCache.GetPoints();
		Point[] array = points.ToArray();
		if (array.Length > 1)
		{
			Point first = Enumerable.First<Point>(array);
			Point last = array.Last<Point>();
			// Dropping both ends to the chart-area height closes the polygon along the bottom
			// edge.
			points.Add(new Point(last.X, this.GetCoordinates().ChartArea.Height));
			points.Insert(0, new Point(first.X, this.GetCoordinates().ChartArea.Height));
			if (this.GetColorSettings().MountainBrushSettings.UseEndColor)
			{
				context.FillPolygon(this.GetColorSettings().MountainBrushSettings.StartColor.To(), this.GetColorSettings().MountainBrushSettings.EndColor.To(), points.ToArray(), true);
			}
			else
			{
				context.FillPolygon(this.GetColorSettings().MountainBrushSettings.StartColor.To(), points.ToArray());
			}
			context.DrawLines(this.GetColorSettings().MountainLinePen.RenderObject, array);
		}
	}

	/// <summary>
	/// Draws a magnified cluster loupe next to the cursor and marks the area it shows on the chart.
	/// </summary>
	private void RenderClusterZoom(RenderContext context)
	{
		if (!this.Parameters.ClustersZoomMode)
		{
			return;
		}
		// Rows are at least 15 px and bars at least 80 px. The loupe is five bars wide by 300 px
		// tall, so a width of 80 gives 400×300.
		int num = (int)Math.Max(this.Parameters.RowsHeight, 15.0);
		int bars = (int)Math.Max(this.Parameters.BarsWidth, new decimal(80));
		Size zoomSize = new Size(bars * 5, 300);
		int by = this.Parameters.CurrentBarBelowMouse;
		// Candles are locked for the whole drawing, so the set cannot change while bars are read
		// by index.
		object syncRoot = this.GetChartModel().Candles.SyncRoot;
		bool flag = false;
		try
		{
			Monitor.Enter(syncRoot, ref flag);
			if (this.Parameters.CurrentPriceBelowMouse != 0 && !this.GetCoordinates().IsMouseLeave && this.GetChartModel().Candles.HasCandles)
			{
				decimal num3 = this.GetCoordinates().GetYByPrice(this.Parameters.CurrentPriceBelowMouse, true);
				decimal num4 = this.GetCoordinates().GetYByPrice(this.Parameters.CurrentPriceBelowMouse - 1, true);
				decimal num5;
				// num5 is the cursor's fractional position inside its price row. It is set to zero
				// when neighbouring prices map to the same Y, which avoids dividing by zero.
				if (num4 == num3)
				{
					num5 = decimal.Zero;
				}
				else
				{
					Point mousePointerLocation = this.Parameters.LastMousePosition;
					num5 = ((decimal)mousePointerLocation.Y - num3) / (num4 - num3);
				}
				decimal num6 = (decimal)this.GetCoordinates().GetXByBar(by, true);
				Point mousePosition = this.Parameters.LastMousePosition;
				int num2 = mousePosition.X + 50;
				// The loupe sits 50 px right of the cursor, or 50 px left of it when it would run
				// past the container.
				if (num2 + zoomSize.Width > this.GetCoordinates().ChartContainer.Region.Width)
				{
					num2 = mousePosition.X - 50 - zoomSize.Width;
				}
				// Centres the loupe on the cursor vertically, but never above Y=1.
				int num7 = Math.Max(1, mousePosition.Y - zoomSize.Height / 2);
				Rectangle loopArea = new Rectangle(num2, num7, zoomSize.Width, zoomSize.Height);
				Point mousePointerLocation2 = this.Parameters.LastMousePosition;
				// The cursor's offset from the hovered bar's X, measured in bar widths.
				decimal firstBarOffset = ((decimal)mousePointerLocation2.X - num6) / this.Parameters.BarsWidth;
				ClusterCoordinates coordinates = new ClusterCoordinates(loopArea, mousePosition, bars, num, by, this.Parameters.CurrentPriceBelowMouse, num5, firstBarOffset);
				int num8 = coordinates.LastVisibleBarNumber - coordinates.FirstVisibleBarNumber;
				int num9 = loopArea.Height / num;
				// Half-width and half-height of the chart area the loupe shows, used for the
				// outline around the cursor.
				int num10 = (int)((decimal)(num8 + 1) * (this.GetCoordinates().BarsWidth + this.Parameters.SpacingBetweenBars) / new decimal(2));
				int num11 = (int)(num9 * this.Parameters.RowsHeight / 2.0);
				mousePointerLocation2 = this.Parameters.LastMousePosition;
				int num12 = mousePointerLocation2.X - num10;
				mousePointerLocation2 = this.Parameters.LastMousePosition;
				Rectangle rectangle = new Rectangle(num12, mousePointerLocation2.Y - num11, num10 * 2, num11 * 2);
				context.DrawRectangle(this.GetColorSettings().CrosshairPen.RenderObject, rectangle);
				// Since bars is at least 80, the loupe is filled only while the chart bar width is
				// 100 or less.
				if (bars <= 100)
				{
					if (this.GetColorSettings().BackgroundBrushSettings.UseEndColor)
					{
						context.FillRectangle(this.GetColorSettings().BackgroundBrushSettings.EndColor.To(), this.GetColorSettings().BackgroundBrushSettings.StartColor.To(), loopArea, true);
					}
					else
					{
						context.FillRectangle(this.GetColorSettings().BackgroundBrushSettings.StartColor.To(), loopArea);
					}
					// The border uses the inverted background colour, so it stands out against it.
					RenderPen renderPen = new RenderPen(ChartRenderExtensions.InvertColor(this.GetColorSettings().BackgroundBrushSettings.StartColor.Convert()), 2f);
					context.DrawRectangle(renderPen, loopArea);
					Rectangle clipBounds = context.ClipBounds;
					context.SetClip(loopArea);
					try
					{
						// The visible range is clamped to the chart's last visible bar, the last
						// candle and index 0 before candles are read.
						if (coordinates.LastVisibleBarNumber > this.Parameters.LastVisibleBar)
						{
							coordinates.SetLastVisibleBarNumber(this.Parameters.LastVisibleBar);
						}
						if (coordinates.LastVisibleBarNumber > this.GetChartModel().Candles.Count - 1)
						{
							coordinates.SetLastVisibleBarNumber(this.GetChartModel().Candles.Count - 1);
						}
						coordinates.SetFirstVisibleBarNumber(Math.Max(0, coordinates.FirstVisibleBarNumber));
						// absoluteBarNumbers is true here, so the loupe positions bars by candle
						// index.
						this.RenderClusters(context, false, true, coordinates, num, (decimal)bars, coordinates.FirstVisibleBarNumber, coordinates.LastVisibleBarNumber, coordinates.GetMaxPriceLevel(), coordinates.GetMinPriceLevel(), true);
						int xbyBarNumber = coordinates.GetXByBarNumber(by);
						int xbyBarNumber2 = coordinates.GetXByBarNumber(by + 1);
						// Shades the bars on either side of the hovered one and draws an arrow
						// pointing at it at the cursor's height.
						Color transparency = renderPen.Color.SetTransparency(8);
						Rectangle rectangle2 = new Rectangle(loopArea.X, loopArea.Y, xbyBarNumber - loopArea.X, loopArea.Height);
						context.FillRectangle(transparency, rectangle2);
						Rectangle rectangle3 = new Rectangle(xbyBarNumber2, loopArea.Y, loopArea.X + loopArea.Width - xbyBarNumber2, loopArea.Height);
						context.FillRectangle(transparency, rectangle3);
						int num13 = 10;
						int y = mousePosition.Y;
						Point[] array = new Point[]
						{
							new Point(xbyBarNumber, y),
							new Point(xbyBarNumber - num13, y - num13),
							new Point(xbyBarNumber - num13, y + num13)
						};
						context.FillPolygon(renderPen.Color, array);
					}
					finally
					{
						// Restores the caller's clip rather than clearing it.
						context.SetClip(clipBounds);
					}
				}
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	/// <summary>
	/// Draws footprint clusters for bars firstBar..lastBar, with any price selections from overlay
	/// panels.
	/// </summary>
	private void RenderClusters(RenderContext context, bool lastBarOnly, bool drawLastBar, SyveFen.Chartingg.IClustersCoordinate coordinates, int rowHeight, decimal barWidth, int firstBar, int lastBar, int highPrice, int lowPrice, bool absoluteBarNumbers)
	{
		List<PriceSelectionDataSeries> list = new List<PriceSelectionDataSeries>();
		List<SyveFen.Indicators.other.IPanel> list2 = this.GetChartModel().Panels;
		bool flag = false;
		try
		{
			// The panel list is locked, and each overlay panel is locked in turn while its
			// price-selection series are copied.
			Monitor.Enter(list2, ref flag);
			foreach (SyveFen.Indicators.other.IPanel ipanel in this.GetChartModel().Panels.Where(ChartRenderer.PanelFilters.Instance.IsOverlayPanel))
			{
				object syncRoot = ipanel.SyncRoot;
				bool flag2 = false;
				try
				{
					Monitor.Enter(syncRoot, ref flag2);
					list.AddRange(ipanel.DataSeries.OfType<PriceSelectionDataSeries>());
				}
				finally
				{
					if (flag2)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
		}
		finally
		{
			if (flag)
			{
				Monitor.Exit(list2);
			}
		}
		// Row height is at least 1 px.
		int num = Convert.ToInt32(rowHeight);
		if (num < 1)
		{
			num = 1;
		}
		// A fully transparent cluster background falls back to the chart background's start
		// colour.
		Color color = (this.GetClusterSettings().ClusterBGCl.A == 0) ? this.GetColorSettings().BackgroundBrushSettings.StartColor.To() : this.GetClusterSettings().ClusterBGCl;
		// These are chart-wide maxima. Per-bar proportional mode replaces them for each bar.
		uint num2 = this.GetChartModel().GetMaxTime();
		decimal num3 = this.GetChartModel().GetMaxVolume();
		decimal num4 = this.GetChartModel().GetMaxNegativeDelta();
		decimal num5 = this.GetChartModel().GetMaxPositiveDelta();
		int num6 = this.GetChartModel().GetMaxTicks();
		// Cluster width is 90% of the bar by default (40 → 36). An explicit marker width, or the
		// 5–9, 10–20 and 21–30 width bands, subtract a fixed number of pixels instead.
		int num7 = Convert.ToInt32(barWidth * 0.9m);
		if (this.GetClusterSettings().DirectionMakerWidth != 0)
		{
			num7 = (int)barWidth - this.GetClusterSettings().DirectionMakerWidth;
		}
		else if (barWidth < new decimal(10) && barWidth >= new decimal(5))
		{
			num7 = (int)barWidth - 2;
		}
		else if (barWidth <= new decimal(20) && barWidth >= new decimal(10))
		{
			num7 = (int)barWidth - 3;
		}
		else if (barWidth <= new decimal(30) && barWidth > new decimal(20))
		{
			num7 = (int)barWidth - 4;
		}
		if (!this.GetClusterSettings().ShowDirectionMarker)
		{
			// Without a direction marker the cluster uses the full bar width.
			num7 = (int)barWidth;
		}
		// Width left for the direction marker after 1 px of spacing. For example, 40 − 36 − 1 = 3.
		int num8 = (int)barWidth - num7 - 1;
		bool flag3 = true;
		RenderFont renderFont = this.GetClusterSettings().ClustersFont;
		RenderFont renderFont2 = this.GetClusterSettings().ClustersBoldFont;
		// Text is shown only when rows are at least 6 px, text is on and the cluster is at least
		// the minimum width. AutoSize scales the fonts to the row height.
		if (num < 6)
		{
			flag3 = false;
		}
		else if (this.GetClusterSettings().Showtext && num7 >= this.GetClusterSettings().MinimumClusterWidthToShowText)
		{
			if (this.GetClusterSettings().AutoSize)
			{
				renderFont = ChartRenderExtensions.ScaleFont(this.GetClusterSettings().ClustersFont, num, this.Parameters.DpiY);
				renderFont2 = ChartRenderExtensions.ScaleFont(this.GetClusterSettings().ClustersBoldFont, num, this.Parameters.DpiY);
			}
		}
		else
		{
			flag3 = false;
		}
		int num9 = 0;
		for (int i = lastBar; i >= firstBar; i--)
		{
			if (lastBarOnly && num9 > 0)
			{
				break;
			}
			if (lastBarOnly || drawLastBar || num9 >= 1)
			{
				Candle candle = this.GetChartModel().Candles[i];
				// Zoom coordinates place bars by candle index, and main-chart coordinates by
				// offset from the right edge.
				int num10 = (absoluteBarNumbers ? coordinates.GetXByBarNumber(i) : coordinates.GetXByBarNumber(num9));
				if (!this.IsWithinSession(candle.BeginTime))
				{
					if (this.GetClusterSettings().ProportionalMode == ClusterSettings.ProportionalModes.Bar)
					{
						// Per-bar maxima are clamped to at least 1, so none of them is zero.
						num2 = Math.Max(1U, candle.MaxTimeLevel.Time);
						num3 = Math.Max(decimal.One, candle.MaxVolLevel.Vol);
						num4 = Math.Max(decimal.One, Math.Abs(candle.MaxNegativeDeltaLevel.Delta));
						num5 = Math.Max(decimal.One, Math.Abs(candle.MaxPositiveDeltaLevel.Delta));
						num6 = Math.Max(1, candle.MaxTickLevel.Ticks);
					}
					List<PriceSelectionValue> list3 = new List<PriceSelectionValue>();
					using (List<PriceSelectionDataSeries>.Enumerator enumerator2 = list.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							PriceSelectionDataSeries dataSeries = enumerator2.Current;
							list3.AddRange(dataSeries[i]);
						}
					}
					this.DrawCluster(context, num10, candle, i, num, color, list3, num7, num8, num2, num3, num4, num5, (decimal)num6, renderFont, renderFont2, flag3, coordinates, highPrice, lowPrice);
				}
			}
			num9++;
		}
	}
}
