/*
 * Describes one order for Newtonsoft to serialize, with every field sent as a string.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages {
	public class PlaceOrderRequest {
		#region Public Properties

		[JsonProperty("instId")]
		public string InstId { get; set; }

		[JsonProperty("tdMode")]
		public string TdMode { get; set; }

		[JsonProperty("clOrdId")]
		public string ClOrdId { get; set; }

		[JsonProperty("side")]
		public string Side { get; set; }

		[JsonProperty("ordType")]
		public string OrdType { get; set; }

		[JsonProperty("px")]
		public string Price { get; set; }

		[JsonProperty("sz")]
		public string Size { get; set; }
		
		/// <summary>
		/// ReduceOnly is a string, not a bool, so whatever text is set is written as is; price and
		/// size go out as px and sz.
		/// </summary>
		[JsonProperty("reduceOnly")]
		public string ReduceOnly { get; set; }
		
		[JsonProperty("tgtCcy")]
		public string TgtCcy { get; set; }
		
		[JsonProperty("tag")]
		public string Tag { get; set; }

		#endregion
	}
}
