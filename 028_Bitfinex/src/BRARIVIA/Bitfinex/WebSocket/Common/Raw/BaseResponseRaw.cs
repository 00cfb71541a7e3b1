/*
 * Raw channel response as deserialized from JSON. Its channel name passes through the same
 * EnsureAllowed check as requests. SymbolCode is empty here and left out of JSON.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.Common.Raw
{
    internal class BaseResponseRaw : ChannelWebSocketResponse
    {
        private string _channel;

        public BaseResponseRaw(MessageChannelTypes channelType) : base(channelType)
        {
        }

        [JsonProperty(PropertyName = "channel", NullValueHandling = NullValueHandling.Ignore)]
        public string Channel
        {
            get => this._channel;
            set => this._channel = BitfinexExtensions.EnsureAllowed(value, nameof(Channel), AllowedNames.Channels);
        }

        /// <summary>
        /// Virtual, so a subclass can expose the symbol that DataWebSocketResponse copies.
        /// </summary>
        [JsonIgnore] public virtual string SymbolCode => string.Empty;
    }
}
