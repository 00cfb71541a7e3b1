/*
 * Base for the response classes here; each inherits code and msg, both kept as strings.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.RestMessages {
	public class RestResponse {
		#region Public Properties

		[JsonProperty("code")]
		public string Code { get; set; }

		[JsonProperty("msg")]
		public string Message { get; set; }

		#endregion
	}
}
