/*
 * Holds the multi-assets flag from key j. A JSON null or a missing key leaves it false.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace BRARIVIA.Binance.WebSocket.Model
{
    [DataContract]
    internal class FuturesAccountConfiguration
    {
        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "j", NullValueHandling = NullValueHandling.Ignore)]
        public bool MultiAssetsMode { get; set; }
    }
}
