/*
 * Models an orderbook channel message, where FtxDomResponse wraps a Depth under "data".
 * FtxJsonConverter creates it for "orderbook" messages. Time and Checksum are not nullable, so a
 * missing value stays 0.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages
{
	public class Depth
	{
		[JsonProperty("time")]
		public decimal Time { get; set; }
		
		[JsonProperty("checksum")]
		public long Checksum { get; set; }

		/// <summary>
		/// Each inner array holds one book level exactly as received; its length is not checked
		/// here.
		/// </summary>
		[JsonProperty("bids")]
		public decimal[][] Bids { get; set; }
		
		[JsonProperty("asks")]
		public decimal[][] Asks { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }

	}

	public class FtxDomResponse : FtxSubscriptionsResponse
	{
		[JsonProperty("data")]
		public Depth Data { get; set; }
	}
}
