/*
 * Reads data into an array of the push-message order type, alongside code and message.
 */
using Newtonsoft.Json;
using BRARIVIA.Okx.WsMessages.Pushes;

namespace BRARIVIA.Okx.RestMessages {
	public class OrdersResponse : RestResponse {
		#region Public Properties

		[JsonProperty("data")]
		public OkxOrder[] Orders { get; set; }

		#endregion
	}
}
