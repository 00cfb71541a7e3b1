/*
 * Deserializes an order-book push, mapping the JSON data key onto the Depth property as an array
 * of DepthInfo entries.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsSubDomResponse : WsSubResponse
    {
        private DepthInfo[] _depth;

        [JsonProperty("data")]
        public DepthInfo[] Depth
        {
            get
            {
                return _depth;
            }
            set
            {
                _depth = value;
            }
        }
    }
}
