using Newtonsoft.Json;

using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Position;

/// <summary>
/// Row of the position table; a message of its own too. Prices and profits are null where the
/// exchange sends none (a flat position has no entry price).
/// </summary>
internal class Data : BaseResponse
{
	public Data() : base(MessageChannelTypes.Position)
	{
	}

	[JsonProperty("account", NullValueHandling = NullValueHandling.Ignore)]
	public long Account { get; set; }

	[JsonProperty("symbol", NullValueHandling = NullValueHandling.Ignore)]
	public string Symbol { get; set; }

	[JsonProperty("currentQty", NullValueHandling = NullValueHandling.Ignore)]
	public decimal CurrentQty { get; set; }

	[JsonProperty("avgEntryPrice", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? AvgEntryPrice { get; set; }

	[JsonProperty("unrealisedPnl", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? UnrealisedPnl { get; set; }

	[JsonProperty("realisedPnl", NullValueHandling = NullValueHandling.Ignore)]
	public decimal? RealisedPnl { get; set; }
}
