/*
 * Describes an outgoing websocket request, with an operation name under "op" and an argument array
 * under "args". Because Args is object[], each element is serialized by its runtime type, using
 * that type's own JsonProperty names.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsRequest
    {
        private string _operation;

        private object[] _args;

        [JsonProperty("op")]
        public string Operation
        {
            get
            {
                return _operation;
            }
            set
            {
                _operation = value;
            }
        }

        [JsonProperty("args")]
        public object[] Args
        {
            get
            {
                return _args;
            }
            set
            {
                _args = value;
            }
        }
    }
}
