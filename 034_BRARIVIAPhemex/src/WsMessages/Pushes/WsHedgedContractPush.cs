using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a WebSocket push message for hedged contract trading, which includes
    /// data on account, orders, and positions.
    /// </summary>
    /// <remarks>
    /// The <see cref="WsPushBase.Sequence"/> field is guaranteed to increment as long as the WebSocket connection is maintained.
    /// </remarks>
    public class WsHedgedContractPush : WsPushBase
    {

        /// <summary>
        /// Gets or sets the timestamp of the push message, in nanoseconds.
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        /// <summary>
        /// Version of the push message. Kept as received, since nothing in this type interprets it
        /// or compares it across pushes; ordering across pushes relies on the sequence number from
        /// the base class.
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the account information related to the push message.
        /// </summary>
        [JsonProperty("accounts_p")]
        public AccountP[] AccountsP { get; set; }

        /// <summary>
        /// Gets or sets the order information related to the push message.
        /// </summary>
        [JsonProperty("orders_p")]
        public OrderP[] OrdersP { get; set; }

        /// <summary>
        /// Gets or sets the position information related to the push message.
        /// </summary>
        [JsonProperty("positions_p")]
        public PositionP[] PositionsP { get; set; }
    }
}
