/*
 * Holds one fee-rate record read from JSON. Every value, including the maker and taker rates, is
 * kept as a string, so callers must parse the numbers themselves.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages {
	public class OkxFee {
		#region Public Properties

		[JsonProperty("category")]
		public string Category { get; set; }

		[JsonProperty("delivery")]
		public string Delivery { get; set; }

		[JsonProperty("exercise")]
		public string Exercise { get; set; }

		[JsonProperty("instType")]
		public string InstType { get; set; }

		[JsonProperty("level")]
		public string Level { get; set; }

		[JsonProperty("maker")]
		public string Maker { get; set; }

		[JsonProperty("makerU")]
		public string MakerU { get; set; }

		[JsonProperty("makerUSDC")]
		public string MakerUSDC { get; set; }

		[JsonProperty("taker")]
		public string Taker { get; set; }

		[JsonProperty("takerU")]
		public string TakerU { get; set; }

		[JsonProperty("takerUSDC")]
		public string TakerUSDC { get; set; }

		/// <summary>
		/// The JSON key ts is read into Time and stays unparsed text.
		/// </summary>
		[JsonProperty("ts")]
		public string Time { get; set; }

		#endregion
	}
}
