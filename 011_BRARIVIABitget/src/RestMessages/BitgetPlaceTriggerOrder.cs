/*
 * Holds a conditional order request for JSON serialization. Besides symbol, coin, size, side,
 * order type and time in force, it carries two string prices, executePrice and triggerPrice.
 * Unlike BitgetPlaceOrder it has no order id field. It also emits a fixed triggerType value that
 * callers cannot set.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class BitgetPlaceTriggerOrder
    {
        private string _symbol;
        private string _marginCoin;
        private string _size;
        private string _executePrice;
        private string _triggerPrice;
        private string _side;
        private string _orderType;
        private string _timeInForceValue;
        /// <summary>
        /// The readonly initializer fixes this value for every instance. Requesting a different
        /// kind of trigger means editing this literal, because no constructor or setter can replace
        /// it.
        /// </summary>
        private readonly string _triggerType = "fill_price";
        private string _clientOid;

        [JsonProperty(PropertyName = "symbol")]
        public string Symbol
        {
            get => _symbol;
            set => _symbol = value;
        }

        [JsonProperty(PropertyName = "marginCoin")]
        public string MarginCoin
        {
            get => _marginCoin;
            set => _marginCoin = value;
        }

        [JsonProperty(PropertyName = "size")]
        public string Size
        {
            get => _size;
            set => _size = value;
        }

        [JsonProperty(PropertyName = "executePrice")]
        public string ExecutePrice
        {
            get => _executePrice;
            set => _executePrice = value;
        }

        [JsonProperty(PropertyName = "triggerPrice")]
        public string TriggerPrice
        {
            get => _triggerPrice;
            set => _triggerPrice = value;
        }

        [JsonProperty(PropertyName = "side")]
        public string Side
        {
            get => _side;
            set => _side = value;
        }

        [JsonProperty(PropertyName = "orderType")]
        public string OrderType
        {
            get => _orderType;
            set => _orderType = value;
        }

        [JsonProperty(PropertyName = "timeInForceValue")]
        public string TimeInForceValue
        {
            get => _timeInForceValue;
            set => _timeInForceValue = value;
        }

        /// <summary>
        /// Being get-only, the property is written on serialization but gives the deserializer
        /// nothing to assign. An incoming triggerType therefore never overwrites the fixed value.
        /// </summary>
        [JsonProperty(PropertyName = "triggerType")]
        public string TriggerType => _triggerType;

        [JsonProperty("clientOid")]
        public string ClientOid
        {
            get => _clientOid;
            set => _clientOid = value;
        }
    }
}
