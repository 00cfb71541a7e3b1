/*
 * Carries the API key, passphrase, timestamp and signature as JSON strings; the signature is taken
 * as given and is not computed here.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages {
	public class AccountData {
		#region Public Properties

		[JsonProperty("apiKey")]
		public string ApiKey { get; set; }

		[JsonProperty("passphrase")]
		public string Passphrase { get; set; }

		[JsonProperty("timestamp")]
		public string Timestamp { get; set; }

		[JsonProperty("sign")]
		public string Sign { get; set; }

		#endregion
	}
}
