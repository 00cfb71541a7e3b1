/*
 * Holds the result for one order in an order request: client, algo and exchange order ids plus a
 * tag.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages {
	public class OkxOrderResult {
		#region Public Properties
		
		[JsonProperty("clOrdId")]
		public string ClOrdId { get; set; }
		
		[JsonProperty("algoId")]
		public string AlgoId { get; set; }
		
		[JsonProperty("ordId")]
		public string OrdId { get; set; }

		[JsonProperty("tag")]
		public string Tag { get; set; }

		/// <summary>
		/// sCode and sMsg stay raw strings, and nothing here decides whether they mean success.
		/// </summary>
		[JsonProperty("sCode")]
		public string SCode { get; set; }

		[JsonProperty("sMsg")]
		public string SMsg { get; set; }

		#endregion
	}
}
