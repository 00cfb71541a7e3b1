using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// REST reply with a symbol's leverage range.
/// </summary>
public class SymbolLeverageResponce : RestResponse
{
    [JsonProperty("data")]
    public LeverageRange[] Data { get; set; }
}
