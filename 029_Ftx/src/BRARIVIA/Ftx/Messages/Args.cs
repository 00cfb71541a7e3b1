/*
 * Fields of an authentication payload: the key, the signature, a time value and the subaccount,
 * each under its serialized JSON name.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages
{
	public class Args
	{
		[JsonProperty("key")]
		public string Key { get; set; }

		[JsonProperty("sign")]
		public string Sign { get; set; }

		[JsonProperty("time")]
		public long Time { get; set; }

		[JsonProperty("subaccount")]
		public string Subaccount { get; set; }
	}
}
