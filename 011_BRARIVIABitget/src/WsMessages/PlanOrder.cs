/*
 * Maps a plan order record from JSON via Newtonsoft.Json, pairing each property with a private
 * field and a wire key given by JsonProperty. Most values, including prices, sizes and times,
 * remain strings for callers to parse. Only Version is numeric, and it stays zero when its key is
 * missing. Several C# names differ from their keys, so the attribute strings, not the property
 * names, decide what gets filled.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages;

public class PlanOrder
{
    private string? _actualSz;
    private string? _clientId;
    private string? _cTime;
    private string? _id;
    private string? _instId;
    private string? _key;
    private string? _orderPrice;
    private string? _ordType;
    private string? _posSide;
    private string? _side;
    private string? _status;
    private string? _size;
    private string? _marginCoin;
    private string? _triggerPrice;
    private string? _triggerPxType;
    private string? _triggerTime;
    private string? _userId;
    private long _version;
    private string? _holdMode;

    [JsonProperty("actualSz")] public string? ActualSz { get => _actualSz; set => _actualSz = value; }

    /// <summary>
    /// ClientId is filled from "cOid".
    /// </summary>
    [JsonProperty("cOid")] public string? ClientId { get => _clientId; set => _clientId = value; }

    [JsonProperty("cTime")] public string? CTime { get => _cTime; set => _cTime = value; }

    [JsonProperty("id")] public string? Id { get => _id; set => _id = value; }

    [JsonProperty("instId")] public string? InstId { get => _instId; set => _instId = value; }

    [JsonProperty("key")] public string? Key { get => _key; set => _key = value; }
    /// <summary>
    /// OrderPrice reads "ordPx" and is kept as a string like the other prices.
    /// </summary>
    [JsonProperty("ordPx")] public string? OrderPrice { get => _orderPrice; set => _orderPrice = value; }

    [JsonProperty("ordType")] public string? OrdType { get => _ordType; set => _ordType = value; }

    [JsonProperty("posSide")] public string? PosSide { get => _posSide; set => _posSide = value; }

    [JsonProperty("side")] public string? Side { get => _side; set => _side = value; }

    /// <summary>
    /// Status reads the key "state", and Size below reads "sz".
    /// </summary>
    [JsonProperty("state")] public string? Status { get => _status; set => _status = value; }

    [JsonProperty("sz")] public string? Size { get => _size; set => _size = value; }

    /// <summary>
    /// The property named MarginCoin is bound to the key "tgtCcy", so it holds whatever that key
    /// carries.
    /// </summary>
    [JsonProperty("tgtCcy")] public string? MarginCoin { get => _marginCoin; set => _marginCoin = value; }

    [JsonProperty("triggerPx")] public string? TriggerPrice { get => _triggerPrice; set => _triggerPrice = value; }

    [JsonProperty("triggerPxType")] public string? TriggerPxType { get => _triggerPxType; set => _triggerPxType = value; }

    [JsonProperty("triggerTime")] public string? TriggerTime { get => _triggerTime; set => _triggerTime = value; }

    [JsonProperty("userId")] public string? UserId { get => _userId; set => _userId = value; }

    [JsonProperty("version")] public long Version { get => _version; set => _version = value; }

    /// <summary>
    /// HoldMode is filled from the key "hM".
    /// </summary>
    [JsonProperty("hM")] public string? HoldMode { get => _holdMode; set => _holdMode = value; }
}
