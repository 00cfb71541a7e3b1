using System;
using OBVENO.DataFeedsCore;

/// <summary>
/// One trade, bid or ask that SecurityDataFeed reads off a Level1 line before it is turned into a Trade or a
/// MarketDepth.
/// </summary>
internal sealed class UniversalMarketData
{
    public MarketDataType Type { get; set; }

    public DateTime Time { get; set; }

    public decimal Price { get; set; }

    public decimal Volume { get; set; }

    public TradeDirection Direction { get; set; }

    public string Ecn { get; set; }
}
