/*
 * Maps a JSON order record onto flat properties and exposes them through IOrderDetails. Json.NET
 * fills each property from the key of the same name. Every attribute sets
 * NullValueHandling.Ignore, so a JSON null is skipped and the value-type properties keep their
 * defaults (0, false, DateTime.MinValue) instead of failing the read.
 */
using Newtonsoft.Json;
using System;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class OrderDataResultBase : IOrderDetails
    {
        [JsonProperty(PropertyName = "OrderUuid", NullValueHandling = NullValueHandling.Ignore)]
        public string OrderUuid { get; set; }
        [JsonProperty(PropertyName = "Exchange", NullValueHandling = NullValueHandling.Ignore)]
        public string Exchange { get; set; }
        [JsonProperty(PropertyName = "OrderType", NullValueHandling = NullValueHandling.Ignore)]
        public string OrderType { get; set; }
        [JsonProperty(PropertyName = "Quantity", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Quantity { get; set; }
        /// <summary>
        /// QuantityRemaining is read separately from Quantity, and nothing here derives a filled
        /// amount from the two.
        /// </summary>
        [JsonProperty(PropertyName = "QuantityRemaining", NullValueHandling = NullValueHandling.Ignore)]
        public decimal QuantityRemaining { get; set; }
        [JsonProperty(PropertyName = "Limit", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Limit { get; set; }
        [JsonProperty(PropertyName = "CommissionPaid", NullValueHandling = NullValueHandling.Ignore)]
        public decimal CommissionPaid { get; set; }
        [JsonProperty(PropertyName = "Price", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Price { get; set; }
        [JsonProperty(PropertyName = "PricePerUnit", NullValueHandling = NullValueHandling.Ignore)]
        public decimal PricePerUnit { get; set; }
        [JsonProperty(PropertyName = "Opened", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Opened { get; set; }
        /// <summary>
        /// A null or missing Closed leaves DateTime.MinValue, so that is the value to test for when
        /// an order has no close time.
        /// </summary>
        [JsonProperty(PropertyName = "Closed", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Closed { get; set; }
        [JsonProperty(PropertyName = "CancelInitiated", NullValueHandling = NullValueHandling.Ignore)]
        public bool CancelInitiated { get; set; }
        [JsonProperty(PropertyName = "ImmediateOrCancel", NullValueHandling = NullValueHandling.Ignore)]
        public bool ImmediateOrCancel { get; set; }
        [JsonProperty(PropertyName = "IsConditional", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsConditional { get; set; }
        [JsonProperty(PropertyName = "Condition", NullValueHandling = NullValueHandling.Ignore)]
        public string Condition { get; set; }
        [JsonProperty(PropertyName = "ConditionTarget", NullValueHandling = NullValueHandling.Ignore)]
        public string ConditionTarget { get; set; }
        /// <summary>
        /// Unlike the other bool flags, IsOpen is nullable, so a null or missing value stays null
        /// rather than becoming false.
        /// </summary>
        [JsonProperty(PropertyName = "IsOpen", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsOpen { get; set; }
    }
}
