/*
 * Reads a reply whose data member is an array of PortfilioInfo entries. An absent data member
 * leaves the array null rather than empty.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages
{
    public class BitgetPortfolioResponse : RestResponse
    {
        private PortfilioInfo[] _data;

        [JsonProperty(PropertyName = "data")]
        public PortfilioInfo[] Data { get => _data; set => _data = value; }
    }
}
