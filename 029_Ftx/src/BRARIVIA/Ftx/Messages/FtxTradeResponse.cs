using System;
using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages
{
	/// <summary>
	/// One fill of the account's order.
	/// </summary>
	public class FtxFill
	{
		[JsonProperty("market")]
		public string Market { get; set; }

		[JsonProperty("orderId")]
		public long OrderId { get; set; }

		[JsonProperty("tradeId")]
		public long TradeId { get; set; }

		[JsonProperty("price")]
		public decimal Price { get; set; }

		[JsonProperty("size")]
		public decimal Size { get; set; }

		[JsonProperty("time")]
		public DateTime Time { get; set; }

		[JsonProperty("fee")]
		public decimal Fee { get; set; }

		[JsonProperty("feeCurrency")]
		public string FeeCurrency { get; set; }
	}

	/// <summary>
	/// Built for the "fills" channel: one fill of the account.
	/// </summary>
	public class FtxTradeResponse : FtxSubscriptionsResponse
	{
		[JsonProperty("data")]
		public FtxFill Trade { get; set; }
	}
}
