using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.SignalR.Model
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class OrderDelta : IOrderDetails
    {
        // Unique identifier of order.
        [JsonProperty(PropertyName = "U", NullValueHandling = NullValueHandling.Ignore)]
		public string Uuid { get; set; }

        // Internal id of order
        // Note: Do not use!
        [JsonProperty(PropertyName = "I")]
        public long Id { get; set; }

        // Unique identifier of SELL order which order matched against.
        [JsonProperty(PropertyName = "OU", NullValueHandling = NullValueHandling.Ignore)]
        public string OrderUuid { get; set; }

        // Name of the market of order.
        [JsonProperty(PropertyName = "E", NullValueHandling = NullValueHandling.Ignore)]
        public string Exchange { get; set; }

        // Type of order.
        [JsonProperty(PropertyName = "OT", NullValueHandling = NullValueHandling.Ignore)]
        public string OrderType { get; set; }

        // Quantity of order.
        [JsonProperty(PropertyName = "Q", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Quantity { get; set; }

        // Quantity remained of order.
        [JsonProperty(PropertyName = "q", NullValueHandling = NullValueHandling.Ignore)]
        public decimal QuantityRemaining { get; set; }

        // Limit of order.
        [JsonProperty(PropertyName = "X", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Limit { get; set; }

        // Commission paid.
        [JsonProperty(PropertyName = "n", NullValueHandling = NullValueHandling.Ignore)]
        public decimal CommissionPaid { get; set; }

        // Price of order.
        [JsonProperty(PropertyName = "P", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Price { get; set; }

        // Price per unit of order.
        // Note: Same as Price if order is SELL.
        [JsonProperty(PropertyName = "PU", NullValueHandling = NullValueHandling.Ignore)]
        public decimal PricePerUnit { get; set; }

        // The time the order was initialized.
        [JsonProperty(PropertyName = "Y", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime Opened { get; set; }

        // The time the order was closed.
        [JsonProperty(PropertyName = "C", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime Closed { get; set; }

        // Status of order.
        [JsonProperty(PropertyName = "i", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsOpen { get; set; }

        // Indicates whether cancel was initiated on order.
        [JsonProperty(PropertyName = "CI", NullValueHandling = NullValueHandling.Ignore)]
        public bool CancelInitiated { get; set; }

        // "immediate-or-cancel" option chosen by user uring placement of order.
        [JsonProperty(PropertyName = "K", NullValueHandling = NullValueHandling.Ignore)]
        public bool ImmediateOrCancel { get; set; }

        // Status of order.
        [JsonProperty(PropertyName = "k", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsConditional { get; set; }

        // Type of condition chosen during placement of order.
        [JsonProperty(PropertyName = "J", NullValueHandling = NullValueHandling.Ignore)]
        public string Condition { get; set; }

        // Target of price.
        [JsonProperty(PropertyName = "j", NullValueHandling = NullValueHandling.Ignore)]
        public string ConditionTarget { get; set; }

        // The time the order was updated.
        [JsonProperty(PropertyName = "u", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime Updated { get; set; }
    }
}
