/*
 * Reads a reply whose data member is one ModeInfo object, carrying symbol, margin coin and the
 * dualSidePosition flag.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class BitgetSetModeResponse : RestResponse
    {
        private ModeInfo _data;

        [JsonProperty(PropertyName = "data")]
        public ModeInfo Data { get => _data; set => _data = value; }
    }
}
