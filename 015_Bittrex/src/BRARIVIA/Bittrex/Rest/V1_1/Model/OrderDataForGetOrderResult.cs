/*
 * Extends the shared order fields with an AccountId string, which is null when the JSON omits it.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class OrderDataForGetOrderResult : OrderDataResultBase
    {
        [JsonProperty(PropertyName = nameof (AccountId), NullValueHandling = NullValueHandling.Ignore)]
        public string AccountId { get; set; }
    }
}
