/*
 * Carries the state for drawing one cluster-chart cell as public fields that callers fill before
 * calling a draw method: canvas, owning renderer, price data, fonts, colors and rectangles. The
 * single-value methods format one PriceData figure through the owner's FormatVolumeValue and draw
 * it left-aligned in BarRect. The bid/ask methods format both sides and pass them to DrawSideTexts
 * along with the fonts, highlight color and back and border colors.
 */
using System.Collections.Generic;
using System.Drawing;

using OBVENO.Indicators;
using OBVENO.Types;
using SyveFen;
using SyveFen.Chartingg;

using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;

#nullable enable

public sealed partial class ChartRenderer
{
	private sealed partial class ClusterDrawState2
	{
		public RenderContext Canvas;
		public ChartRenderer Owner;
		public PriceInfo PriceData;
		public RenderFont Font;
		public Color TextColor;
		public Rectangle BarRect;
		public ClusterSettings Settings;
		public RenderFont BoldFont;
		public RenderFont HighlightFont;
		public Color HighlightColor;
		public Color BackColor;
		public Color BorderColor;
		public Rectangle CellBounds;
		public Rectangle DeltaRect;
		public bool IsHighlighted;
		public int Level;
		public int Column;
		public List<PriceSelectionValue?> Levels;
		public ClusterItem BidCluster;
		public ClusterItem AskCluster;
		public ClusterItem DeltaItem;

		internal void DrawVolume()
		{
			Canvas.DrawString(Owner.FormatVolumeValue(PriceData.Vol), Font, TextColor, BarRect,
				Settings.StringLeftFormat);
		}

		internal void DrawTicks()
		{
			Canvas.DrawString(Owner.FormatVolumeValue(PriceData.Ticks), Font, TextColor, BarRect,
				Settings.StringLeftFormat);
		}

		/// <summary>
		/// Time is formatted by the same FormatVolumeValue as volume and ticks.
		/// </summary>
		internal void DrawTime()
		{
			Canvas.DrawString(Owner.FormatVolumeValue(PriceData.Time), Font, TextColor, BarRect,
				Settings.StringLeftFormat);
		}

		internal void DrawDelta()
		{
			Canvas.DrawString(Owner.FormatVolumeValue(PriceData.Delta), Font, TextColor, BarRect,
				Settings.StringLeftFormat);
		}

		internal void DrawBidAsk()
		{
			ChartRenderExtensions.DrawSideTexts(Canvas, Owner.FormatVolumeValue(PriceData.Bid), Owner.FormatVolumeValue(PriceData.Ask), Font, BoldFont, HighlightFont, HighlightColor, BarRect, true, BackColor, BorderColor, Settings.StringFormat, true, true);
		}

		/// <summary>
		/// Identical to DrawBidAsk except that the boolean passed right after BarRect is false
		/// instead of true.
		/// </summary>
		internal void DrawBidAskInverted()
		{
			ChartRenderExtensions.DrawSideTexts(Canvas, Owner.FormatVolumeValue(PriceData.Bid), Owner.FormatVolumeValue(PriceData.Ask), Font, BoldFont, HighlightFont, HighlightColor, BarRect, false, BackColor, BorderColor, Settings.StringFormat, true, true);
		}
	}
}
