using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages
{
	/// <summary>
	/// A request on the websocket: its operation ("ping", "login", "subscribe", "unsubscribe").
	/// </summary>
	public class FtxWsRequest
	{
		[JsonProperty("op")]
		public string Operation { get; set; }
	}

	/// <summary>
	/// The login request, signed with the API secret.
	/// </summary>
	public class FtxWsAuth : FtxWsRequest
	{
		public FtxWsAuth()
		{
			Operation = "login";
		}

		[JsonProperty("args")]
		public Args Args { get; set; }
	}

	/// <summary>
	/// Subscribes to a channel, or unsubscribes from it.
	/// </summary>
	public class FtxSubscriptionRequest : FtxWsRequest
	{
		public FtxSubscriptionRequest(bool subscribe)
		{
			Operation = subscribe ? "subscribe" : "unsubscribe";
		}

		[JsonProperty("channel")]
		public string Channel { get; set; }

		[JsonProperty("subaccount", NullValueHandling = NullValueHandling.Ignore)]
		public string Subaccount { get; set; }
	}

	/// <summary>
	/// Subscribes to a market's channel ("trades", "ticker", "orderbook"), or unsubscribes from it.
	/// </summary>
	public class FtxTickSubscriptionRequest : FtxSubscriptionRequest
	{
		public FtxTickSubscriptionRequest(bool subscribe) : base(subscribe)
		{
		}

		[JsonProperty("market")]
		public string Market { get; set; }
	}
}
