/*
 * Deserializes a trades push whose data key is an array of string arrays, one inner array per
 * trade, read by position.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsSubTradesResponse : WsSubResponse
    {
        private string[][] _data;

        [JsonProperty("data")]
        public string[][] Data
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
