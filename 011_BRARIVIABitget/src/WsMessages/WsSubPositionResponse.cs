/*
 * Deserializes a position push, mapping the JSON data key onto the Positions property as an array
 * of BitgetPosition entries.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsSubPositionResponse : WsSubResponse
    {
        private BitgetPosition[] _positions;

        [JsonProperty("data")]
        public BitgetPosition[] Positions
        {
            get
            {
                return _positions;
            }
            set
            {
                _positions = value;
            }
        }
    }
}
