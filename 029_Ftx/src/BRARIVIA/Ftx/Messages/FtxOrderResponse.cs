using Newtonsoft.Json;
using BRARIVIA.Ftx.Messages.RestMessages;

namespace BRARIVIA.Ftx.Messages
{
	/// <summary>
	/// Built for the "orders" channel: the new state of one order of the account.
	/// </summary>
	public class FtxOrderResponse : FtxSubscriptionsResponse
	{
		[JsonProperty("data")]
		public FtxOrder Data { get; set; }
	}
}
