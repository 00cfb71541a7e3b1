/*
 * Deserializes an account push, which holds the inherited action and arg fields plus a data array
 * of MarginBlock entries.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsAccountResponse : WsSubResponse
    {
        private MarginBlock[] _data;

        [JsonProperty("data")]
        public MarginBlock[] Data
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
