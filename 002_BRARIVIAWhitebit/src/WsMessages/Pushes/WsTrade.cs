/*
 * Trade entry mapped from lowercase keys, with price and amount kept as strings. It implements
 * IConvertibleData, but the converter's type switch never creates it.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.WsMessages.Pushes;

public class WsTrade : IConvertibleData
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("time")]
    public decimal Time { get; set; }

    [JsonProperty("price")]
    public string? Price { get; set; }

    [JsonProperty("amount")]
    public string? Amount { get; set; }

    [JsonProperty("type")]
    public string? Type { get; set; }
}
