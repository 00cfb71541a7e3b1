/*
 * Base for requests that name a channel. The constructor rejects a null name. It then assigns
 * through the Channel setter, so the first value and every later one go through EnsureAllowed
 * against AllowedNames.Channels.
 */
namespace BRARIVIA.Bitfinex.WebSocket.Common.Raw
{
    using Newtonsoft.Json;
    using System;

    internal abstract class BaseRequestRaw : BaseWebSocketRequest
    {
        private string _channel;

        protected BaseRequestRaw(string eventName, string channelName) : base(eventName) =>
            this.Channel = channelName ?? throw new ArgumentNullException(nameof(channelName));

        [JsonProperty(PropertyName = "channel", NullValueHandling = NullValueHandling.Ignore)]
        public string Channel
        {
            get => this._channel;
            set => this._channel = BitfinexExtensions.EnsureAllowed(value, nameof(Channel), AllowedNames.Channels);
        }
    }
}
