/*
 * Wraps the REST positions reply, whose data array holds SymbolPosition entries.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

public class AllPositionsResponse : RestResponse
{
    [JsonProperty("data")]
    public SymbolPosition[] Data { get; set; }
}
