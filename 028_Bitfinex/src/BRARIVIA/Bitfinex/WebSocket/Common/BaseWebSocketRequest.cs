/*
 * Base for outgoing socket requests. Each request carries an event name that is set once by the
 * derived constructor and serialized as the JSON "event" field.
 */
namespace BRARIVIA.Bitfinex.WebSocket.Common
{
    using Newtonsoft.Json;
    using System;

    internal abstract class BaseWebSocketRequest
    {
        private readonly string eventName;

        /// <summary>
        /// A null event name throws at once.
        /// </summary>
        protected BaseWebSocketRequest(string eventName) => this.eventName = eventName ?? throw new ArgumentNullException(nameof(eventName));

        [JsonProperty(PropertyName = "event", NullValueHandling = NullValueHandling.Ignore)]
        public string Event => this.eventName;
    }
}
