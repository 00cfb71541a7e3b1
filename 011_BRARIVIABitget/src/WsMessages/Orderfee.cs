/*
 * Holds a fee amount and its currency, read by Newtonsoft.Json from the keys "feeCcy" and "fee".
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages;

public class Orderfee
{
    private string? _feeCurrency;
    private string? _fee;

    [JsonProperty("feeCcy")] public string? FeeCurrency { get => _feeCurrency; set => _feeCurrency = value; }

    [JsonProperty("fee")] public string? Fee { get => _fee; set => _fee = value; }
}
