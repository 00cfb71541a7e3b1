/*
 * Adds a Uuid string to the shared order fields; it is null when the JSON omits it.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class OrderDataResult : OrderDataResultBase
    {
        [JsonProperty(PropertyName = nameof (Uuid), NullValueHandling = NullValueHandling.Ignore)]
        public string Uuid { get; set; }
    }
}
