/*
 * Chooses what market data a replay feeds in: candles or trades, with generated best prices, or
 * trades with depth of market.
 */
using System.ComponentModel.DataAnnotations;
using BRARIVIA.Localization;

namespace BRARIVIA.Platform.DataFeedManager.Replay;

public enum ReplayMarketDataTypes
{
	/// <summary>
	/// Each Display attribute takes resource keys through nameof, so the name and description shown
	/// are localized strings looked up in Strings.
	/// </summary>
	[Display(Name = nameof(Strings.ReplayByCandlesAndGeneratedBestPrices), Description = nameof(Strings.ReplayByCandlesAndGeneratedBestPricesDescription), ResourceType = typeof(Strings))]
	CandlesAndGeneratedBestPrices,

	[Display(Name = nameof(Strings.ReplayByTicksAndGeneratedBestPrices), Description = nameof(Strings.ReplayByTicksAndGeneratedBestPricesDescription), ResourceType = typeof(Strings))]
	TradesAndGeneratedBestPrices,

	[Display(Name = nameof(Strings.ReplayByTicksAndDOM), Description = nameof(Strings.ReplayByTicksAndDOMDescription), ResourceType = typeof(Strings))]
	TradesAndDepths
}
