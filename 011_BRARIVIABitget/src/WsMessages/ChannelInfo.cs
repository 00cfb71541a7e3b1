/*
 * Describes a channel by instrument type, channel name and instrument id, read and written by
 * Newtonsoft.Json under the keys shown.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.WsMessages;

public class ChannelInfo
{
    private string? _instType;
    private string? _channel;
    private string? _instId;
    
    public ChannelInfo() { }

    /// <summary>
    /// When instId is omitted it becomes the literal string "default". The parameterless
    /// constructor above leaves all three values null.
    /// </summary>
    public ChannelInfo(string instType, string channel, string instId = "default")
    {
        InstId = instId;
        Channel = channel;
        InstType = instType;
    }
    [JsonProperty("instType")] public string? InstType { get => _instType; set => _instType = value; }

    [JsonProperty("channel")] public string? Channel { get => _channel; set => _channel = value; }
    [JsonProperty("instId")] public string? InstId { get => _instId; set => _instId = value; }
}
