using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages.Queries;

/// <summary>
/// Asks the open orders of one market.
/// </summary>
public class OrderRequest : RequestBody
{
    public OrderRequest()
    {
        RequestUrl = "/" + RestUrls.UrlOrders;
    }

    [JsonProperty("market")]
    public string Market { get; set; }
}
