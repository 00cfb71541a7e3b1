/*
 * A single trade row that Newtonsoft.Json fills from JSON: timestamp, side, symbol, size and
 * price.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.WebSocket.V1.Trade
{
	internal class Data
	{
		[JsonProperty(PropertyName = "timestamp", NullValueHandling = NullValueHandling.Ignore)]
		public DateTime Timestamp { get; set; }
		/// <summary>
		/// Side stays a raw string and is not parsed into an enum here.
		/// </summary>
		[JsonProperty(PropertyName = "side", NullValueHandling = NullValueHandling.Ignore)]
		public string Side { get; set; }
		[JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
		public string Symbol { get; set; }
		/// <summary>
		/// The JSON field "size" is read into Amount; a null leaves it at 0.
		/// </summary>
		[JsonProperty(PropertyName = "size", NullValueHandling = NullValueHandling.Ignore)]
		public decimal Amount { get; set; }
		[JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
		public decimal Price { get; set; }
	}
}
