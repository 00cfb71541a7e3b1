/*
 * Holds one position record that Newtonsoft.Json reads from JSON. Each property is bound to a wire
 * key through JsonProperty and backed by a plain private field, with no checks or conversion.
 * Amounts, prices, rates and timestamps stay as the raw strings the JSON carries, so callers must
 * parse them. Keys missing from the JSON leave null, or zero for Leverage.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages;

public class BitgetPosition
{

    private string? _posId;
    private string? _instId;
    private string? _instName;
    private string? _marginCoin;
    private string? _margin;
    private string? _marginMode;
    private string? _holdSide;
    private string? _holdMode;
    private string? _total;
    private string? _available;
    private string? _locked;
    private string? _averageOpenPrice;
    private int _leverage;
    private string? _realizedPnl;
    private string? _unRealizedPnl;
    private string? _uplRate;
    private string? _liquidationPrice;
    private string? _keepMarginRate;
    private string? _marginRate;
    private string? _time;
    private string? _uTime;

    [JsonProperty("posId")] public string? PosId { get => _posId; set => _posId = value; }

    [JsonProperty("instId")] public string? InstId { get => _instId; set => _instId = value; }

    [JsonProperty("instName")] public string? InstName { get => _instName; set => _instName = value; }

    [JsonProperty("marginCoin")]  public string? MarginCoin { get => _marginCoin; set => _marginCoin = value; }

    [JsonProperty("margin")] public string? Margin { get => _margin; set => _margin = value; }

    [JsonProperty("marginMode")] public string? MarginMode { get => _marginMode; set => _marginMode = value; }

    [JsonProperty("holdSide")] public string? HoldSide { get => _holdSide; set => _holdSide = value; }

    [JsonProperty("holdMode")] public string? HoldMode { get => _holdMode; set => _holdMode = value; }
    [JsonProperty("total")] public string? Total { get => _total; set => _total = value; }

    [JsonProperty("available")] public string? Available { get => _available; set => _available = value; }

    [JsonProperty("locked")] public string? Locked { get => _locked; set => _locked = value; }

    [JsonProperty("averageOpenPrice")] public string? AverageOpenPrice { get => _averageOpenPrice; set => _averageOpenPrice = value; }
    /// <summary>
    /// Leverage is the only member typed as a number. The JSON value here must convert to an int,
    /// otherwise Newtonsoft.Json raises an error instead of filling the object.
    /// </summary>
    [JsonProperty("leverage")] public int Leverage { get => _leverage; set => _leverage = value; }
    /// <summary>
    /// The C# name differs from the wire key: the value arrives under "achievedProfits". Renaming
    /// the property is harmless, but changing the attribute string breaks the mapping.
    /// </summary>
    [JsonProperty("achievedProfits")]
    public string? RealizedPnl { get => _realizedPnl; set => _realizedPnl = value; }

    /// <summary>
    /// Filled from the key "upl". UplRate below reads "uplRate" as a separate string, and nothing
    /// here links the two.
    /// </summary>
    [JsonProperty("upl")]
    public string? UnRealizedPnl { get => _unRealizedPnl; set => _unRealizedPnl = value; }
    [JsonProperty("uplRate")]
    public string? UplRate { get => _uplRate; set => _uplRate = value; }

    /// <summary>
    /// Bound to the short key "liqPx".
    /// </summary>
    [JsonProperty("liqPx")] public string? LiquidationPrice { get => _liquidationPrice; set => _liquidationPrice = value; }

    [JsonProperty("keepMarginRate")] public string? KeepMarginRate { get => _keepMarginRate; set => _keepMarginRate = value; }

    [JsonProperty("marginRate")] public string? MarginRate { get => _marginRate; set => _marginRate = value; }
    /// <summary>
    /// Time takes its value from "cTime", while UTime reads "uTime"; both stay unparsed strings.
    /// </summary>
    [JsonProperty("cTime")]
    public string? Time { get => _time; set => _time = value; }

    [JsonProperty("uTime")] public string? UTime { get => _uTime; set => _uTime = value; }
}
