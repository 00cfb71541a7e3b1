/*
 * A single quote row that Newtonsoft.Json fills from the fields of a JSON object: timestamp,
 * symbol, and best bid and ask price and size.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.WebSocket.V1.Quotes
{
	internal class Data
	{
		/// <summary>
		/// With NullValueHandling.Ignore, a JSON null leaves the property at its default, so a
		/// missing price reads as 0 and a missing timestamp as DateTime.MinValue.
		/// </summary>
		[JsonProperty("timestamp", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime Timestamp { get; set; }
		[JsonProperty("symbol", NullValueHandling = NullValueHandling.Ignore)]
		public string Symbol { get; set; }
		[JsonProperty("bidSize", NullValueHandling = NullValueHandling.Ignore)]
		public decimal BidSize { get; set; }
		[JsonProperty("bidPrice", NullValueHandling = NullValueHandling.Ignore)]
		public decimal BidPrice { get; set; }
		[JsonProperty("askPrice", NullValueHandling = NullValueHandling.Ignore)]
		public decimal AskPrice { get; set; }
		[JsonProperty("askSize", NullValueHandling = NullValueHandling.Ignore)]
		public decimal AskSize { get; set; }
	}
}
