/*
 * Reads the serverTime field as a raw long, with no DateTime conversion.
 */
namespace BRARIVIA.Binance.Rest.Commands;


using Newtonsoft.Json;

internal class ServerTime
{
    [JsonProperty(PropertyName = "serverTime", NullValueHandling = NullValueHandling.Ignore)]
    public long Time { get; set; }
}
