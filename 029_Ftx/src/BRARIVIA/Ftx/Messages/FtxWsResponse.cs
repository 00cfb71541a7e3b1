using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages
{
	/// <summary>
	/// A websocket message of the exchange: its type ("subscribed", "unsubscribed", "update", "partial"), channel
	/// and market.
	/// </summary>
	public class FtxWsResponse
	{
		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("channel")]
		public string Channel { get; set; }

		[JsonProperty("market")]
		public string Market { get; set; }
	}
}
