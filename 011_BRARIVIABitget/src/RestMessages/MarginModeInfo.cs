/*
 * Maps a symbol's margin settings from JSON: a margin coin, one leverage value per side and the
 * margin mode as a string.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

public class MarginModeInfo
{
    private string _symbol;
    private string _marginCoin;
    /// <summary>
    /// The leverages are nullable ints, so a reply that omits them or sends null leaves them null
    /// instead of 0. Callers must check HasValue before using them.
    /// </summary>
    private int? _longLeverage;
    private int? _shortLeverage;
    private string _marginMode;

    [JsonProperty(PropertyName = "symbol")]
    public string Symbol { get => _symbol; set => _symbol = value; }

    [JsonProperty(PropertyName = "marginCoin")]
    public string MarginCoin { get => _marginCoin; set => _marginCoin = value; }

    [JsonProperty(PropertyName = "longLeverage")]
    public int? LongLeverage { get => _longLeverage; set => _longLeverage = value; }

    [JsonProperty(PropertyName = "shortLeverage")]
    public int? ShortLeverage { get => _shortLeverage; set => _shortLeverage = value; }

    [JsonProperty(PropertyName = "marginMode")]
    public string MarginMode { get => _marginMode; set => _marginMode = value; }
}
