/*
 * Adds the JSON remark field on top of the place-order reply fields.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bybit.Models
{
    public class BybitPlaceStopOrderResponse : BybitPlaceOrderResponse
    {
        [JsonProperty("remark")]
        public string Remark { get; set; }
    }
}
