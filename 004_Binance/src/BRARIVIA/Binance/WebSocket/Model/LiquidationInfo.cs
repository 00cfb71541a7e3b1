/*
 * Holds one liquidation order from a websocket message, mapping its single-letter JSON keys onto
 * named properties. Enum fields are read from their string names, and the trade time is turned
 * into a DateTime by the epoch converter.
 */
namespace BRARIVIA.Binance.WebSocket.Model
{
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    internal class LiquidationInfo
    {
        public LiquidationInfo()
        {
        }

        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "s")]
        public string Symbol { get; set; }

        /// <summary>
        /// The "S" key differs from "s" above only in case. Json.NET matches an exact property name
        /// before trying a case-insensitive one, so each key lands on its own property. With
        /// NullValueHandling.Ignore, a JSON null leaves Side at its default enum value.
        /// </summary>
        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "S", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BRARIVIA.Binance.Common.OrderSides Side { get; set; }

        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "o", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BRARIVIA.Binance.Common.OrderTypes Type { get; set; }

        [DataMember(Order = 4)]
        [JsonProperty(PropertyName = "f", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BRARIVIA.Binance.Common.TimeInForce TimeInForce { get; set; }

        /// <summary>
        /// Price, AveragePrice and the fill quantities below lack NullValueHandling.Ignore. A JSON
        /// null for them cannot be stored in a non-nullable decimal and fails deserialization,
        /// whereas a null "q" is skipped and leaves zero.
        /// </summary>
        [DataMember(Order = 5)]
        [JsonProperty(PropertyName = "q", NullValueHandling = NullValueHandling.Ignore)]
        public decimal OriginalQuantity { get; set; }

        [DataMember(Order = 6)]
        [JsonProperty(PropertyName = "p")]
        public decimal Price { get; set; }

        [DataMember(Order = 7)]
        [JsonProperty(PropertyName = "ap")]
        public decimal AveragePrice { get; set; }

        [DataMember(Order = 8)]
        [JsonProperty(PropertyName = "X", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BRARIVIA.Binance.Common.OrderStatuses OrderStatus { get; set; }

        [DataMember(Order = 9)]
        [JsonProperty(PropertyName = "l")]
        public decimal OrderLastFilledQuantity { get; set; }

        [DataMember(Order = 10)]
        [JsonProperty(PropertyName = "z")]
        public decimal OrderFilledAccumulatedQuantity { get; set; }

        /// <summary>
        /// The "T" number goes through EpochTimeConverter rather than straight into the DateTime.
        /// </summary>
        [DataMember(Order = 11)]
        [JsonProperty(PropertyName = "T")]
        [JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
        public System.DateTime OrderTradeTime { get; set; }
    }
}
