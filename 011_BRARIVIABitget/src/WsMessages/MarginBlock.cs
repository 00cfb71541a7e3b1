/*
 * Maps one margin-coin balance entry from JSON through Newtonsoft.Json. Every figure is kept as an
 * unparsed string with no validation, so missing keys simply stay null.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages;

public class MarginBlock
{
    private string? _marginCoin;
    private string? _locked;
    private string? _available;
    private string? _maxOpenPosAvailable;
    private string? _maxTransferOut;
    private string? _equity;
    private string? _usdtEquity;

    [JsonProperty("marginCoin")]
    public string? MarginCoin { get => _marginCoin; set => _marginCoin = value; }

    [JsonProperty("locked")]
    public string? Locked { get => _locked; set => _locked = value; }

    [JsonProperty("available")]
    public string? Available { get => _available; set => _available = value; }

    [JsonProperty("maxOpenPosAvailable")]
    public string? MaxOpenPosAvailable { get => _maxOpenPosAvailable; set => _maxOpenPosAvailable = value; }

    [JsonProperty("maxTransferOut")]
    public string? MaxTransferOut { get => _maxTransferOut; set => _maxTransferOut = value; }

    [JsonProperty("equity")]
    public string? Equity { get => _equity; set => _equity = value; }

    /// <summary>
    /// UsdtEquity reads its own "usdtEquity" key. Nothing here derives it from Equity, so the two
    /// hold whatever the JSON gives them.
    /// </summary>
    [JsonProperty("usdtEquity")]
    public string? UsdtEquity { get => _usdtEquity; set => _usdtEquity = value; }


}
