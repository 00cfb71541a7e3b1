using Newtonsoft.Json;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders
{
    /// <summary>
    /// Cancel command body. Null fields are dropped from the JSON, so only the identifiers that are
    /// set are sent.
    /// </summary>
    class CancelOrderRequest : OrderRequestBase
    {
        public CancelOrderRequest() : base("oc")
        {
        }

        /// <summary>
        ///     `null` to cancel by  order_cid (Optional)
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id { get; set; }

        /// <summary>
        ///     `null` to cancel by order ID (Optional)
        /// </summary>
        [JsonProperty(PropertyName = "cid", NullValueHandling = NullValueHandling.Ignore)]
        public long? ClientId { get; set; }

        /// <summary>
        ///     `yyy-MM-dd` (Optional) or null to cancel by ID
        /// </summary>
        [JsonProperty(PropertyName = "cid_date", NullValueHandling = NullValueHandling.Ignore)]
        public string ClientIdDateString { get; set; }
    }
}
