/*
 * Serves as the base for the channel push messages. It reads the action and, from the JSON key
 * "arg", the ChannelInfo identifying the channel, and each subclass adds its own typed data array.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages
{
    public class WsSubResponse
    {
        private string _action;

        private ChannelInfo _channel;

        [JsonProperty("action")]
        public string Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        [JsonProperty("arg")]
        public ChannelInfo Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
            }
        }
    }
}
