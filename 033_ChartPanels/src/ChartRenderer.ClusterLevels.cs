/*
 * Builds the drawing for one price row of a cluster candle. It sizes the row, picks its fill from
 * the colour scheme and any matching filters, and marks bid/ask imbalances against the
 * neighbouring rows. It then paints the histogram for the chosen visual mode and attaches
 * text-drawing delegates to ClusterItem objects held by a ClusterDrawState2. The ClusterDrawState
 * passed in is shared across calls and carries the previous price and its top y, so consecutive
 * rows butt against each other. Fill drawing calls happen during the call, while text and
 * selections are deferred until the stored and returned delegates are invoked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SyveFen;
using SyveFen.Chartingg;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Controls.Chart.enums;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Helpers;
using BRARIVIA.Rendering.Tools;

public sealed partial class ChartRenderer
{
	/// <summary>
	/// Returns the selection-drawing delegate of a new cell built for price index price of candle.
	/// The same int serves as candle index and y lookup, and neighbours are read at price + 1 and
	/// price - 1. maxVolume, maxTicks, maxTime and the two delta maxima scale gradients and
	/// histogram lengths. width is the full column width, with one pixel left free at the left
	/// edge. drawContent gates both imbalance marking and text delegates.
	/// </summary>
	private Action CreateClusterDrawAction(RenderContext context, int price, int height, Candle candle, Color askEjectionColor, Color bidEjectionColor, Color ejectionBackground, Color ejectionForeground, RenderFont boldFont, RenderFont regularFont, uint maxTime, decimal maxVolume, decimal maxNegativeDelta, decimal maxPositiveDelta, decimal maxTicks, Color backgroundColor, int x, IClustersCoordinate coordinates, int width, bool drawContent, bool useBorder, List<PriceSelectionValue> selections, ClusterSettings settings, MultiColorsHistogramRender histogramRender, ClusterDrawState drawState)
	{
		var cell = new ClusterDrawState2();
		cell.Canvas = context;
		cell.Owner = this;
		cell.Settings = settings;
		cell.Column = price;
		cell.Levels = selections;
		// The row's top edge is one pixel below the coordinate returned for the price.
		int levelTop = coordinates.GetYByPrice(cell.Column, true) + 1;
		cell.Level = height;
		// When this price directly follows the previous call's price, the height is the gap to the
		// previous row's stored top, so rows tile without gaps. For example, a previous top of 50
		// and this top of 40 give a Level of 10, whatever height was passed. This applies only
		// when callers walk prices upward one step at a time; otherwise the passed height stands.
		if (cell.Column == drawState.LastPrice + 1)
		{
			cell.Level = drawState.GetStep() - levelTop;
		}

		// Records this row for the next call; it must come after the height calculation above,
		// which reads the previous values.
		drawState.LastPrice = cell.Column;
		drawState.SetStep(levelTop);
		// A zero or negative gap is raised to a 1-pixel row.
		if (cell.Level < 1)
		{
			cell.Level = 1;
		}

		// Single-pixel rows are passed to DrawPriceLevel as thin.
		bool isThin = cell.Level < 2;
		// A price with no data in the candle is treated as an empty PriceInfo, so later
		// comparisons see its default values.
		cell.PriceData = candle[cell.Column] ?? new PriceInfo();
		bool filterMatched = false;
		bool BidEjection = false;
		bool AskEjection = false;
		// Every filter is checked. A later match overrides the ejection background and foreground
		// of an earlier one, and a side's ejection colour is overridden only by a later filter
		// that ejects that side. Once set, the ejection flags stay set.
		foreach (ClusterFilter clusterFilter in cell.Settings.Filters)
		{
			if (!clusterFilter.Check(cell.PriceData, maxVolume, maxTicks))
			{
				continue;
			}

			if (clusterFilter.EjectAsk)
			{
				AskEjection = true;
				askEjectionColor = clusterFilter.EjectionAsk;
			}

			if (clusterFilter.EjectBid)
			{
				BidEjection = true;
				bidEjectionColor = clusterFilter.EjectionBid;
			}

			ejectionBackground = clusterFilter.EjectionBackground;
			ejectionForeground = clusterFilter.EjectionForeground;
			filterMatched = true;
		}

		// Highlights the row whose value equals the candle's maximum for the selected measure. On
		// ties every equal row is highlighted, and NegativeDelta compares the signed delta.
		cell.IsHighlighted = false;
		if (cell.Settings.MaxVolType == ClusterSettings.MaxVolSelectionType.Ask)
		{
			if (cell.PriceData.Ask == candle.MaxAskLevel.Ask)
			{
				cell.IsHighlighted = true;
			}
		}
		else if (cell.Settings.MaxVolType == ClusterSettings.MaxVolSelectionType.Bid)
		{
			if (cell.PriceData.Bid == candle.MaxBidLevel.Bid)
			{
				cell.IsHighlighted = true;
			}
		}
		else if (cell.Settings.MaxVolType == ClusterSettings.MaxVolSelectionType.NegativeDelta)
		{
			if (cell.PriceData.Delta == candle.MaxNegativeDeltaLevel.Delta)
			{
				cell.IsHighlighted = true;
			}
		}
		else if (cell.Settings.MaxVolType == ClusterSettings.MaxVolSelectionType.PositiveDelta)
		{
			if (cell.PriceData.Delta == candle.MaxPositiveDeltaLevel.Delta)
			{
				cell.IsHighlighted = true;
			}
		}
		else if (cell.Settings.MaxVolType == ClusterSettings.MaxVolSelectionType.Trades)
		{
			if (cell.PriceData.Ticks == candle.MaxTickLevel.Ticks)
			{
				cell.IsHighlighted = true;
			}
		}
		else if (cell.Settings.MaxVolType == ClusterSettings.MaxVolSelectionType.Volume)
		{
			if (cell.PriceData.Vol == candle.MaxVolLevel.Vol)
			{
				cell.IsHighlighted = true;
			}
		}
		else if (cell.Settings.MaxVolType == ClusterSettings.MaxVolSelectionType.Time && cell.PriceData.Time == candle.MaxTimeLevel.Time)
		{
			cell.IsHighlighted = true;
		}

		// Text colour and font take the highlight before the zero-width check below clears
		// IsHighlighted. A zero MaxVolSelectionWidth therefore still colours and bolds the maximum
		// row's text; only what reads IsHighlighted afterwards sees false.
		cell.TextColor = (cell.IsHighlighted ? cell.Settings.MaxVolBrush : cell.Settings.ForegroundBrush);
		cell.Font = ((cell.IsHighlighted && cell.Settings.MaxLevelBold) ? boldFont : regularFont);
		// BoldFont and HighlightFont start equal to Font; the imbalance checks below can switch
		// each one to boldFont separately.
		cell.BoldFont = cell.Font;
		cell.HighlightFont = cell.Font;
		bool drawHistogram = false;
		Color fillColor = Color.Transparent;
		Color bidColor = cell.Settings.BidBrush;
		Color askColor = cell.Settings.AskBrush;
		if (cell.Settings.MaxVolSelectionWidth == 0)
		{
			cell.IsHighlighted = false;
		}

		// Picks the histogram fill colour. fillColor is the shared fill, bidColor the bid side and
		// askColor the ask side; only Solid keeps the sides distinct, all others collapse
		// them to fillColor below.
		ClustersColorSchemes colorScheme = cell.Settings.ColorScheme;
		// Both signs are shaded against the larger of the two delta maxima, so equal magnitudes
		// get equal intensity. A sign whose own maximum is zero keeps fillColor transparent while
		// drawHistogram is still true.
		if (colorScheme == ClustersColorSchemes.Delta)
		{
			drawHistogram = true;
			decimal maxDeltaMagnitude = Math.Max(maxNegativeDelta, maxPositiveDelta);
			if (cell.PriceData.Delta < 0m && maxNegativeDelta != 0m)
			{
				double bidStep = ChartRenderExtensions.ComputeStep(Parameters, cell.PriceData.Delta, -maxDeltaMagnitude);
				fillColor = cell.Settings.BidBrush.GetGradientBrush(backgroundColor, bidStep);
			}
			else if (cell.PriceData.Delta >= 0m && maxPositiveDelta != 0m)
			{
				double askStep = ChartRenderExtensions.ComputeStep(Parameters, cell.PriceData.Delta, maxDeltaMagnitude);
				fillColor = cell.Settings.AskBrush.GetGradientBrush(backgroundColor, askStep);
			}
		}
		else if (colorScheme == ClustersColorSchemes.VolumeBasedBidAsk)
		{
			// Intensity is stepped, not proportional. With a candle max volume of 200, a row of
			// 200 gets 100, a row of 120 gets 55, and a row of 100 (not above half) gets 30. The
			// brush side follows the sign of delta.
			drawHistogram = true;
			if (cell.PriceData.Delta < 0m && maxNegativeDelta != 0m)
			{
				decimal maxLevelVolume = candle.MaxVolLevel.Vol;
				double volumeStep;
				if (cell.PriceData.Vol == maxLevelVolume)
				{
					volumeStep = 100d;
				}
				else if (cell.PriceData.Vol > maxLevelVolume / 2)
				{
					volumeStep = 55d;
				}
				else
				{
					volumeStep = 30d;
				}

				fillColor = cell.Settings.BidBrush.GetGradientBrush(backgroundColor, volumeStep);
			}
			else if (cell.PriceData.Delta >= 0m && maxPositiveDelta != 0m)
			{
				decimal maxLevelVolume = candle.MaxVolLevel.Vol;
				double volumeStep;
				if (cell.PriceData.Vol == maxLevelVolume)
				{
					volumeStep = 100d;
				}
				else if (cell.PriceData.Vol > maxLevelVolume / 2)
				{
					volumeStep = 55d;
				}
				else
				{
					volumeStep = 30d;
				}

				fillColor = cell.Settings.AskBrush.GetGradientBrush(backgroundColor, volumeStep);
			}
		}
		else if (colorScheme == ClustersColorSchemes.Solid)
		{
			drawHistogram = true;
			fillColor = cell.Settings.VolumeBrush;
			bidColor = cell.Settings.BidBrush;
			askColor = cell.Settings.AskBrush;
		}
		else if (colorScheme == ClustersColorSchemes.VolumeProportion)
		{
			drawHistogram = true;
			// A fully transparent VolumeBrush turns the histogram off for the proportion schemes
			// instead of drawing an invisible fill.
			if (cell.Settings.VolumeBrush.A != 0)
			{
				double step = ChartRenderExtensions.ComputeStep(Parameters, cell.PriceData.Vol, maxVolume);
				fillColor = cell.Settings.VolumeBrush.GetGradientBrush(backgroundColor, step);
			}
			else
			{
				drawHistogram = false;
			}
		}
		else if (colorScheme == ClustersColorSchemes.TradesProportion)
		{
			drawHistogram = true;
			if (cell.Settings.VolumeBrush.A != 0)
			{
				double step = ChartRenderExtensions.ComputeStep(Parameters, (decimal)cell.PriceData.Ticks, maxTicks);
				fillColor = cell.Settings.VolumeBrush.GetGradientBrush(backgroundColor, step);
			}
			else
			{
				drawHistogram = false;
			}
		}
		else if (colorScheme == ClustersColorSchemes.TimeProportion)
		{
			drawHistogram = true;
			if (cell.Settings.VolumeBrush.A != 0)
			{
				double step = ChartRenderExtensions.ComputeStep(Parameters, cell.PriceData.Time, maxTime);
				fillColor = cell.Settings.VolumeBrush.GetGradientBrush(backgroundColor, step);
			}
			else
			{
				drawHistogram = false;
			}
		}
		else if (colorScheme == ClustersColorSchemes.HeatMapVolume)
		{
			drawHistogram = true;
			// Heat maps use one colour for the whole row, so both sides and the fill share it.
			Color heatmapColor = GetHeatmapColor(0m, maxVolume, cell.PriceData.Vol, cell.Settings);
			askColor = heatmapColor;
			bidColor = heatmapColor;
			fillColor = heatmapColor;
		}
		else if (colorScheme == ClustersColorSchemes.HeatMapTrades)
		{
			drawHistogram = true;
			Color heatmapColor = GetHeatmapColor(0m, maxTicks, (decimal)cell.PriceData.Ticks, cell.Settings);
			askColor = heatmapColor;
			bidColor = heatmapColor;
			fillColor = heatmapColor;
		}
		else if (colorScheme == ClustersColorSchemes.HeatMapDelta)
		{
			drawHistogram = true;
			// The delta heat map runs from minus the negative maximum to the positive maximum, so
			// maxNegativeDelta is used as a magnitude here.
			Color heatmapColor = GetCombinedHeatmapColor(0 - maxNegativeDelta, maxPositiveDelta, cell.PriceData.Delta, cell.Settings);
			askColor = heatmapColor;
			bidColor = heatmapColor;
			fillColor = heatmapColor;
		}
		else if (colorScheme != ClustersColorSchemes.None)
		{
			// None falls through with no histogram and a transparent fill; any other unlisted
			// scheme throws.
			throw new ArgumentOutOfRangeException();
		}

		if (cell.Settings.ColorScheme != ClustersColorSchemes.Solid)
		{
			askColor = (bidColor = fillColor);
		}

		// Keeps the scheme colour before ejection overrides, for the BidAskLadder mode to fill the
		// non-ejected side.
		Color schemeColor = fillColor;
		// A matched filter forces a histogram even under the None scheme. An ejection background
		// with zero alpha leaves the scheme fill in place, but the ejection foreground always
		// replaces the text colour.
		if (filterMatched)
		{
			drawHistogram = true;
			if (ejectionBackground.A != 0)
			{
				fillColor = ejectionBackground;
			}

			cell.TextColor = ejectionForeground;
			// A transparent ejection colour cancels that side's ejection, so the modes below fall
			// back to the normal side colour.
			if (BidEjection && bidEjectionColor.A == 0)
			{
				BidEjection = false;
			}

			if (AskEjection && askEjectionColor.A == 0)
			{
				AskEjection = false;
			}

			// With both sides ejected in different colours, the fill takes the colour of the side
			// with more volume; equal bid and ask leave the fill as set above.
			if (AskEjection && BidEjection && askEjectionColor != bidEjectionColor)
			{
				if (cell.PriceData.Ask > cell.PriceData.Bid && askEjectionColor.A != 0)
				{
					fillColor = askEjectionColor;
				}
				else if (cell.PriceData.Bid > cell.PriceData.Ask && bidEjectionColor.A != 0)
				{
					fillColor = bidEjectionColor;
				}
			}
		}

		// The full-row rectangle starts one pixel right of x, and its width is one pixel less than
		// width but never under 1. For example, x 100 and width 41 give X 101 and width 40.
		cell.BarRect = new Rectangle(new Point(x + 1, levelTop),
			new Size(Math.Max(width - 1, 1),
				cell.Level));
		// Rows running past the bottom of the chart area are cut to fit, never below 1 pixel. For
		// example, an area height of 500, Y 495 and Level 10 give Level 5.
		if (cell.BarRect.Y + cell.Level > GetCoordinates().ChartArea.Height)
		{
			cell.Level = Math.Max(1, GetCoordinates().ChartArea.Height - cell.BarRect.Y);
			cell.BarRect.Height = cell.Level;
		}

		// Back and border colours default to the text colour; the imbalance checks replace them
		// only when a side qualifies.
		cell.HighlightColor = cell.TextColor;
		cell.BackColor = cell.HighlightColor;
		cell.BorderColor = cell.HighlightColor;
		// Imbalances compare diagonally: this row's bid against the ask one price up, and this
		// row's ask against the bid one price down. Missing neighbours read as an empty PriceInfo.
		if (cell.Settings.EnableBidAskImbalance && drawContent)
		{
			cell.HighlightColor = cell.Settings.ForegroundBrush.SetTransparency(4);
			// The candle's top row has no level above, so the upward check is skipped there.
			if (cell.Column < candle.High)
			{
				if (!cell.Settings.IgnoreZeroValues || !(cell.PriceData.Bid == 0m))
				{
					PriceInfo levelAbove = candle[cell.Column + 1] ?? new PriceInfo();
					// Worked case with ImbalanceRate 300 and a volume filter of 50: an ask above
					// of 400 and a bid here of 100 give 400 > 300, so BackColor becomes the
					// foreground brush (assuming the 300 difference exceeds
					// MinimumImbalanceDifference). The reverse ratio is 25, so there is no bid
					// imbalance.
					if (Math.Abs(levelAbove.Ask - cell.PriceData.Bid) > (decimal)GetClusterSettings().MinimumImbalanceDifference)
					{
						// When zero values are not ignored, a zero bid makes the ratio
						// int.MaxValue, so any ask above that passes the volume filter counts as
						// dominant.
						decimal askToBidRatio = ((cell.PriceData.Bid == 0m) ? int.MaxValue : (levelAbove.Ask * 100.0m / cell.PriceData.Bid));
						if (askToBidRatio > (decimal)GetClusterSettings().ImbalanceRate && levelAbove.Ask >= (decimal)GetClusterSettings().ImbalanceVolumeFilter)
						{
							cell.BackColor = GetClusterSettings().ForegroundBrush;
						}

						if (!(cell.PriceData.Bid < (decimal)GetClusterSettings().ImbalanceVolumeFilter)
						    && ((GetClusterSettings().IgnoreZeroValues && levelAbove.Ask != 0m) || !GetClusterSettings().IgnoreZeroValues))
						{
							// Bid dominance sets the bid imbalance colour and, if enabled, makes
							// Font and BoldFont bold. Because it runs after the ask-above check,
							// it overrides that BackColor.
							decimal bidToAskRatio = ((levelAbove.Ask == 0m) ? int.MaxValue : (cell.PriceData.Bid * 100.0m / levelAbove.Ask));
							if (bidToAskRatio > (decimal)GetClusterSettings().ImbalanceRate)
							{
								cell.BackColor = GetClusterSettings().BidImbalanceBrush;
								if (cell.Settings.BoldFontForImbalances.Value)
								{
									cell.Font = cell.BoldFont = boldFont;
								}
							}
						}
					}
				}
			}

			// Mirrors the upward check, skipping the candle's bottom row. It writes BorderColor
			// instead of BackColor and bolds HighlightFont instead of BoldFont, so a row can carry
			// both markings at once.
			if (cell.Column > candle.Low)
			{
				if (!cell.Settings.IgnoreZeroValues || !(cell.PriceData.Ask == 0m))
				{
					PriceInfo levelBelow = candle[cell.Column - 1] ?? new PriceInfo();
					if (Math.Abs(levelBelow.Bid - cell.PriceData.Ask) > (decimal)cell.Settings.MinimumImbalanceDifference)
					{
						decimal bidToAskRatio = ((cell.PriceData.Ask == 0m) ? int.MaxValue : (levelBelow.Bid * 100.0m / cell.PriceData.Ask));
						if (bidToAskRatio > (decimal)cell.Settings.ImbalanceRate && levelBelow.Bid >= (decimal)cell.Settings.ImbalanceVolumeFilter)
						{
							cell.BorderColor = cell.Settings.ForegroundBrush;
						}

						if (!(cell.PriceData.Ask < (decimal)cell.Settings.ImbalanceVolumeFilter)
						    && ((cell.Settings.IgnoreZeroValues && levelBelow.Bid != 0m) || !cell.Settings.IgnoreZeroValues))
						{
							decimal askToBidRatio = ((levelBelow.Bid == 0m) ? int.MaxValue : (cell.PriceData.Ask * 100.0m / levelBelow.Bid));
							if (askToBidRatio > (decimal)cell.Settings.ImbalanceRate)
							{
								cell.BorderColor = cell.Settings.AskImbalanceBrush;
								if (cell.Settings.BoldFontForImbalances.Value)
								{
									cell.Font = cell.HighlightFont = boldFont;
								}
							}
						}
					}
				}
			}
		}

		// DeltaItem defaults to the whole row; the visual modes below may replace it with the
		// drawn bar.
		cell.DeltaItem = new ClusterItem(cell.Column, cell.BarRect);
		cell.BidCluster = null;
		cell.AskCluster = null;
		// The row is split into two halves of (width - 1) / 2 pixels: CellBounds on the left for
		// bid and DeltaRect on the right for ask. Width 41 gives halves of 20 at x + 1 and x + 21;
		// when width - 1 is odd, the rightmost pixel is left unused.
		cell.CellBounds = new Rectangle(new Point(x + 1, cell.BarRect.Y),
			new Size((width - 1) / 2,
				cell.Level));
		cell.DeltaRect = new Rectangle(new Point(x + 1 + cell.CellBounds.Width, cell.CellBounds.Y),
			new Size((width - 1) / 2,
				cell.Level));
		switch (cell.Settings.ClustersMode)
		{
			// FullRow paints only when a scheme or filter asked for a histogram.
			case ClustersVisualModes.FullRow:
			{
				if (cell.BarRect.Width == 0)
				{
					cell.BarRect.Width = 1;
				}

				cell.DeltaItem = new ClusterItem(cell.Column, cell.BarRect);
				if (drawHistogram)
				{
					DrawPriceLevel(fillColor, cell.BarRect, cell.Canvas, isThin, useBorder, cell.Settings.ClustersContentBorderPen, cell.Settings);
				}

				break;
			}
			case ClustersVisualModes.BidAskHistogram:
			{
				// Bar mode scales against this candle's maxima, floored at 1; the other modes use
				// the chart model's maxima. Custom with a non-zero volume uses that fixed value.
				// Both sides share one scale so their lengths compare directly.
				decimal maxBid = ((cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Bar)
					? Math.Max(1m, candle.MaxBidLevel.Bid)
					: GetChartModel().GetMaxBid());
				decimal maxAsk = ((cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Bar)
					? Math.Max(1m, candle.MaxAskLevel.Ask)
					: GetChartModel().GetMaxAsk());
				decimal scale = Math.Max(maxBid, maxAsk);
				if (cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Custom &&
				    cell.Settings.CustomproportionVolume != 0m)
				{
					scale = cell.Settings.CustomproportionVolume;
				}

				// Bid bars grow leftward from the centre line and ask bars rightward, each capped
				// at its half. For example, a half of 20, bid 50 and scale 200 give a 5-pixel bid
				// bar starting at x + 16. These bars are drawn even when drawHistogram is false.
				int bidWidth = (int)Math.Min(cell.CellBounds.Width * cell.PriceData.Bid / scale, cell.CellBounds.Width);
				int askWidth = (int)Math.Min(cell.DeltaRect.Width * cell.PriceData.Ask / scale, cell.DeltaRect.Width);
				Rectangle bidRect = new Rectangle(
					new Point(cell.CellBounds.X + cell.CellBounds.Width - bidWidth,
						cell.CellBounds.Y), new Size(bidWidth, cell.CellBounds.Height));
				DrawPriceLevel(BidEjection ? bidEjectionColor : bidColor, bidRect, cell.Canvas,
					isThin, useBorder, cell.Settings.ClustersContentBorderPen, cell.Settings);
				Rectangle askRect = new Rectangle(new Point(cell.DeltaRect.X, cell.DeltaRect.Y),
					new Size(askWidth, cell.DeltaRect.Height));
				cell.BidCluster = new ClusterItem(cell.Column, bidRect);
				cell.AskCluster = new ClusterItem(cell.Column, askRect);
				DrawPriceLevel(AskEjection ? askEjectionColor : askColor, askRect, cell.Canvas,
					isThin, useBorder, cell.Settings.ClustersContentBorderPen, cell.Settings);
				break;
			}
			case ClustersVisualModes.DeltaHistogram:
			{
				// Positive delta draws rightward in the ask colour and negative delta leftward in
				// the bid colour, scaled like the bid/ask histogram. Zero delta draws nothing and
				// leaves both side clusters null.
				decimal maxNegative = ((cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Bar)
					? Math.Max(1m, Math.Abs(candle.MaxNegativeDeltaLevel.Delta))
					: GetChartModel().GetMaxNegativeDelta());
				decimal maxPositive = ((cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Bar)
					? Math.Max(1m, candle.MaxPositiveDeltaLevel.Delta)
					: GetChartModel().GetMaxPositiveDelta());
				decimal scale = Math.Max(maxNegative, maxPositive);
				if (cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Custom &&
				    cell.Settings.CustomproportionVolume != 0m)
				{
					scale = cell.Settings.CustomproportionVolume;
				}

				if (cell.PriceData.Delta > 0m)
				{
					int deltaWidth =
						(int)Math.Min(cell.DeltaRect.Width * cell.PriceData.Delta / scale, cell.DeltaRect.Width);
					Rectangle levelRect = new Rectangle(new Point(cell.DeltaRect.X, cell.DeltaRect.Y),
						new Size(deltaWidth, cell.DeltaRect.Height));
					cell.AskCluster = new ClusterItem(cell.Column, levelRect);
					DrawPriceLevel(AskEjection ? askEjectionColor : askColor, levelRect, cell.Canvas,
						isThin, useBorder, cell.Settings.ClustersContentBorderPen, cell.Settings);
				}
				else if (cell.PriceData.Delta < 0m)
				{
					int deltaWidth =
						(int)Math.Min(cell.CellBounds.Width * (0m - cell.PriceData.Delta) / scale, cell.CellBounds.Width);
					Rectangle levelRect =
						new Rectangle(
							new Point(cell.CellBounds.X + cell.CellBounds.Width - deltaWidth, cell.CellBounds.Y),
							new Size(deltaWidth, cell.CellBounds.Height));
					DrawPriceLevel(BidEjection ? bidEjectionColor : bidColor, levelRect, cell.Canvas,
						isThin, useBorder, cell.Settings.ClustersContentBorderPen, cell.Settings);
					cell.BidCluster = new ClusterItem(cell.Column, levelRect);
				}

				break;
			}
			case ClustersVisualModes.VolumeHistogram:
			{
				// Volume bars span the whole row width from the left edge, scaled by maxVolume
				// unless a custom volume applies. A zero-length bar is widened to 1 pixel so every
				// row shows.
				decimal scale = maxVolume;
				if (cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Custom &&
				    cell.Settings.CustomproportionVolume != 0m)
				{
					scale = cell.Settings.CustomproportionVolume;
				}

				decimal barLength = Math.Min((width - 1) * cell.PriceData.Vol / scale, width - 1);
				Rectangle levelRect = new Rectangle(new Point(cell.BarRect.X, cell.BarRect.Y),
					new Size((int)barLength, cell.Level));
				if (levelRect.Width == 0)
				{
					levelRect.Width = 1;
				}

				if (cell.BarRect.Width == 0)
				{
					cell.BarRect.Width = 1;
				}

				cell.DeltaItem = new ClusterItem(cell.Column, levelRect);
				// With a histogram renderer, the bar is handed over as left, right, bottom and top
				// coordinates plus colour instead of being drawn here.
				if (histogramRender != null)
				{
					histogramRender.AddPrice(
						levelRect.X, levelRect.X + levelRect.Width,
						levelRect.Y + levelRect.Height, levelRect.Y, fillColor);
				}
				else
				{
					DrawPriceLevel(fillColor, levelRect, cell.Canvas, isThin, useBorder,
						cell.Settings.ClustersContentBorderPen, cell.Settings);
				}

				break;
			}
			case ClustersVisualModes.TradesHistogram:
			{
				decimal scale = maxTicks;
				if (cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Custom &&
				    cell.Settings.CustomproportionVolume != 0m)
				{
					scale = cell.Settings.CustomproportionVolume;
				}

				// The tick ratio is cast to int before the cap, truncating like the other
				// histograms.
				int barLength = Math.Min((int)((width - 1) * cell.PriceData.Ticks / scale), width - 1);
				Rectangle levelRect = new Rectangle(new Point(x + 1, cell.BarRect.Y),
					new Size(barLength, cell.Level));
				if (levelRect.Width == 0)
				{
					levelRect.Width = 1;
				}

				if (cell.BarRect.Width == 0)
				{
					cell.BarRect.Width = 1;
				}

				cell.DeltaItem = new ClusterItem(cell.Column, levelRect);
				if (histogramRender != null)
				{
					histogramRender.AddPrice(
						levelRect.X, levelRect.X + levelRect.Width,
						levelRect.Y + levelRect.Height, levelRect.Y, fillColor);
				}
				else
				{
					DrawPriceLevel(fillColor, levelRect, cell.Canvas, isThin, useBorder,
						cell.Settings.ClustersContentBorderPen, cell.Settings);
				}

				break;
			}
			case ClustersVisualModes.TimeHistogram:
			{
				// Time bars are always drawn directly; this mode does not use the histogram
				// renderer.
				decimal scale = maxTime;
				if (cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Custom &&
				    cell.Settings.CustomproportionVolume != 0m)
				{
					scale = cell.Settings.CustomproportionVolume;
				}

				decimal barLength = Math.Min((width - 1) * (cell.PriceData.Time / scale), width - 1);
				Rectangle levelRect = new Rectangle(new Point(x + 1, cell.BarRect.Y),
					new Size((int)barLength, cell.Level));
				if (levelRect.Width == 0)
				{
					levelRect.Width = 1;
				}

				if (cell.BarRect.Width == 0)
				{
					cell.BarRect.Width = 1;
				}

				cell.DeltaItem = new ClusterItem(cell.Column, levelRect);
				DrawPriceLevel(fillColor, levelRect, cell.Canvas, isThin, useBorder,
					cell.Settings.ClustersContentBorderPen, cell.Settings);
				break;
			}
			case ClustersVisualModes.PositiveNegativeDeltaProfile:
			{
				decimal scale = Math.Max(maxPositiveDelta, maxNegativeDelta);
				if (cell.Settings.ProportionalMode == ClusterSettings.ProportionalModes.Custom &&
				    cell.Settings.CustomproportionVolume != 0m)
				{
					scale = cell.Settings.CustomproportionVolume;
				}

				// The bar length is the delta magnitude, so positive and negative rows differ only
				// by colour; zero delta keeps the 1-pixel default.
				decimal barLength = 1m;
				if (cell.PriceData.Delta > 0m)
				{
					barLength = Math.Min((width - 1) * cell.PriceData.Delta / scale, width - 1);
				}

				if (cell.PriceData.Delta < 0m)
				{
					barLength = Math.Min((width - 1) * Math.Abs(cell.PriceData.Delta) / scale, width - 1);
				}

				Rectangle levelRect = new Rectangle(new Point(cell.BarRect.X, cell.BarRect.Y),
					new Size((int)barLength, cell.Level));
				if (levelRect.Width == 0)
				{
					levelRect.Width = 1;
				}

				if (cell.BarRect.Width == 0)
				{
					cell.BarRect.Width = 1;
				}

				if (histogramRender != null)
				{
					histogramRender.AddPrice(
						levelRect.X, levelRect.X + levelRect.Width,
						levelRect.Y + levelRect.Height, levelRect.Y, fillColor);
				}
				else
				{
					DrawPriceLevel(fillColor, levelRect, cell.Canvas, isThin, useBorder,
						cell.Settings.ClustersContentBorderPen, cell.Settings);
				}

				cell.DeltaItem = new ClusterItem(cell.Column, levelRect);
				break;
			}
			case ClustersVisualModes.BidAskLadder:
				// The side with more volume fills its whole half and becomes BarRect; equal bid
				// and ask draws nothing. With a matched filter, the other half is painted only if
				// that side is ejected, and the dominant half uses its ejection colour or
				// schemeColor. Without a filter it uses fillColor.
				cell.BidCluster = new ClusterItem(cell.Column, cell.CellBounds);
				cell.AskCluster = new ClusterItem(cell.Column, cell.DeltaRect);
				if (cell.PriceData.Bid > cell.PriceData.Ask)
				{
					cell.BarRect = cell.CellBounds;
					if (filterMatched)
					{
						if (AskEjection)
						{
							DrawPriceLevel(askEjectionColor, cell.DeltaRect, cell.Canvas, isThin, useBorder,
								cell.Settings.ClustersContentBorderPen, cell.Settings);
						}

						DrawPriceLevel(BidEjection ? bidEjectionColor : schemeColor, cell.CellBounds, cell.Canvas, isThin, useBorder,
							cell.Settings.ClustersContentBorderPen, cell.Settings);
					}
					else
					{
						DrawPriceLevel(fillColor, cell.CellBounds, cell.Canvas, isThin, useBorder,
							cell.Settings.ClustersContentBorderPen, cell.Settings);
					}
				}

				if (cell.PriceData.Bid < cell.PriceData.Ask)
				{
					cell.BarRect = cell.DeltaRect;
					if (filterMatched)
					{
						if (BidEjection)
						{
							DrawPriceLevel(bidEjectionColor, cell.CellBounds, cell.Canvas, isThin, useBorder,
								cell.Settings.ClustersContentBorderPen, cell.Settings);
						}

						DrawPriceLevel(AskEjection ? askEjectionColor : schemeColor, cell.DeltaRect, cell.Canvas, isThin, useBorder,
							cell.Settings.ClustersContentBorderPen, cell.Settings);
					}
					else
					{
						DrawPriceLevel(fillColor, cell.DeltaRect, cell.Canvas, isThin, useBorder,
							cell.Settings.ClustersContentBorderPen, cell.Settings);
					}
				}

				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		if (drawContent)
		{
			Action action = null;
			ClustersContentModes contentMode =
				cell.Settings.ClustersContentMode;
			// BidAskLadder mode has no room for side-by-side bid/ask text, so those content modes
			// fall back to BidXAsk here; the original mode is still read below to choose
			// alignment.
			if (cell.Settings.ClustersMode == ClustersVisualModes.BidAskLadder
			    && (contentMode == ClustersContentModes.BidAskCentered ||
			        contentMode == ClustersContentModes.BidAsk))
			{
				contentMode = ClustersContentModes.BidXAsk;
			}

			// BidXAsk text attaches to the bid and ask clusters, so they are created here
			// when the visual mode left them null.
			if (cell.Settings.ClustersContentMode == ClustersContentModes.BidXAsk && cell.BidCluster == null)
			{
				cell.BidCluster = new ClusterItem(cell.Column, cell.CellBounds);
				cell.AskCluster = new ClusterItem(cell.Column, cell.DeltaRect);
			}

			// Covers the case where only AskCluster is null, as DeltaHistogram leaves it for a
			// negative delta.
			if (cell.Settings.ClustersContentMode == ClustersContentModes.BidXAsk && cell.AskCluster == null)
			{
				cell.AskCluster = new ClusterItem(cell.Column, cell.DeltaRect);
			}

			// Each content mode picks one delegate for DeltaItem; no text is drawn at this point.
			switch (contentMode)
			{
				case ClustersContentModes.Volume:
					action = cell.DrawVolume;
					break;
				case ClustersContentModes.Trades:
					action = cell.DrawTicks;
					break;
				case ClustersContentModes.Time:
					action = cell.DrawTime;
					break;
				case ClustersContentModes.Delta:
					action = cell.DrawDelta;
					break;
				case ClustersContentModes.BidAsk:
					action = cell.DrawBidAsk;
					break;
				case ClustersContentModes.BidAskCentered:
					action = cell.DrawBidAskInverted;
					break;
				case ClustersContentModes.DeltaCentered:
				{
					var label = new ClusterLabelState();
					label.State = cell;
					// The delta text is formatted now, when the cell is built, rather than when
					// the label is drawn.
					label.Text = FormatVolumeValue(label.State.PriceData.Delta);
					// In BidAskLadder mode a zero delta draws no label.
					if (label.State.Settings.ClustersMode == ClustersVisualModes.BidAskLadder)
					{
						if (label.State.PriceData.Delta != 0m)
						{
							action = label.DrawText;
						}
					}
					else
					{
						action = label.DrawTextLabel;
					}

					break;
				}
				case ClustersContentModes.VolumeTrades:
					action = cell.DrawVolumeText;
					break;
				case ClustersContentModes.VolumeDelta:
					action = cell.DrawDeltaText;
					break;
				case ClustersContentModes.BidXAsk:
				{
					// BidXAsk attaches separate delegates to the bid and ask clusters and leaves
					// action null, so DeltaItem gets no text delegate.
					var textState = new TextDrawState();
					textState.Source = cell;
					textState.BidFormat = textState.Source.Settings.StringFormat;
					textState.AskFormat = textState.Source.Settings.StringFormat;
					if (textState.Source.Settings.ClustersMode == ClustersVisualModes.BidAskLadder)
					{
						if (textState.Source.Settings.ClustersContentMode == ClustersContentModes.BidAskCentered)
						{
							textState.BidFormat = textState.Source.Settings.StringCenterFormat;
							textState.AskFormat = textState.Source.Settings.StringCenterFormat;
						}
						else if (textState.Source.Settings.ClustersContentMode == ClustersContentModes.BidAsk)
						{
							// BidAsk in the ladder right-aligns the bid and left-aligns the ask.
							// It also shifts CellBounds 5 pixels left and DeltaRect 5 pixels right
							// on the cell, so the two numbers sit apart from the centre line.
							textState.BidFormat = textState.Source.Settings.StringRightFormat;
							textState.AskFormat = textState.Source.Settings.StringLeftFormat;
							textState.Source.CellBounds = new Rectangle(textState.Source.CellBounds.X - 5, textState.Source.CellBounds.Y,
								textState.Source.CellBounds.Width, textState.Source.CellBounds.Height);
							textState.Source.DeltaRect = new Rectangle(textState.Source.DeltaRect.X + 5, textState.Source.DeltaRect.Y,
								textState.Source.DeltaRect.Width, textState.Source.DeltaRect.Height);
						}
					}

					textState.Source.BidCluster.DrawAction = textState.DrawBid;
					textState.Source.AskCluster.DrawAction = textState.DrawAsk;
					break;
				}
				// Any unlisted content mode throws; None keeps action null.
				default:
					throw new ArgumentOutOfRangeException();
				case ClustersContentModes.None:
					break;
			}

			if (cell.DeltaItem != null)
			{
				cell.DeltaItem.DrawAction = action;
			}
		}

		// Returns the cell's DrawSelections method as a delegate bound to this cell; the
		// selections are drawn only when the caller invokes it.
		return cell.DrawSelections;
	}
}
