/*
 * A market-list reply: the base code and message, plus the contracts under "data".
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

public class BitgetMarketsResponse : RestResponse
{
    [JsonProperty("data")]
    public BitgetMarket[] Data { get; set; }
}
