/*
 * Draws the main chart's price series in one of several styles: OHLC bars, candles, hollow
 * candles, line, mountain or volume clusters. It also draws a magnifying loupe for clusters.
 * RenderBars sets the drawing order around the series, and RenderSeries picks a style from
 * Parameters.BarsType. Each style walks the visible candles from LastVisibleBar back to
 * FirstVisibleBar, with barOffset counting positions from the right edge, and skips candles
 * outside the session. A lastBarOnly pass redraws only the newest position, while drawLastBar
 * decides whether a full pass includes offset 0. The line chart stores a point in the
 * mouseLocation field during a full pass and reads it back during later lastBarOnly passes.
 */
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
	/// Draws in layers: indicator panels first, then panels (full pass only), then the series and
	/// more indicators clipped to the chart area, then unclipped indicators, and panels last.
	/// </summary>
	private void RenderBars(RenderContext context, bool lastBarOnly)
	{
		const DrawingLayouts historicalLayout = DrawingLayouts.Historical;
		const DrawingLayouts finalLayout = DrawingLayouts.Final;
		try
		{
			// With 500 candles and LastVisibleBar 499 this is false, so the full pass leaves
			// offset 0 to the lastBarOnly pass. With LastVisibleBar 480 it is true, and the full
			// pass draws the rightmost visible bar itself.
			bool scrolledBack = this.GetChartModel().Candles.Count - 1 != this.Parameters.LastVisibleBar;
			this.DrawIndicatorPanels(context, true, lastBarOnly, false);
			if (!lastBarOnly)
			{
				this.DrawPanels(context, false, historicalLayout);
			}
			// The clip keeps the series and the next indicator call inside ChartArea.
			context.SetClip(this.GetCoordinates().ChartArea);
			this.RenderSeries(context, lastBarOnly, scrolledBack);
			this.DrawIndicatorPanels(context, true, lastBarOnly, true);
			// The clip is removed so the remaining indicator call and DrawPanels can draw outside
			// the chart area.
			context.ResetClip();
			this.DrawIndicatorPanels(context, false, lastBarOnly, true);
			// An incremental pass uses the Final layout; a full pass reuses the Historical layout.
			this.DrawPanels(context, true, lastBarOnly ? finalLayout : historicalLayout);
		}
		catch (ArgumentOutOfRangeException ex)
		{
			// ArgumentOutOfRangeException is logged only at debug level, while every other
			// exception is logged as an error. In both cases the rest of the frame is not drawn.
			LoggerHelper.LogDebug(this, "OnRender", ex);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, "OnRender", ex, true);
		}
		finally
		{
			// Runs even after an exception, so a clip set before the failure never carries over to
			// later drawing.
			context.ResetClip();
		}
	}

	private void RenderSeries(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		const SymbolType nonClusterSymbolType = SymbolType.Indexes;
		// If the panel with Id "chart_panel" holds a PaintbarsDataSeries with HideChart set, the
		// method returns before any series style is drawn. The return leaves the whole method, not
		// just the loop.
		foreach (SyveFen.Indicators.other.IPanel ipanel in this.GetChartModel().Panels)
		{
			if (ipanel.Id == "chart_panel")
			{
				foreach (IDataSeries dataSeries in ipanel.DataSeries)
				{
					PaintbarsDataSeries paintbarsDataSeries;
					if ((paintbarsDataSeries = (dataSeries as PaintbarsDataSeries)) != null && paintbarsDataSeries.HideChart)
					{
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
		// Clusters on an instrument of type SymbolType.Indexes are drawn as candles. The Clusters
		// branch below is therefore reached only for other instrument types.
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
			// Uses the chart's own coordinates, with RowsHeight truncated to int. Passing false
			// for absoluteBarNumbers makes X come from barOffset rather than from the bar index.
			this.RenderClusters(context, lastBarOnly, drawLastBar, this.GetCoordinates(), (int)this.Parameters.RowsHeight, this.Parameters.BarsWidth, this.Parameters.FirstVisibleBar, this.Parameters.LastVisibleBar, this.Parameters.HigherPrice, this.Parameters.LowerPrice, false);
		}
	}

	private void RenderOhlcBars(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		int barOffset = 0;
		// Walks from the newest visible candle to the oldest; barOffset 0 is the rightmost bar
		// position.
		for (int i = this.Parameters.LastVisibleBar; i >= this.Parameters.FirstVisibleBar; i--)
		{
			// In a lastBarOnly pass only offset 0 is handled; the loop then stops.
			if (lastBarOnly && barOffset > 0)
			{
				break;
			}
			// Offset 0 is drawn only in a lastBarOnly pass or when drawLastBar is set; every older
			// offset is always drawn.
			if (lastBarOnly || drawLastBar || barOffset >= 1)
			{
				Candle candle = this.GetChartModel().Candles[i];
				int bar = this.GetCoordinates().GetXByBarNumber(barOffset);
				// Candles for which IsOutsideSession returns true are skipped.
				if (!this.IsOutsideSession(candle.BeginTime))
				{
					int middleX = this.GetCoordinates().GetMiddleOfBody(bar);
					// Starts with the doji pen, then switches to the up or down pen by comparing
					// close and open. A paintbar colour overrides all three, using
					// ColorSettings.BarsWidth as the pen width.
					RenderPen renderPen = this.GetColorSettings().DojiBarPen;
					if (candle.Close > candle.Open)
					{
						renderPen = this.GetColorSettings().UpBarPen;
					}
					if (candle.Close < candle.Open)
					{
						renderPen = this.GetColorSettings().DownBarPen;
					}
					Color? color = this.GetPaintbarColor(i);
					if (color != null)
					{
						renderPen = new RenderPen(color.Value, (float)this.GetColorSettings().BarsWidth);
					}
					// Half the pen width from ColorSettings, which is a different value from
					// Parameters.BarsWidth, the bar's horizontal width. For example, pen width 3
					// gives 1.
					int halfPenWidth = this.GetColorSettings().BarsWidth / 2;
					int openY = this.GetCoordinates().GetYByPrice(candle.Open, false);
					int closeY = this.GetCoordinates().GetYByPrice(candle.Close, false);
					bool hasRange = candle.Low != candle.High;
					// The high-low line is skipped when High equals Low, since it would have zero
					// length.
					if (hasRange)
					{
						context.DrawLine(renderPen, middleX, this.GetCoordinates().GetYByPrice(candle.Low, false), middleX, this.GetCoordinates().GetYByPrice(candle.High, false));
					}
					// Ticks are drawn only for bars wider than 2. With BarsWidth 9, middleX 100
					// and halfPenWidth 1, the open tick runs from X 96 to 101 and the close tick
					// from 104 to 99.
					if (this.Parameters.BarsWidth > new decimal(2))
					{
						if (this.GetColorSettings().ShowOpenOfBar)
						{
							context.DrawLine(renderPen, middleX - (int)(this.Parameters.BarsWidth / new decimal(2)), openY, middleX + halfPenWidth, openY);
						}
						if (this.GetColorSettings().ShowCloseOfBar)
						{
							context.DrawLine(renderPen, middleX + (int)(this.Parameters.BarsWidth / new decimal(2)) - 1 + halfPenWidth, closeY, middleX - halfPenWidth, closeY);
						}
					}
					else if (!hasRange && (this.GetColorSettings().ShowOpenOfBar || this.GetColorSettings().ShowCloseOfBar))
					{
						// A narrow bar with no range gets one horizontal line at the close, so it
						// stays visible when either tick option is on.
						context.DrawLine(renderPen, middleX - (int)(this.Parameters.BarsWidth / new decimal(2)), closeY, middleX + (int)(this.Parameters.BarsWidth / new decimal(2)) - 1 + halfPenWidth, closeY);
					}
				}
			}
			barOffset++;
		}
	}

	private void RenderCandles(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		int barOffset = 0;
		for (int i = this.Parameters.LastVisibleBar; i >= this.Parameters.FirstVisibleBar; i--)
		{
			if (lastBarOnly && barOffset > 0)
			{
				break;
			}
			if (lastBarOnly || drawLastBar || barOffset >= 1)
			{
				Candle candle = this.GetChartModel().Candles[i];
				int bar = this.GetCoordinates().GetXByBarNumber(barOffset);
				int close = candle.Close;
				int open = candle.Open;
				if (!this.IsOutsideSession(candle.BeginTime))
				{
					int middleX = this.GetCoordinates().GetMiddleOfBody(bar);
					bool drawCandle = true;
					// Up candles use the buy colour, down candles the sell colour, and equal open
					// and close use the border pen's colour. CandleBorderColorAsBody swaps in the
					// up or down border pen.
					Color bodyColor = this.GetColorSettings().BuyColorBrush;
					RenderPen renderPen = this.GetColorSettings().CandleBorderPen;
					if (close < open)
					{
						bodyColor = this.GetColorSettings().SellColorBrush;
						if (this.GetColorSettings().CandleBorderColorAsBody)
						{
							renderPen = this.GetColorSettings().DownCandleBorderPen;
						}
					}
					else if (close == open)
					{
						bodyColor = this.GetColorSettings().CandleBorderPen.Color;
					}
					else if (this.GetColorSettings().CandleBorderColorAsBody)
					{
						renderPen = this.GetColorSettings().UpCandleBorderPen;
					}
					if (this.Parameters.BarsType == BarsType.HollowCandles)
					{
						// Hollow bodies become transparent, but a paintbar colour set just below
						// still overrides this.
						bodyColor = Color.Transparent;
					}
					Color? paintbarColor = this.GetPaintbarColor(i);
					if (paintbarColor != null)
					{
						bodyColor = paintbarColor.Value;
						// A paintbar colour with alpha 0 hides the whole candle, wick included.
						if (paintbarColor.Value.A == 0)
						{
							drawCandle = false;
						}
					}
					// bodyTopPrice and bodyBottomPrice are the body's top and bottom prices. bodyHeight is the body height
					// in pixels.
					int bodyTopPrice = Math.Max(open, close);
					int bodyBottomPrice = Math.Min(open, close);
					// Pixel height of the body. Zero means open and close map to the same Y, and
					// the body is then drawn as a line.
					int bodyHeight = Math.Abs(this.GetCoordinates().GetYByPrice(close, false) - this.GetCoordinates().GetYByPrice(open, false));
					bool hasRange = candle.High != candle.Low;
					if (drawCandle)
					{
						// Wide plain candles draw one full wick behind the body. Hollow candles
						// draw two segments that stop at the body edges, so no wick shows through
						// the transparent body. Narrow bars draw a full wick only when there is a
						// range.
						if (this.Parameters.BarsWidth > new decimal(2))
						{
							if (this.Parameters.BarsType == BarsType.Candles)
							{
								context.DrawLine(renderPen, middleX, this.GetCoordinates().GetYByPrice(candle.High, false), middleX, this.GetCoordinates().GetYByPrice(candle.Low, false));
							}
							else
							{
								context.DrawLine(renderPen, middleX, this.GetCoordinates().GetYByPrice(candle.High, false), middleX, this.GetCoordinates().GetYByPrice(bodyTopPrice, false));
								context.DrawLine(renderPen, middleX, this.GetCoordinates().GetYByPrice(candle.Low, false), middleX, this.GetCoordinates().GetYByPrice(bodyBottomPrice, false));
							}
						}
						else if (hasRange)
						{
							context.DrawLine(renderPen, middleX, this.GetCoordinates().GetYByPrice(candle.High, false), middleX, this.GetCoordinates().GetYByPrice(candle.Low, false));
						}
						if (bodyHeight == 0)
						{
							int bodyY = this.GetCoordinates().GetYByPrice(bodyTopPrice, false);
							int lineStart = bar + 1;
							// The line is at least 2 px long. For example, bar 40 with width 7
							// runs from 41 to 46, and width 1 runs from 41 to 42.
							int lineEnd = (int)Math.Max((decimal)bar + this.Parameters.BarsWidth - decimal.One, (decimal)(lineStart + 1));
							context.DrawLine(renderPen, lineStart, bodyY, lineEnd, bodyY);
						}
						else
						{
							// The body rectangle starts at the bar's left X and the Y of the
							// higher price, with BarsWidth truncated to int.
							Rectangle rectangle = new Rectangle(new Point(bar, this.GetCoordinates().GetYByPrice(bodyTopPrice, false)), new Size((int)this.Parameters.BarsWidth, bodyHeight));
							if (this.Parameters.BarsType == BarsType.Candles)
							{
								// Plain candles narrower than 2 get no body fill; hollow candles
								// are always filled and outlined.
								if (this.Parameters.BarsWidth >= new decimal(2))
								{
									this.FillRegion(context, bodyColor, rectangle);
									if (this.GetColorSettings().DrawCandleBorder)
									{
										context.DrawRectangle(renderPen, rectangle);
									}
								}
							}
							else
							{
								this.FillRegion(context, bodyColor, rectangle);
								context.DrawRectangle(renderPen, rectangle);
							}
						}
					}
				}
			}
			barOffset++;
		}
	}

	private void RenderLineChart(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		LineCache lineCache = new LineCache();
		int barOffset = 0;
		for (int i = this.Parameters.LastVisibleBar; i >= this.Parameters.FirstVisibleBar; i--)
		{
			// A lastBarOnly pass takes offsets 0 and 1, so it redraws the segment between the two
			// newest bars.
			if (lastBarOnly && barOffset > 1)
			{
				break;
			}
			if (lastBarOnly || drawLastBar || barOffset >= 1)
			{
				Candle candle = this.GetChartModel().Candles[i];
				if (!this.IsOutsideSession(candle.BeginTime))
				{
					int xByBarNumber = this.GetCoordinates().GetXByBarNumber(barOffset);
					int yByPrice = this.GetCoordinates().GetYByPrice(candle.Close, false, false);
					lineCache.AddPoint(xByBarNumber, yByPrice);
				}
			}
			barOffset++;
		}
		List<Point> points = lineCache.GetPoints();
		// In a lastBarOnly pass, the point stored by the last full pass is appended when its X is
		// not -1, so the redrawn segment joins the existing line.
		if (lastBarOnly && this.mouseLocation.X != -1)
		{
			points.Add(this.mouseLocation);
		}
		Point[] linePoints = points.ToArray();
		// With fewer than two points nothing is drawn and mouseLocation keeps its previous value.
		if (linePoints.Length > 1)
		{
			if (!lastBarOnly)
			{
				// Stores the newest point drawn in this full pass, which is offset 0 or offset 1
				// depending on drawLastBar.
				this.mouseLocation = Enumerable.First<Point>(linePoints);
			}
			context.DrawLines(this.GetColorSettings().ChartLinePen.RenderObject, linePoints);
		}
	}

	private void RenderMountainChart(RenderContext context, bool lastBarOnly, bool drawLastBar)
	{
		// A lastBarOnly pass redraws the whole mountain only when drawLastBar is set. Unlike the
		// other styles, every visible offset, including 0, is drawn here.
		if (lastBarOnly && !drawLastBar)
		{
			return;
		}
		LineCache lineCache = new LineCache();
		int barOffset = 0;
		for (int i = this.Parameters.LastVisibleBar; i >= this.Parameters.FirstVisibleBar; i--)
		{
			Candle candle = this.GetChartModel().Candles[i];
			if (!this.IsOutsideSession(candle.BeginTime))
			{
				int xByBarNumber = this.GetCoordinates().GetXByBarNumber(barOffset);
				int yByPrice = this.GetCoordinates().GetYByPrice(candle.Close, false, false);
				lineCache.AddPoint(xByBarNumber, yByPrice);
			}
			barOffset++;
		}
		List<Point> points = lineCache.GetPoints();
		Point[] linePoints = points.ToArray();
		if (linePoints.Length > 1)
		{
			Point first = Enumerable.First<Point>(linePoints);
			Point last = linePoints.Last<Point>();
			// The polygon is closed down to ChartArea.Height under the last and first points, so
			// the fill spans from the line to the bottom. The outline uses linePoints, which does
			// not contain these two base points.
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
			context.DrawLines(this.GetColorSettings().MountainLinePen.RenderObject, linePoints);
		}
	}

	private void RenderClusterZoom(RenderContext context)
	{
		if (!this.Parameters.ClustersZoomMode)
		{
			return;
		}
		// Row height is at least 15 and bar width at least 80, so the loupe is five bars wide (at
		// least 400 px) and 300 px high.
		int rowHeight = (int)Math.Max(this.Parameters.RowsHeight, 15.0);
		int barWidth = (int)Math.Max(this.Parameters.BarsWidth, new decimal(80));
		Size zoomSize = new Size(barWidth * 5, 300);
		int hoveredBar = this.Parameters.CurrentBarBelowMouse;
		object syncRoot = this.GetChartModel().Candles.SyncRoot;
		bool lockTaken = false;
		try
		{
			// The candle list's lock is held for the whole loupe drawing. It is released in the
			// finally block only if it was actually taken.
			Monitor.Enter(syncRoot, ref lockTaken);
			// The loupe is drawn only when there is a non-zero price under the mouse, the mouse is
			// inside the chart and candles exist.
			if (this.Parameters.CurrentPriceBelowMouse != 0 && !this.GetCoordinates().IsMouseLeave && this.GetChartModel().Candles.HasCandles)
			{
				decimal priceY = this.GetCoordinates().GetYByPrice(this.Parameters.CurrentPriceBelowMouse, true);
				decimal nextPriceY = this.GetCoordinates().GetYByPrice(this.Parameters.CurrentPriceBelowMouse - 1, true);
				decimal rowFraction;
				// rowFraction is the cursor's fractional position inside its price row. It is set to zero
				// when neighbouring prices map to the same Y, which avoids dividing by zero.
				if (nextPriceY == priceY)
				{
					rowFraction = decimal.Zero;
				}
				else
				{
					Point mousePointerLocation = this.Parameters.LastMousePosition;
					// For example, priceY 200, nextPriceY 210 and mouse Y 203 give 0.3.
					rowFraction = ((decimal)mousePointerLocation.Y - priceY) / (nextPriceY - priceY);
				}
				decimal hoveredBarChartX = (decimal)this.GetCoordinates().GetXByBar(hoveredBar, true);
				Point mousePosition = this.Parameters.LastMousePosition;
				// The loupe is placed 50 px right of the cursor, or 50 px left of it when it would
				// pass the container width. With X 900, a 1000 px container and a 400 px loupe,
				// zoomX becomes 450. Y is centred on the cursor but never above 1.
				int zoomX = mousePosition.X + 50;
				if (zoomX + zoomSize.Width > this.GetCoordinates().ChartContainer.Region.Width)
				{
					zoomX = mousePosition.X - 50 - zoomSize.Width;
				}
				int zoomY = Math.Max(1, mousePosition.Y - zoomSize.Height / 2);
				Rectangle loupeArea = new Rectangle(zoomX, zoomY, zoomSize.Width, zoomSize.Height);
				Point mousePointer = this.Parameters.LastMousePosition;
				// How far the cursor sits past the hovered bar's X, measured in bar widths.
				decimal firstBarOffset = ((decimal)mousePointer.X - hoveredBarChartX) / this.Parameters.BarsWidth;
				ClusterCoordinates coordinates = new ClusterCoordinates(loupeArea, mousePosition, barWidth, rowHeight, hoveredBar, this.Parameters.CurrentPriceBelowMouse, rowFraction, firstBarOffset);
				int visibleBarSpan = coordinates.LastVisibleBarNumber - coordinates.FirstVisibleBarNumber;
				int visibleRows = loupeArea.Height / rowHeight;
				// The outline on the main chart marks the area the loupe shows. It is the loupe's
				// bar span times chart bar width plus spacing, by its row count times chart row
				// height, centred on the cursor.
				int halfOutlineWidth = (int)((decimal)(visibleBarSpan + 1) * (this.GetCoordinates().BarsWidth + this.Parameters.SpacingBetweenBars) / new decimal(2));
				int halfOutlineHeight = (int)(visibleRows * this.Parameters.RowsHeight / 2.0);
				mousePointer = this.Parameters.LastMousePosition;
				int outlineX = mousePointer.X - halfOutlineWidth;
				mousePointer = this.Parameters.LastMousePosition;
				Rectangle outlineRect = new Rectangle(outlineX, mousePointer.Y - halfOutlineHeight, halfOutlineWidth * 2, halfOutlineHeight * 2);
				context.DrawRectangle(this.GetColorSettings().CrosshairPen.RenderObject, outlineRect);
				// Since barWidth is at least 80, the loupe is filled only while the chart bar width is
				// 100 or less.
				if (barWidth <= 100)
				{
					if (this.GetColorSettings().BackgroundBrushSettings.UseEndColor)
					{
						context.FillRectangle(this.GetColorSettings().BackgroundBrushSettings.EndColor.To(), this.GetColorSettings().BackgroundBrushSettings.StartColor.To(), loupeArea, true);
					}
					else
					{
						context.FillRectangle(this.GetColorSettings().BackgroundBrushSettings.StartColor.To(), loupeArea);
					}
					// The loupe border uses the inverted background start colour at 2 px.
					RenderPen renderPen = new RenderPen(ChartRenderExtensions.InvertColor(this.GetColorSettings().BackgroundBrushSettings.StartColor.Convert()), 2f);
					context.DrawRectangle(renderPen, loupeArea);
					// The current clip is saved so the finally block can restore it after drawing
					// inside the loupe.
					Rectangle clipBounds = context.ClipBounds;
					context.SetClip(loupeArea);
					try
					{
						// The loupe's last bar is limited to the chart's last visible bar and the
						// last candle, and its first bar to at least 0.
						if (coordinates.LastVisibleBarNumber > this.Parameters.LastVisibleBar)
						{
							coordinates.SetLastVisibleBarNumber(this.Parameters.LastVisibleBar);
						}
						if (coordinates.LastVisibleBarNumber > this.GetChartModel().Candles.Count - 1)
						{
							coordinates.SetLastVisibleBarNumber(this.GetChartModel().Candles.Count - 1);
						}
						coordinates.SetFirstVisibleBarNumber(Math.Max(0, coordinates.FirstVisibleBarNumber));
						// Passing lastBarOnly false and drawLastBar true draws every bar in range.
						// Absolute numbering makes X come from the bar index in the loupe's
						// coordinates.
						this.RenderClusters(context, false, true, coordinates, rowHeight, (decimal)barWidth, coordinates.FirstVisibleBarNumber, coordinates.LastVisibleBarNumber, coordinates.GetMaxPriceLevel(), coordinates.GetMinPriceLevel(), true);
						int hoveredBarX = coordinates.GetXByBarNumber(hoveredBar);
						int nextBarX = coordinates.GetXByBarNumber(hoveredBar + 1);
						// The areas left and right of the hovered bar's column are shaded, and a
						// triangle pointing right at the hovered bar's left edge marks the
						// cursor's Y.
						Color transparency = renderPen.Color.SetTransparency(8);
						Rectangle leftShade = new Rectangle(loupeArea.X, loupeArea.Y, hoveredBarX - loupeArea.X, loupeArea.Height);
						context.FillRectangle(transparency, leftShade);
						Rectangle rightShade = new Rectangle(nextBarX, loupeArea.Y, loupeArea.X + loupeArea.Width - nextBarX, loupeArea.Height);
						context.FillRectangle(transparency, rightShade);
						int arrowSize = 10;
						int y = mousePosition.Y;
						Point[] arrowPoints = new Point[]
						{
							new Point(hoveredBarX, y),
							new Point(hoveredBarX - arrowSize, y - arrowSize),
							new Point(hoveredBarX - arrowSize, y + arrowSize)
						};
						context.FillPolygon(renderPen.Color, arrowPoints);
					}
					finally
					{
						context.SetClip(clipBounds);
					}
				}
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(syncRoot);
			}
		}
	}

	private void RenderClusters(RenderContext context, bool lastBarOnly, bool drawLastBar, SyveFen.Chartingg.IClustersCoordinate coordinates, int rowHeight, decimal barWidth, int firstBar, int lastBar, int highPrice, int lowPrice, bool absoluteBarNumbers)
	{
		List<PriceSelectionDataSeries> priceSelections = new List<PriceSelectionDataSeries>();
		List<SyveFen.Indicators.other.IPanel> panels = this.GetChartModel().Panels;
		bool panelsLocked = false;
		try
		{
			// The panel list is locked first, then each overlay panel's SyncRoot in turn, while
			// PriceSelectionDataSeries are collected. All locks are released before any drawing
			// starts.
			Monitor.Enter(panels, ref panelsLocked);
			foreach (SyveFen.Indicators.other.IPanel ipanel in this.GetChartModel().Panels.Where(ChartRenderer.PanelFilters.Instance.IsOverlayPanel))
			{
				object syncRoot = ipanel.SyncRoot;
				bool panelLocked = false;
				try
				{
					Monitor.Enter(syncRoot, ref panelLocked);
					priceSelections.AddRange(ipanel.DataSeries.OfType<PriceSelectionDataSeries>());
				}
				finally
				{
					if (panelLocked)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
		}
		finally
		{
			if (panelsLocked)
			{
				Monitor.Exit(panels);
			}
		}
		// Rows are at least 1 px high.
		int rowPixels = Convert.ToInt32(rowHeight);
		if (rowPixels < 1)
		{
			rowPixels = 1;
		}
		// A cluster background with alpha 0 falls back to the chart background's start colour.
		Color backgroundColor = (this.GetClusterSettings().ClusterBGCl.A == 0) ? this.GetColorSettings().BackgroundBrushSettings.StartColor.To() : this.GetClusterSettings().ClusterBGCl;
		// Chart-wide maxima scale the clusters unless ProportionalMode is Bar. In that mode each
		// candle's own maxima are used, each floored at 1.
		uint maxTime = this.GetChartModel().GetMaxTime();
		decimal maxVolume = this.GetChartModel().GetMaxVolume();
		decimal maxNegativeDelta = this.GetChartModel().GetMaxNegativeDelta();
		decimal maxPositiveDelta = this.GetChartModel().GetMaxPositiveDelta();
		int maxTicks = this.GetChartModel().GetMaxTicks();
		// By default the cluster takes 90% of the bar width, rounded. Width 15 gives 12 through
		// the 10–20 branch, and width 40 keeps 36. A non-zero DirectionMakerWidth replaces these
		// rules, and a hidden direction marker restores the full width.
		int clusterWidth = Convert.ToInt32(barWidth * 0.9m);
		if (this.GetClusterSettings().DirectionMakerWidth != 0)
		{
			clusterWidth = (int)barWidth - this.GetClusterSettings().DirectionMakerWidth;
		}
		else if (barWidth < new decimal(10) && barWidth >= new decimal(5))
		{
			clusterWidth = (int)barWidth - 2;
		}
		else if (barWidth <= new decimal(20) && barWidth >= new decimal(10))
		{
			clusterWidth = (int)barWidth - 3;
		}
		else if (barWidth <= new decimal(30) && barWidth > new decimal(20))
		{
			clusterWidth = (int)barWidth - 4;
		}
		if (!this.GetClusterSettings().ShowDirectionMarker)
		{
			clusterWidth = (int)barWidth;
		}
		// The marker gets what is left minus 1 px; for example, width 15 with cluster 12 gives 2.
		int markerWidth = (int)barWidth - clusterWidth - 1;
		bool showText = true;
		RenderFont font = this.GetClusterSettings().ClustersFont;
		RenderFont boldFont = this.GetClusterSettings().ClustersBoldFont;
		// Text is hidden for rows under 6 px, when Showtext is off, or when the cluster is
		// narrower than the minimum. AutoSize rescales both fonts to the row height and DpiY.
		if (rowPixels < 6)
		{
			showText = false;
		}
		else if (this.GetClusterSettings().Showtext && clusterWidth >= this.GetClusterSettings().MinimumClusterWidthToShowText)
		{
			if (this.GetClusterSettings().AutoSize)
			{
				font = ChartRenderExtensions.ScaleFont(this.GetClusterSettings().ClustersFont, rowPixels, this.Parameters.DpiY);
				boldFont = ChartRenderExtensions.ScaleFont(this.GetClusterSettings().ClustersBoldFont, rowPixels, this.Parameters.DpiY);
			}
		}
		else
		{
			showText = false;
		}
		int barOffset = 0;
		for (int i = lastBar; i >= firstBar; i--)
		{
			if (lastBarOnly && barOffset > 0)
			{
				break;
			}
			if (lastBarOnly || drawLastBar || barOffset >= 1)
			{
				Candle candle = this.GetChartModel().Candles[i];
				int barX = (absoluteBarNumbers ? coordinates.GetXByBarNumber(i) : coordinates.GetXByBarNumber(barOffset));
				if (!this.IsOutsideSession(candle.BeginTime))
				{
					if (this.GetClusterSettings().ProportionalMode == ClusterSettings.ProportionalModes.Bar)
					{
						maxTime = Math.Max(1U, candle.MaxTimeLevel.Time);
						maxVolume = Math.Max(decimal.One, candle.MaxVolLevel.Vol);
						maxNegativeDelta = Math.Max(decimal.One, Math.Abs(candle.MaxNegativeDeltaLevel.Delta));
						maxPositiveDelta = Math.Max(decimal.One, Math.Abs(candle.MaxPositiveDeltaLevel.Delta));
						maxTicks = Math.Max(1, candle.MaxTickLevel.Ticks);
					}
					List<PriceSelectionValue> barSelections = new List<PriceSelectionValue>();
					// Collects every selection that each collected series holds for bar index i.
					using (List<PriceSelectionDataSeries>.Enumerator enumerator = priceSelections.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							PriceSelectionDataSeries dataSeries = enumerator.Current;
							barSelections.AddRange(dataSeries[i]);
						}
					}
					this.DrawCluster(context, barX, candle, i, rowPixels, backgroundColor, barSelections, clusterWidth, markerWidth, maxTime, maxVolume, maxNegativeDelta, maxPositiveDelta, (decimal)maxTicks, font, boldFont, showText, coordinates, highPrice, lowPrice);
				}
			}
			barOffset++;
		}
	}
}
