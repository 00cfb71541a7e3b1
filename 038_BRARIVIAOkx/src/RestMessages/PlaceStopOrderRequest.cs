/*
 * Describes one stop order for serialization. Beside the plain order fields it carries an order
 * price and separate stop-loss fields, all as strings.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages {
	public class PlaceStopOrderRequest {
		#region Public Properties

		[JsonProperty("instId")]
		public string InstId { get; set; }

		[JsonProperty("clOrdId")]
		public string ClOrdId { get; set; }

		[JsonProperty("tdMode")]
		public string TdMode { get; set; }

		[JsonProperty("side")]
		public string Side { get; set; }

		[JsonProperty("ordType")]
		public string OrdType { get; set; }

		[JsonProperty("sz")]
		public string Size { get; set; }

		[JsonProperty("orderPx")]
		public string OrderPx { get; set; }

		/// <summary>
		/// The stop-loss trigger price, stop-loss order price and trigger price type are set
		/// independently, and nothing in this class checks that they agree.
		/// </summary>
		[JsonProperty("slTriggerPx")]
		public string SlTriggerPx { get; set; }

		[JsonProperty("slOrdPx")]
		public string SlOrdPx { get; set; }

		[JsonProperty("slTriggerPxType")]
		public string SlTriggerPxType { get; set; }

		[JsonProperty("tgtCcy")]
		public string TgtCcy { get; set; }

		[JsonProperty("reduceOnly")]
		public string ReduceOnly { get; set; }

		[JsonProperty("tag")]
		public string Tag { get; set; }

		#endregion
	}
}
