using BRARIVIA.Core.Models;

internal sealed class MarketDepthStorage : DepthStorageBase<MarketDepth>
{
	/// <summary>
	/// Caps how many entries one order-book snapshot keeps in storage.
	/// </summary>
	protected override int DepthLimit => 100000;
}
