using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Wallet;

/// <summary>
/// Row of the wallet table: the account and its balance in satoshi.
/// </summary>
internal class Data
{
	[JsonProperty("account", NullValueHandling = NullValueHandling.Ignore)]
	public long Account { get; set; }

	[JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
	public decimal Amount { get; set; }
}
