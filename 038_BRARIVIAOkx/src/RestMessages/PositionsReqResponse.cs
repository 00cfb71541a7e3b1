/*
 * Extends the code-and-message response with positions from data, reusing the push-message
 * position type.
 */
using Newtonsoft.Json;
using BRARIVIA.Okx.WsMessages.Pushes;

namespace BRARIVIA.Okx.RestMessages {
	public class PositionsReqResponse : RestResponse {
		#region Public Properties

		[JsonProperty("data")]
		public OkxPosition[] Positions { get; set; }

		#endregion
	}
}
