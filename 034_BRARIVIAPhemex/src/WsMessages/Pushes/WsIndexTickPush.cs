using Newtonsoft.Json;
using BRARIVIA.Phemex.ApiMessages.Pushes;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a WebSocket push message containing index tick information.
    /// </summary>
    public class WsIndexTickPush : IConvertibleData
    {
        /// <summary>
        /// Gets or sets the tick information.
        /// </summary>
        [JsonProperty("tick")]
        public Tick Tick { get; set; }
    }
}
