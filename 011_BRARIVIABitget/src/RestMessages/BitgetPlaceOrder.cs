/*
 * Holds the fields of an order placement as a mutable Newtonsoft.Json object, and each property's
 * JsonProperty attribute maps it to a camelCase JSON key. Every field is a string, so size and
 * price go out as JSON strings in exactly the text the caller supplies. No numeric formatting or
 * rounding happens here.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class BitgetPlaceOrder
    {
        /// <summary>
        /// Each backing field starts as null. A property the caller never sets stays null and
        /// reaches the serializer that way.
        /// </summary>
        private string _symbol;
        private string _marginCoin;
        private string _size;
        private string _price;
        private string _side;
        private string _orderType;
        private string _timeInForceValue;
        private string _clientOid;
        private string _id;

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

        [JsonProperty(PropertyName = "price")]
        public string Price
        {
            get => _price;
            set => _price = value;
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

        [JsonProperty("timeInForceValue")]
        public string TimeInForceValue
        {
            get => _timeInForceValue;
            set => _timeInForceValue = value;
        }

        [JsonProperty("clientOid")]
        public string ClientOid
        {
            get => _clientOid;
            set => _clientOid = value;
        }

        /// <summary>
        /// The C# name Id differs from its JSON key, so both the payload and any reply read into
        /// this type use orderId. Renaming the property leaves the wire name unchanged, while
        /// editing the attribute string changes it.
        /// </summary>
        [JsonProperty("orderId")]
        public string Id
        {
            get => _id;
            set => _id = value;
        }
    }
}
