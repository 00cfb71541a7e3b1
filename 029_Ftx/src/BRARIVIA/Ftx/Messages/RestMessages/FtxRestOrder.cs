/*
 * Order record read from a REST reply, with each JSON key mapped to a typed property by
 * Newtonsoft.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages
{
    public class FtxRestOrder
    {
        [Newtonsoft.Json.JsonProperty("id")]
		public long Id { get; set; }
		[Newtonsoft.Json.JsonProperty("clientId")]
		public string ClientId { get; set; }
		[Newtonsoft.Json.JsonProperty("market")]
		public string Market { get; set; }
        [Newtonsoft.Json.JsonProperty("type")]
		public string Type { get; set; }
		[Newtonsoft.Json.JsonProperty("side")]
		public string Side { get; set; }
		/// <summary>
		/// Price, Size, FilledSize and RemainingSize are non-nullable decimals, so a JSON null in
		/// any of them makes Newtonsoft throw and the whole order fails to parse.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("price")]
		public decimal Price { get; set; }
		[Newtonsoft.Json.JsonProperty("size")]
		public decimal Size { get; set; }
        [Newtonsoft.Json.JsonProperty("status")]
        public string Status { get; set; }
        [Newtonsoft.Json.JsonProperty("filledSize")]
		public decimal FilledSize { get; set; }
		/// <summary>
		/// The class does not check that FilledSize plus RemainingSize equals Size; it keeps
		/// whatever the reply holds.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("remainingSize")]
		public decimal RemainingSize { get; set; }
        [Newtonsoft.Json.JsonProperty("reduceOnly")]
		public bool ReduceOnly { get; set; }
        [Newtonsoft.Json.JsonProperty("liquidation")]
		public bool Liquidation { get; set; }
        /// <summary>
        /// Typed as object, so Newtonsoft keeps whatever the JSON holds here, such as a number or
        /// null, and callers must test and convert it before doing arithmetic.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("avgFillPrice")]
		public object AvgFillPrice { get; set; }
        [Newtonsoft.Json.JsonProperty("postOnly")]
		public bool PostOnly { get; set; }
        [Newtonsoft.Json.JsonProperty("ioc")]
		public bool Ioc { get; set; }
		[Newtonsoft.Json.JsonProperty("createdAt")]
		public System.DateTime CreatedAt { get; set; }
		[Newtonsoft.Json.JsonProperty("future")]
		public string Future { get; set; }
    }
}
