/*
 * Carries an order book snapshot as read from JSON by Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages;

public class DepthInfo
{
    /// <summary>
    /// Each side is a jagged array with one inner string array per JSON row, kept unparsed. A
    /// missing key leaves the side null.
    /// </summary>
    private string[][]? _asks;
    private string[][]? _bids;
    private long _checksum;
    private string? _ts;

    [JsonProperty("asks")]
    public string[][]? Asks { get => _asks; set => _asks = value; }

    [JsonProperty("bids")]
    public string[][]? Bids { get => _bids; set => _bids = value; }

    [JsonProperty("checksum")] public long Checksum { get => _checksum; set => _checksum = value; }
    [JsonProperty("ts")]
    public string? Ts { get => _ts; set => _ts = value; }
}
