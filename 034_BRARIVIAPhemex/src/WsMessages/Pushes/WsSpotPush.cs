using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a WebSocket push message for spot trading, which includes
    /// order updates and wallet balance snapshots.
    /// </summary>
    /// <remarks>
    /// The <see cref="Sequence"/> field is guaranteed to increment as long as the WebSocket connection is maintained.
    /// </remarks>
    public class WsSpotPush : WsPushBase
    {
        /// <summary>
        /// Gets or sets the order information related to the push message.
        /// </summary>
        [JsonProperty("orders")]
        public WsOrders Orders { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the push message, in nanoseconds.
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the version of the push message.
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets an array of <see cref="WsSpotWallet"/> objects representing wallet balance snapshots.
        /// </summary>
        [JsonProperty("wallets")]
        public WsSpotWallet[] Wallets { get; set; }
    }
}
