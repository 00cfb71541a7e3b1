using Newtonsoft.Json;
using BRARIVIA.Phemex.ApiMessages.Pushes;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a base class for WebSocket push messages, which are server-sent notifications
    /// containing information about changes in the trading environment.
    /// </summary>
    public abstract class WsPushBase : IConvertibleData
    {
        /// <summary>
        /// Gets or sets the sequence number of the push message.
        /// </summary>
        [JsonProperty("sequence")]
        public long Sequence { get; set; }

        /// <summary>
        /// Gets or sets the trading symbol for which the push message is relevant.
        /// </summary>
        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        /// <summary>
        /// Gets or sets the type of the push message.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
