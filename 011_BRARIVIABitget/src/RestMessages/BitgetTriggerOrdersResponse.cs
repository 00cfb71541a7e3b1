/*
 * Reads a reply whose data member is an array of TriggerOrder entries. The array stays null when
 * the reply has no data member.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class BitgetTriggerOrdersResponse : RestResponse
    {
        private TriggerOrder[] _data;

        [JsonProperty(PropertyName = "data")]
        public TriggerOrder[] Data { get => _data; set => _data = value; }
    }
}
