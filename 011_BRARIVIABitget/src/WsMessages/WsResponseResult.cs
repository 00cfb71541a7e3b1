/*
 * Deserializes a websocket reply to a request. It reads the event name, a code and a message from
 * the msg key, plus either a single arg or an args array. Because Arg and Args are typed as
 * object, Newtonsoft leaves any nested JSON as JObject or JArray values, and the caller has to
 * convert them to a concrete type.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsResponseResult
    {
        private string _event;

        /// <summary>
        /// Kept as text, so it must be compared as a string rather than as a number.
        /// </summary>
        private string _code;

        private string _message;

        /// <summary>
        /// Either this or Args is filled, depending on which key the reply carries; the other one
        /// stays null.
        /// </summary>
        private object _arg;

        private object[] _args;

        [JsonProperty("event")]
        public string Event
        {
            get
            {
                return _event;
            }
            set
            {
                _event = value;
            }
        }

        [JsonProperty("code")]
        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }

        [JsonProperty("msg")]
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        [JsonProperty("arg")]
        public object Arg
        {
            get
            {
                return _arg;
            }
            set
            {
                _arg = value;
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
