using BRARIVIA.Rendering.Tools;

public sealed partial class ChartRenderer
{
	/// <summary>
	/// Bid and ask of one cluster cell as two texts: the bid in the cell's left rectangle, the ask
	/// in its right one, each with the format CreateClusterDrawAction picked for the layout.
	/// </summary>
	private sealed class TextDrawState
	{
		public ClusterDrawState2 Source;
		public RenderStringFormat BidFormat;
		public RenderStringFormat AskFormat;

		internal void DrawBid()
		{
			Source.Canvas.DrawString(Source.Owner.FormatVolumeValue(Source.PriceData.Bid), Source.Font, Source.TextColor, Source.CellBounds, BidFormat);
		}

		internal void DrawAsk()
		{
			Source.Canvas.DrawString(Source.Owner.FormatVolumeValue(Source.PriceData.Ask), Source.Font, Source.TextColor, Source.DeltaRect, AskFormat);
		}
	}
}
