/*
 * Reads a reply whose data member is one VolumeInfo object, which stays null if the reply lacks
 * it.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class MaxOrderResponse : RestResponse
    {
        private VolumeInfo _data;

        [JsonProperty("data")]
        public VolumeInfo Data { get => _data; set => _data = value; }
    }
}
