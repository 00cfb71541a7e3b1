using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages
{
    /// <summary>
    /// Reply to a subscription request, carrying only the status string.
    /// </summary>
    public class SubscriptionResult
    {
        /// <summary>
        /// Gets or sets the status of the subscription request.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
