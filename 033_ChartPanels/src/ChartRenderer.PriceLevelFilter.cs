/*
 * Tests whether a selection's price range, ends included, contains PriceThreshold.
 */
using OBVENO.Indicators;

public sealed partial class ChartRenderer
{
	private sealed class PriceLevelFilter
	{
		public decimal PriceThreshold;

		internal bool ContainsPrice(PriceSelectionValue val)
		{
			return val.MaximumPrice >= PriceThreshold && val.MinimumPrice <= PriceThreshold;
		}
	}
}
