using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{

    /// <summary>
    /// Represents a WebSocket push message containing tick information.
    /// </summary>
    public class WsTickPush : WsPushBase
    {
        /// <summary>
        /// Gets or sets an array of trade information.
        /// </summary>
        [JsonProperty("trades")]
        public object[][] Trades { get; set; }

        /// <summary>
        /// Gets or sets an array of trade information with pricing scaled by Ep scale.
        /// </summary>
        [JsonProperty("trades_p")]
        public object[][] TradesP { get; set; }
    }
}
