/*
 * Reads a margin account reply, whose userAssets list becomes MarginBalanceData entries that are
 * usable through IBalanceData.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

internal class MarginAccountData
{
	[JsonProperty(PropertyName = "userAssets")]
	public IEnumerable<MarginBalanceData>? UserAssets { get; set; }
}

internal class MarginBalanceData : BRARIVIA.Binance.Common.IBalanceData
{
	/// <summary>
	/// The symbol
	/// </summary>
	[JsonProperty(PropertyName = "asset")]
	public string? Asset { get; set; }
	/// <summary>
	/// Free
	/// </summary>
	[JsonProperty(PropertyName = "free")]
	public decimal Free { get; set; }
	/// <summary>
	/// Locked
	/// </summary>
	[JsonProperty(PropertyName = "locked")]
	public decimal Locked { get; set; }
	/// <summary>
	/// None of these properties sets NullValueHandling, so Newtonsoft raises an error if a decimal
	/// arrives as JSON null rather than defaulting it to 0.
	/// </summary>
	[JsonProperty(PropertyName = "netAsset")]
	public decimal NetAsset { get; set; }
}
