/*
 * Extends the code-and-message response with the per-order results under data.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages {
	public class OrderReqResponse : RestResponse {
		#region Public Properties

		[JsonProperty("data")]
		public OkxOrderResult[] Orders { get; set; }

		#endregion
	}
}
