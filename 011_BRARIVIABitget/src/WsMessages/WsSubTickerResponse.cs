/*
 * Deserializes a ticker push, which holds the inherited action and arg fields plus a data array of
 * TickerInfo entries.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsSubTickerResponse : WsSubResponse
    {
        private TickerInfo[] _data;

        [JsonProperty("data")]
        public TickerInfo[] Data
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
