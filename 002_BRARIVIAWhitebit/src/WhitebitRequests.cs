using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utils.Common;

namespace BRARIVIA.Whitebit;

/// <summary>
/// The public REST requests of market data, on the address the connector connects to.
/// </summary>
public static class WhitebitRequests
{
    private static readonly HttpClient Client = new() { Timeout = TimeSpan.FromSeconds(15) };

    /// <summary>The REST address (set by the connector when it connects).</summary>
    public static string BaseAddress { get; set; } = "https://whitebit.com";

    /// <summary>
    /// The order book of a market down to <paramref name="limit"/> levels a side: the asks and the bids.
    /// </summary>
    public static async Task<(Task<DepthSide> asks, Task<DepthSide> bids)> GetDepthAsync(string market, int limit, decimal priceStep, bool isSpot)
    {
        var json = JObject.Parse(await Client.GetStringAsync($"{BaseAddress}/api/v4/public/orderbook/{market}?limit={limit}"));
        return (Task.FromResult(new DepthSide { Result = json["asks"]!.ToObject<List<JArray>>() }),
                Task.FromResult(new DepthSide { Result = json["bids"]!.ToObject<List<JArray>>() }));
    }

    /// <summary>A price or an amount, sent as text.</summary>
    public static decimal Val(this JToken token) => token.Value<string>().StrToDecimal();

    public class DepthSide
    {
        /// <summary>The levels, each [price, amount].</summary>
        public List<JArray> Result { get; set; }
    }
}
