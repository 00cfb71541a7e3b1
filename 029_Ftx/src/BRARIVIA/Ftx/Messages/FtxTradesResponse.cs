using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages
{
	/// <summary>
	/// Built for the "trades" channel: the market's trades.
	/// </summary>
	public class FtxTradesResponse : FtxSubscriptionsResponse
	{
		[JsonProperty("data")]
		public Trade[] Data { get; set; }
	}
}
