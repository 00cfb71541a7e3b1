/*
 * Payload of the futures new-user check: a broker id plus two flags. A flag missing from the JSON
 * keeps its default of false.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Binance.Rest.Commands
{
    public class GetFuturesIfNewUserData
    {
        [JsonProperty(PropertyName = "brokerId", NullValueHandling = NullValueHandling.Ignore)]
        public string BrokerId { get; set; }

        [JsonProperty(PropertyName = "rebateWorking", NullValueHandling = NullValueHandling.Ignore)]
        public bool RebateWorking { get; set; }


        [JsonProperty(PropertyName = "ifNewUser", NullValueHandling = NullValueHandling.Ignore)]
        public bool IfNewUser { get; set; }
    }
}
