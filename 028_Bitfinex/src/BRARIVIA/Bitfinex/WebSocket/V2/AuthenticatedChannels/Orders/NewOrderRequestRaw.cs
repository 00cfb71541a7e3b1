using Newtonsoft.Json;
using System;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders
{
    /// <summary>
    /// New-order command body. Every nullable field set to null is left out of the JSON, so only
    /// the options that are filled in are sent.
    /// </summary>
    class NewOrderRequestRaw : OrderRequestBase
    {
        public NewOrderRequestRaw() : base("on")
        {
        }

        /// <summary>
        ///     Group order ID (Optional)
        /// </summary>
        [JsonProperty(PropertyName = "gid", NullValueHandling = NullValueHandling.Ignore)]
        public int? GroupId { get; set; }

        /// <summary>
        ///     Client order ID (Optional)
        /// </summary>
        [JsonProperty(PropertyName = "cid", NullValueHandling = NullValueHandling.Ignore)]
        public long ClientId { get; set; }

        /// <summary>
        ///     Order type to send:
        ///     `LIMIT`, `MARKET`, `STOP`, `TRAILING STOP`, `EXCHANGE MARKET`, `EXCHANGE LIMIT`, `EXCHANGE STOP`, `EXCHANGE TRAILING STOP`, `FOK`, `EXCHANGE FOK`.
        /// </summary>
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        /// <summary>
        ///     Symbol of the order (described in `Webservice/websocket`)
        /// </summary>
        [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
        public string Symbol { get; set; }

        /// <summary>
        ///     Amount to buy or sell (positive to buy, negative to sell)
        /// </summary>
        [JsonProperty(PropertyName = "amount", NullValueHandling = NullValueHandling.Ignore)]
        public string Amount { get; set; }

        /// <summary>
        ///     Price to buy or sell at. May be omitted for market orders.
        /// </summary>
        [JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
        public string Price { get; set; }

        /// <summary>
        ///     Trailing Price
        /// </summary>
        [JsonProperty(PropertyName = "price_trailing", NullValueHandling = NullValueHandling.Ignore)]
        public string PriceTrailing { get; set; }

        /// <summary>
        ///     Auxiliary Limit price (for `STOP LIMIT`)
        /// </summary>
        [JsonProperty(PropertyName = "price_aux_limit", NullValueHandling = NullValueHandling.Ignore)]
        public string PriceAuxLimit { get; set; }

        /// <summary>
        ///     OCO stop price
        /// </summary>
        [JsonProperty(PropertyName = "price_oco_stop", NullValueHandling = NullValueHandling.Ignore)]
        public string PriceOCOStop { get; set; }


        /// <summary>
        /// Omitted when null. When set, it is sent as a plain integer, not as an enum name.
        /// </summary>
        [JsonProperty(PropertyName = "flags", NullValueHandling = NullValueHandling.Ignore)]
        public int? Flags { get; set; }
    }
}
