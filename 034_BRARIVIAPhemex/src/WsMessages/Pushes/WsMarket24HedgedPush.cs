using Newtonsoft.Json;
using BRARIVIA.Phemex.ApiMessages.Pushes;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a WebSocket push message for market24 hedged pushes.
    /// </summary>
    /// <remarks>
    /// This <see cref="Type"/> will be snapshot for the first push and <see cref="Type"/> will be incremental.
    /// </remarks>
    public class WsMarket24HedgedPush : IConvertibleData
    {
        /// <summary>
        /// Gets or sets the array of data values.
        /// </summary>
        [JsonProperty("data")]
        public object[][] Data { get; set; }

        /// <summary>
        /// Gets or sets the fields of the pushand indicate what is represented by index in the data field.
        /// </summary>
        [JsonProperty("fields")]
        public object[] Fields { get; set; }

        /// <summary>
        /// Gets or sets the method
        /// </summary>
        [JsonProperty("method")]
        public string Method { get; set; }

        /// <summary>
        /// Gets or sets the timestamp
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
