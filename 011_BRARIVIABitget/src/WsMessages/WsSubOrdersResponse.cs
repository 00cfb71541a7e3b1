/*
 * Deserializes an order push, which holds the inherited action and arg fields plus a data array of
 * BitgetOrder entries.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsSubOrdersResponse : WsSubResponse
    {
        private BitgetOrder[] _data;

        [JsonProperty("data")]
        public BitgetOrder[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }
    }
}
