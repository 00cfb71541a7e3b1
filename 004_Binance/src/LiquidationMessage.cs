/*
 * Combined-stream channel that parses each frame as JSON, reads its channel name and wraps the
 * data payload in a LiquidationMessage2 response. Any other channel throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Utils.Common;

using BRARIVIA.Binance.Common;
using BRARIVIA.Binance.SystemMessages;
using BRARIVIA.Binance.WebSocket.Model;

using Newtonsoft.Json.Linq;

internal sealed class LiquidationMessage : SocketChannel
{
    public LiquidationMessage() : base(BRARIVIA.Binance.WebSocket.Common.WebSocketChannelTypes.Combined) { }

    /// <summary>
    /// When this is null, GetStreamPath shows "-" in place of the symbol list.
    /// </summary>
    public IEnumerable<string> Symbols { get; set; } = null;

    
    public override string GetStreamPath()
    {
        // For example, symbols btcusdt and ethusdt give "LiquidationMessage : btcusdt@aggTrade,
        // ethusdt@aggTrade".
        return $"{nameof(LiquidationMessage)} : {(Symbols != null ? Symbols.Select(e => e + "@aggTrade").Join(", ") : "-")}";
    }

 
    protected override BaseResponse ParseResponse(string message)
    {
        var jsonMessage = JObject.Parse(message);

        var channel = jsonMessage.GetChannelName();
        // The payload sits under the "data" key. If that key is missing, data is null and the
        // conversion below fails.
        var data = jsonMessage["data"];

        if (channel == "aggTrade" || channel == ResourceStrings.GetString(-1823747863))
        {
            return new LiquidationMessage2()
            {
                Data = data.ToObject<LiquidationData>()
            };
        }

        throw new ArgumentOutOfRangeException(nameof(channel), channel, "data stream : received unexpected Aggregated Trade channel jsonResponse");
    }
}
