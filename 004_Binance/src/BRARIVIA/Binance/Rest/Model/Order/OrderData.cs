/*
 * A JSON model of one order, mapping the exchange's field names onto typed properties. Status,
 * TimeInForce and Type are read as enum names through StringEnumConverter. The two timestamps go
 * through EpochTimeConverter. Where NullValueHandling.Ignore is set, a JSON null leaves the
 * default value: 0, false, null or the default DateTime.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BRARIVIA.Binance.Common;
using System;
using Utils.Common.Serialization;

namespace BRARIVIA.Binance.Rest.Model.Order
{
    internal class OrderData
    {
        private string _symbol;
        private long _orderId;
        private string _clientOrderId;
        private decimal _price;
        private decimal _originalQuantity;
        private decimal _executedQuantity;
        private decimal _cummulativeQuoteQty;
        private OrderStatuses _status;
        /// <summary>
        /// Nullable, so a missing or null timeInForce stays null rather than defaulting to the
        /// enum's first member.
        /// </summary>
        private TimeInForce? _timeInForce;
        private OrderTypes _type;
        private OrderSides _side;
        private decimal _stopPrice;
        private decimal _icebergQuantity;
        private DateTime _time;
        private DateTime _updateTime;
        private bool _isWorking;

        [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
        public string Symbol { get => _symbol; set => _symbol = value; }

        [JsonProperty(PropertyName = "orderId", NullValueHandling = NullValueHandling.Ignore)]
        public long OrderId { get => _orderId; set => _orderId = value; }

        [JsonProperty(PropertyName = "clientOrderId", NullValueHandling = NullValueHandling.Ignore)]
        public string ClientOrderId { get => _clientOrderId; set => _clientOrderId = value; }

        /// <summary>
        /// Price has no NullValueHandling.Ignore, so a JSON null reaches Json.NET's decimal
        /// conversion, which raises an error. The same holds for executedQty and
        /// cummulativeQuoteQty.
        /// </summary>
        [JsonProperty(PropertyName = "price")]
        public decimal Price { get => _price; set => _price = value; }

        [JsonProperty(PropertyName = "origQty", NullValueHandling = NullValueHandling.Ignore)]
        public decimal OriginalQuantity { get => _originalQuantity; set => _originalQuantity = value; }

        [JsonProperty(PropertyName = "executedQty")]
        public decimal ExecutedQuantity { get => _executedQuantity; set => _executedQuantity = value; }

        [JsonProperty(PropertyName = "cummulativeQuoteQty")]
        public decimal CummulativeQuoteQty { get => _cummulativeQuoteQty; set => _cummulativeQuoteQty = value; }

        [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public OrderStatuses Status { get => _status; set => _status = value; }

        [JsonProperty(PropertyName = "timeInForce", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public TimeInForce? TimeInForce { get => _timeInForce; set => _timeInForce = value; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public OrderTypes Type { get => _type; set => _type = value; }

        /// <summary>
        /// Side has no converter attribute, unlike the other enum properties, so it falls back to
        /// the serializer's default enum handling.
        /// </summary>
        [JsonProperty(PropertyName = "side", NullValueHandling = NullValueHandling.Ignore)]
        public OrderSides Side { get => _side; set => _side = value; }

        [JsonProperty(PropertyName = "stopPrice", NullValueHandling = NullValueHandling.Ignore)]
        public decimal StopPrice { get => _stopPrice; set => _stopPrice = value; }

        [JsonProperty(PropertyName = "icebergQty", NullValueHandling = NullValueHandling.Ignore)]
        public decimal IcebergQuantity { get => _icebergQuantity; set => _icebergQuantity = value; }

        /// <summary>
        /// When time is absent from the JSON, Time keeps DateTime's default value. UpdateTime
        /// behaves the same way.
        /// </summary>
        [JsonProperty(PropertyName = "time")]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime Time { get => _time; set => _time = value; }

        [JsonProperty(PropertyName = "updateTime")]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime UpdateTime { get => _updateTime; set => _updateTime = value; }

        [JsonProperty(PropertyName = "isWorking", NullValueHandling = NullValueHandling.Ignore)]
        public bool IsWorking { get => _isWorking; set => _isWorking = value; }
    }
}
