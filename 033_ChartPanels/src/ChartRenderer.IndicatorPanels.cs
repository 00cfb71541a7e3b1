/*
 * Renders the chart's indicator panels in a fixed order. A first pass over the visible panels
 * draws separators and max/min/zero axis labels, registers a BucketCache for each visible series
 * and draws horizontal reference lines. A second pass walks the bars from right to left and calls
 * DrawSeries for each panel inside that panel's clip, passing it the shared renderingData
 * dictionary. A final pass strokes or fills the paths held in those caches. Helpers format volume
 * numbers with k/M suffixes, map values to heatmap colours and draw single price-level cells.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using SyveFen;
using SyveFen.Indicators.other;
using OBVENO.Indicators;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Heatmap;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Logging;

public sealed partial class ChartRenderer
{
	#region Методы

	/// <summary>
	/// The magnitude must be strictly above 1000 to be shortened, so 1000 prints in full. For
	/// example, 25000 is divided to 25 and gets a "k" suffix. The rounding step comes from the
	/// cluster Divider, or 1 when none is set.
	/// </summary>
	private string FormatVolumeValue(decimal value)
	{
		var absValue = Math.Abs(value);
		var step = GetClusterSettings().Divider?.Value ?? decimal.One;

		if (GetColorSettings().MinimizeValues && absValue > 1000)
		{
			if (absValue < 1000000)
				return string.Format(GetColorSettings().VolumeValuesFormat + "k", ChartRenderExtensions.RoundUpToStep(value / 1000, step, GetColorSettings().DigitsAfterComma));

			return string.Format(GetColorSettings().VolumeValuesFormat + "M", ChartRenderExtensions.RoundUpToStep(value / 1000000, step, GetColorSettings().DigitsAfterComma));
		}

		return string.Format(GetColorSettings().VolumeValuesFormat, ChartRenderExtensions.RoundUpToStep(value, step, GetColorSettings().DigitsAfterComma));
	}

	private Color GetHeatmapColor(decimal minValue, decimal maxValue, decimal value, ClusterSettings settings)
	{
		// Example: min 10, max 110, UpperCutOff 10, Contrast 20 gives range 100, upperCut 100,
		// minCut 30. A value of 65 then maps to 50.
		var range = maxValue - minValue;
		var upperCut = maxValue - range * (decimal)settings.UpperCutOff.Value / 100;
		decimal minCut = minValue + (range * (decimal)settings.Contrast.Value / 100);
		// The range is clamped to at least 1 so that a contrast cut meeting or passing the upper
		// cut cannot give a zero or negative divisor.
		range = Math.Max(1, upperCut - minCut);
		decimal colorValue = 0;
		// Values at or below minCut keep colour index 0, and larger values are clamped to 0..100
		// before being truncated to an int.
		if (value > minCut)
			colorValue = Math.Max(0, Math.Min(100, 100 / range * (value - minCut)));

		return settings.HeatmapType.Value.GetColor((int)colorValue);
	}

	/// <summary>
	/// Combined heatmaps are symmetric around zero, with 50 at zero. For example, min -40, max 80,
	/// UpperCutOff 0 and Contrast 10 give range 80 and cut 8. A value of 3 then maps to 0, 40 maps
	/// to 75, and -80 maps to 0 but is raised to 1, so index 0 is reached only inside the cut band.
	/// </summary>
	private Color GetCombinedHeatmapColor(decimal minValue, decimal maxValue, decimal value, ClusterSettings settings)
	{
		if (settings.HeatmapType.Value.IsCombinedHeatmap())
		{
			var range = Math.Max(-minValue, maxValue) * (1 - (decimal)settings.UpperCutOff.Value / 100);
			var cut = range * (decimal)settings.Contrast.Value / 100;

			decimal colorValue;
			if (cut > 0 && Math.Abs(value) < cut)
				colorValue = 0;
			else
				colorValue = range == 0 ? Math.Max(1, 50 + Math.Sign(value) * 50) : Math.Max(1, Math.Min(100, 50 + value * 50 / range));

			return settings.HeatmapType.Value.GetColor((int)colorValue);
		}
		return GetHeatmapColor(minValue, maxValue, value, settings);
	}

	private void DrawPriceLevel(Color brushColor, Rectangle rectangle, RenderContext context, bool isTopVolume, bool drawFrame, RenderPen borderPen, ClusterSettings settings)
	{
		// The cell is shrunk by one pixel on each axis so that the borders of neighbouring levels
		// do not overlap. Width is kept at least 1. A top-volume level is marked only by a line
		// along its top edge.
		if (settings.UseBorderOfEachPriceLevel && !drawFrame)
		{
			rectangle.Height -= 1;
			rectangle.Width -= 1;

			if (rectangle.Width == 0)
				rectangle.Width = 1;

			if (isTopVolume)
			{
				context.DrawLine(new RenderPen(brushColor), rectangle.X, rectangle.Y, rectangle.X + rectangle.Width, rectangle.Y);
			}
			else
			{
				FillRegion(context, brushColor, rectangle);
				context.DrawRectangle(borderPen, rectangle);
			}
		}
		else
		{
			FillRegion(brushColor, rectangle, context, isTopVolume, drawFrame, settings.VolumeBrush);
		}
	}

	/// <summary> Отображение меток </summary>
	/// <param name="context"> </param>
	/// <param name="renderPanels"> Разделители панелей </param>
	private void DrawIndicatorPanels(RenderContext context, bool verticalPanel, bool onlyVolumePanels, bool renderPanels)
	{
		// These flags drive IsVisibleSeries, which decides which series get a bucket cache below.
		var flags = new RenderFlags { AboveOnly = renderPanels, HideValues = verticalPanel };
		var renderingData = new Dictionary<IDataSeries, BucketCache>();

		context.SetTextRenderingHint(RenderTextRenderingHint.Aliased);

		List<IPanel> visiblePanels;
		// The panel list is copied under its lock so that both later loops iterate a stable
		// snapshot without holding the lock.
		lock (GetChartModel().Panels)
		{
			visiblePanels = GetChartModel().Panels.Where(PanelFilters.Instance.IsPanelShown).ToList();
		}

		foreach (var panel in visiblePanels)
		{
			// The vertical pass draws only panels overlaid on price, and the normal pass draws
			// only the rest.
			if (verticalPanel && !panel.OverlayOnPrice)
				continue;

			if (!verticalPanel && panel.OverlayOnPrice)
				continue;

			// Separators and axis labels are drawn only in the normal pass with renderPanels set.
			// Separators are still drawn for collapsed panels.
			if (!verticalPanel && !onlyVolumePanels && renderPanels)
			{
				// Линии разделители панелей
				if (panel.IsVerticalPanel)
				{
					context.DrawLine(GetColorSettings().IndicatorsSeparator.RenderObject, panel.Point.X, 0, panel.Point.X, panel.Rectangle.Height);
				}
				else
				{
					context.DrawLine(GetColorSettings().IndicatorsSeparator.RenderObject, 0, panel.Point.Y, panel.Rectangle.Width + GetCoordinates().PriceAxis.Width, panel.Point.Y);
				}

				if (panel.Collapsed)
					continue;

				if (panel.IsVisibleAtBottomPanels)
				{
					// The max label is centred on the panel's top chart point, but never placed
					// above one pixel below the panel rectangle.
					var panelMaxY = panel.ChartPoint.Y - Parameters.PriceCellOnAxisSize.Height / 2;
					if (panelMaxY < panel.Rectangle.Y + 1)
						panelMaxY = panel.Rectangle.Y + 1;
					var point = new Point(GetCoordinates().RightBottom.X + 8, panelMaxY);
					var rectangle = new Rectangle(point, Parameters.PriceCellOnAxisSize);

					// The number format depends on CashMaxValue. Above 10 it shows grouped
					// integers, above 1 one decimal, and above 0.01 four decimals. For example,
					// 0.5 uses four decimals, while 0.005 falls back to an ungrouped integer.
					var format = "#############0";
					if (panel.CashMaxValue > 10)
						format = "##,###,###,##0";
					else if (panel.CashMaxValue > 1)
						format = "##,###,###,##0.0";
					else if (panel.CashMaxValue > 0.01)
						format = "##,###,###,##0.0000";

					context.DrawString(panel.CashMaxValue.ToString(format, CultureInfo.InvariantCulture), Parameters.Settings.Axisfont, GetColorSettings().AxisTextBrush, rectangle, Parameters.ClusterSettings.StringAxisFormat);

					point.Y = panel.ChartPoint.Y + ((IIndicatorContainer)panel).RelativeRegion.Height - Parameters.PriceCellOnAxisSize.Height / 2;
					rectangle = new Rectangle(point, Parameters.PriceCellOnAxisSize);
					context.DrawString(panel.CashMinValue.ToString(format, CultureInfo.InvariantCulture), Parameters.Settings.Axisfont, GetColorSettings().AxisTextBrush, rectangle, Parameters.ClusterSettings.StringAxisFormat);

					// The zero label and tick are drawn only when the range spans zero. A min up
					// to 0.000001 still counts as zero.
					if (panel.CashMaxValue >= 0 && panel.CashMinValue <= 0.000001)
					{
						var zeroPosition = panel.GetYByValue(0);
						point.Y = zeroPosition - Parameters.PriceCellOnAxisSize.Height / 2;
						rectangle = new Rectangle(point, Parameters.PriceCellOnAxisSize);
						context.DrawString("0", Parameters.Settings.Axisfont, GetColorSettings().AxisTextBrush, rectangle, Parameters.ClusterSettings.StringAxisFormat);
						context.DrawLine(GetColorSettings().AxisTextPen, GetCoordinates().RightBottom.X, zeroPosition, GetCoordinates().RightBottom.X + 7, zeroPosition);
					}
				}
			}

			if (panel.Collapsed)
				continue;

			// Series are read under the panel's lock. Add rejects duplicate keys, so each series
			// may appear in only one visible panel.
			lock (panel.SyncRoot)
				foreach (var series in panel.DataSeries.Where(flags.IsVisibleSeries))
				{
					renderingData.Add(series, new BucketCache(((IContainer)panel).Region));
				}

			if (!onlyVolumePanels)
				foreach (var value in panel.LineSeries)
				{
					var pen = new RenderPen(value.Color.To(), value.Width) { DashStyle = value.LineDashStyle.To() };

					var lineValue = (double)value.Value;
					var result = GetCoordinates().GetYForValue(lineValue, panel);
					if (verticalPanel)
					{
						lineValue /= Parameters.Step * Parameters.ChartScale;
					}

					// In the vertical pass the range check is skipped and every reference line is
					// drawn.
					if (verticalPanel || (lineValue >= panel.CashMinValue && lineValue <= panel.CashMaxValue))
					{
						context.DrawLine(pen, 0, result, GetCoordinates().RightBottom.X, result);

						// The label is right-aligned 10 px before the right edge and sits 3 px
						// above the line.
						if (value.Text != string.Empty)
						{
							var textSize = context.MeasureString(value.Text, Parameters.TxtFont);
							context.DrawString(value.Text, Parameters.TxtFont, pen.Color, GetCoordinates().RightBottom.X - textSize.Width - 10, result - textSize.Height - 3);
						}
					}
				}
		}

		context.SetTextRenderingHint(RenderTextRenderingHint.AntiAlias);

		var barNumber = 0;
		// barNumber counts up from 0 at the last visible bar while visibleBarNumber counts down.
		for (var visibleBarNumber = Parameters.LastVisibleBar; visibleBarNumber >= Parameters.FirstVisibleBar; visibleBarNumber--, barNumber++)
		{
			// The volume-only pass handles just the two rightmost bars, barNumber 0 and 1.
			if (onlyVolumePanels && barNumber > 1)
				break;

			// When the last visible bar equals TotalCandles, the normal pass skips barNumber 0.
			if (!onlyVolumePanels && barNumber < 1 &&
				Parameters.TotalCandles == Parameters.LastVisibleBar)
			{
				continue;
			}

			// Сдвиг в начало свечи
			var positionShift = (int)(Parameters.SpacingBetweenBars / 2);
			// For example, with spacing 5 the shift is 2. X 100 gives prevStartPos 98 and
			// startPosition 100. BarsWidth 6 gives a centre of 103 and realStartPlusFloor 11,
			// which the block below turns into 10 and prevStartPos 99.
			var prevStartPos = GetCoordinates().GetXByBarNumber(barNumber) - positionShift;

			// Фактическое начало свечи
			var startPosition = prevStartPos + positionShift;

			// Центр свечи
			var universalPosition = Parameters.BarsWidth < 1 ? startPosition : Convert.ToInt32(startPosition + (Parameters.BarsWidth / 2));
			var realStartPlusFloor = Math.Max(1, (int)(Parameters.BarsWidth + Parameters.SpacingBetweenBars));

			if (Parameters.BarsWidth > 2)
			{
				realStartPlusFloor--;
				prevStartPos++;
			}

			foreach (var panel in visiblePanels)
			{
				if (verticalPanel && !panel.OverlayOnPrice)
					continue;
				if (!verticalPanel && panel.OverlayOnPrice)
					continue;

				// The clip is saved and restored around each panel so that each panel draws only
				// inside its own region and the next panel starts from the original clip.
				var previousClip = context.ClipBounds;
				context.SetClip(((IContainer)panel).Region);

				if (!panel.Collapsed)
				{
					DrawSeries(panel, context, barNumber, visibleBarNumber,
						prevStartPos, startPosition, universalPosition, realStartPlusFloor,
						onlyVolumePanels, verticalPanel, renderingData, renderPanels, verticalPanel);
				}

				context.SetClip(previousClip);
			}
		}

		// Each active bucket is keyed by colour and clipped to its own bounds. Value series draw
		// polylines with the series width and dash style, and range series fill polygons in
		// RangeColor.
		foreach (var container in renderingData)
		{
			try
			{
				foreach (var brush in container.Value.Buckets.Where(PanelFilters.Instance.IsBucketActive))
				{
					context.SetClip(brush.Value.GetBounds());
					if (container.Key is ValueDataSeries valueDataSeries)
					{
						foreach (var points in brush.Value.GetPaths().Where(PanelFilters.Instance.HasMultiplePoints))
						{
							var dashStyle = valueDataSeries.LineDashStyle.To();
							context.DrawLines(new RenderPen(brush.Key, valueDataSeries.Width) { DashStyle = dashStyle }, points.ToArray());
						}
						continue;
					}

					if (container.Key is RangeDataSeries rangeDataSeries)
					{
						foreach (var points in brush.Value.GetPaths().Where(PanelFilters.Instance.HasSeveralPoints))
						{
							context.FillPolygon(rangeDataSeries.RangeColor.To(), points.ToArray());
						}
					}
				}
			}
			catch (Exception e)
			{
				// An exception is logged per series, so the remaining series still draw. The clip
				// is reset after each one.
				this.LogError(string.Empty, e, true);
			}
			context.ResetClip();
		}
	}
	#endregion
}
