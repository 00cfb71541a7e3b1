/*
 * Response for the ChannelMessage channel type that adds a channel name; with no JsonProperty
 * attribute, Newtonsoft maps it by the property name ChannelName.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2
{
    internal class ChannelMessage : ChannelWebSocketResponse
    {
        public ChannelMessage() : base(SystemMessages.MessageChannelTypes.ChannelMessage)
        {
        }

        private string _channelName;

        public string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }
    }
}
