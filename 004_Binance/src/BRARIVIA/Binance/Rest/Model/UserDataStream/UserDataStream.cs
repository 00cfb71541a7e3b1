/*
 * Wraps the single listenKey string of a user-data-stream response; a JSON null leaves it unset.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Binance.Rest.Model.UserDataStream
{
    internal class UserDataStream
    {
        [JsonProperty(PropertyName = "listenKey", NullValueHandling = NullValueHandling.Ignore)]
        public string ListenKey { get; set; }
    }
}
