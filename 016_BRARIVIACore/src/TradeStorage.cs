using BRARIVIA.Core.Models;

internal sealed class TradeStorage : DepthStorageBase<Trade>
{
	/// <summary>
	/// Upper bound on the number of trade entries held by this storage.
	/// </summary>
	protected override int MaxEntries()
	{
		return 100000;
	}
}
