/*
 * Reads a reply whose data member is a single OrderInfo object, on top of whatever RestResponse
 * already maps.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class BitgetPlaceOrderResponse : RestResponse
    {
        private OrderInfo _data;

        [JsonProperty(PropertyName = "data")]
        public OrderInfo Data { get => _data; set => _data = value; }
    }
}
