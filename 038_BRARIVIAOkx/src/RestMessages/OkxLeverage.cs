/*
 * Carries one leverage setting as four JSON string fields; the lever value is never converted to a
 * number here.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages {
	public class OkxLeverage {
		#region Public Properties

		[JsonProperty("instId")]
		public string InstId { get; set; }

		[JsonProperty("mgnMode")]
		public string MgnMode { get; set; }

		[JsonProperty("posSide")]
		public string PosSide { get; set; }

		[JsonProperty("lever")]
		public string Lever { get; set; }

		#endregion
	}
}
