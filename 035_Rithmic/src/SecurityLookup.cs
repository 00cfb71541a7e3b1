using System;

using OBVENO.DataFeedsCore;

/// <summary>
/// One security search: handed to the engine as the context of its price increment and reference data requests,
/// it gathers both answers until ProcessRefDataMessage builds the security from them.
/// </summary>
internal sealed class SecurityLookup
{
	public SecurityLookup(SecurityFilter originalFilter)
	{
		OriginalFilter = originalFilter;
	}

	public SecurityFilter OriginalFilter { get; }

	public string Symbol { get; set; }

	public string Exchange { get; set; }

	public string ContractCacheKey { get; set; }

	public string Instrument { get; set; }

	public decimal TickSize { get; set; }

	public decimal TickCost { get; set; }

	public decimal TickCostFullSize { get; set; }

	public DateTime Expiration { get; set; }

	public bool PriceIncrReceived { get; set; }

	public bool RefDataReceived { get; set; }

	public bool IsError { get; set; }
}
