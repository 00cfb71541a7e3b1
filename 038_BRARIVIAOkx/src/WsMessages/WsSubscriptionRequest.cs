using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages;

/// <summary>
/// Subscribe or unsubscribe
/// </summary>
public class WsSubscriptionRequest
{
    /// <summary>
    /// Operation name
    /// </summary>
    [JsonProperty("op")]
    public string Operation { get; set; }

    /// <summary>
    /// List of subscriptions or unsubscribing
    /// </summary>
    [JsonProperty("args")]
    public List<IWsRequest> Args { get; set; }
}
