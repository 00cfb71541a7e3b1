/*
 * Builds the request that carries a user-data-stream listen key, sent with PUT and tagged as a
 * ping command.
 */
namespace BRARIVIA.Binance.Rest.Commands;

using System;

using Common;

using Newtonsoft.Json;

internal class PingCommand : BaseCommand<PingResponse>
{
    public PingCommand() : base(HttpMethods.Put, 1) => CommandType = CommandType.Ping;

    [JsonProperty(PropertyName = "listenKey", NullValueHandling = NullValueHandling.Ignore)]
    public string ListenKey { get; set; }

    public override string GetCommand(ApiTypes apiType)
    {
        switch (apiType)
        {
            case ApiTypes.Spot: return "api/v3/userDataStream";
            case ApiTypes.Margin: return "sapi/v1/userDataStream";
            case ApiTypes.Futures: return "fapi/v1/listenKey";
            // Futures uses a listenKey route rather than userDataStream. Any other ApiTypes value
            // throws.
            default: throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
        }
    }
}
