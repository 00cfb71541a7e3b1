/*
 * Adds the JSON reject_reason field to the order model for placement replies.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bybit.Models
{
    public class BybitPlaceOrderResponse : BybitOrder
    {
        [JsonProperty("reject_reason")]
        public string RejectReason { get; set; }
    }
}
