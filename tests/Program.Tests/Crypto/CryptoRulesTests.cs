/*
 * Pins the rules beneath the StockSharp-based connectors by calling the conversions, the
 * depth-book store and the terminal's error table directly, with no connection. Each fact checks
 * one rule in isolation. The depth-book facts depend on call order: UpdateDepth feeds levels in,
 * and each GetDepths call ends one round and reports the difference from the round before.
 */
using System;
using System.Linq;
using BRARIVIA.Crypto;
using OBVENO.DataFeedsCore;
using StockSharp.Messages;
using Xunit;
using OrderStates = OBVENO.DataFeedsCore.OrderStates;
using OrderTypes = OBVENO.DataFeedsCore.OrderTypes;

namespace Program.Tests.Crypto;

/// <summary>
/// The rules the StockSharp-based connectors' jobs rest on: the messages' values as the platform's, the depth
/// book's updates, and the terminal's error texts.
/// </summary>
public sealed class CryptoRulesTests
{
    [Fact]
    public void OrderStates_NoneReadsAsDone_OthersAsTheirNames()
    {
        // None is the one state that does not map by its own name: it reads as Done.
        Assert.Equal(OrderStates.Done, StockSharp.Messages.OrderStates.None.ToObvenoOrderStates());
        Assert.Equal(OrderStates.Pending, StockSharp.Messages.OrderStates.Pending.ToObvenoOrderStates());
        Assert.Equal(OrderStates.Active, StockSharp.Messages.OrderStates.Active.ToObvenoOrderStates());
        Assert.Equal(OrderStates.Failed, StockSharp.Messages.OrderStates.Failed.ToObvenoOrderStates());
    }

    [Fact]
    public void OrderTypes_BothStopKindsGoAsConditional_AndComeBackAsStop()
    {
        // StopLimit goes out as the library's Conditional type, and converting that back gives
        // Stop rather than StopLimit, so the round trip loses the limit kind. Limit comes back
        // unchanged.
        Assert.Equal(StockSharp.Messages.OrderTypes.Conditional, OrderTypes.StopLimit.ToObvenoOrderTypes());
        Assert.Equal(OrderTypes.Stop, OrderTypes.StopLimit.ToObvenoOrderTypes().ToObvenoOrderTypes());
        Assert.Equal(OrderTypes.Limit, OrderTypes.Limit.ToObvenoOrderTypes().ToObvenoOrderTypes());
        // News has no market-data type, and the mapping throws instead of falling back to a
        // default.
        Assert.Throws<ArgumentOutOfRangeException>(() => SubscriptionType.News.ToMarketDataTypes());
    }

    [Fact]
    public void TradeDirection_OriginSideWins_ElseTheTick()
    {
        // A set OriginSide wins over the tick flag, so this gives Sell despite the up tick.
        Assert.Equal(TradeDirection.Sell, new ExecutionMessage { OriginSide = Sides.Sell, IsUpTick = true }.ToTradeDirectionFromMessage());
        Assert.Equal(TradeDirection.Buy, new ExecutionMessage { IsUpTick = true }.ToTradeDirectionFromMessage());
        Assert.Equal(TradeDirection.Sell, new ExecutionMessage { IsUpTick = false }.ToTradeDirectionFromMessage());
        // With neither OriginSide nor IsUpTick set, the direction is Between.
        Assert.Equal(TradeDirection.Between, new ExecutionMessage().ToTradeDirectionFromMessage());
    }

    [Fact]
    public void Level1_ABestPriceWithoutVolume_IsALevelOfOne()
    {
        // Only the best bid price is present and the volume field is absent, yet the level still
        // comes out with volume 1 rather than 0.
        var message = new Level1ChangeMessage().TryAdd(Level1Fields.BestBidPrice, 1.5m);
        var depth = message.ToMarketDepthFromLevel1(MarketDataType.Bid, DateTime.UtcNow, Level1Fields.BestBidPrice, Level1Fields.BestBidVolume);
        Assert.Equal((MarketDataType.Bid, 1.5m, 1m), (depth.Type, depth.Price, depth.Volume));
    }

    private static MarketDepth Level(MarketDataType type, decimal price, decimal volume) => new() { Type = type, Price = price, Volume = volume };

    /// <summary>
    /// Flattens the levels to tuples so that whole arrays compare by value in Assert.Equal.
    /// </summary>
    private static (MarketDataType, decimal, decimal)[] Levels(System.Collections.Generic.ICollection<MarketDepth> depths)
        => depths.Select(d => (d.Type, d.Price, d.Volume)).ToArray();

    [Fact]
    public void DepthBook_ALevelNotRefreshed_IsDroppedAtTheNextFlush_AnUnchangedOneNotRepeated()
    {
        var store = new DepthBookStore();
        var security = new Security { Code = "X" };
        // Trace: the first flush returns the bid 1@10 and the ask 2@5. Then the bid is sent again
        // unchanged and the ask is not sent, so the second flush returns only the ask at volume 0
        // and leaves the bid out.
        store.UpdateDepth(security, Level(MarketDataType.Bid, 1m, 10m));
        store.UpdateDepth(security, Level(MarketDataType.Ask, 2m, 5m));
        Assert.Equal(2, store.GetDepths(security).Count);

        store.UpdateDepth(security, Level(MarketDataType.Bid, 1m, 10m));
        Assert.Equal(new[] { (MarketDataType.Ask, 2m, 0m) }, Levels(store.GetDepths(security)));
    }

    [Fact]
    public void DepthBook_ALevelChangingSide_IsFirstReportedEmpty()
    {
        var store = new DepthBookStore();
        var security = new Security { Code = "X" };
        store.UpdateDepth(security, Level(MarketDataType.Bid, 1m, 10m));
        // This flush marks the bid 1@10 as already reported, so the next flush reflects only what
        // changes after it.
        store.GetDepths(security);

        // Price 1 now arrives as an ask, so the flush first gives the old bid at volume 0 and then
        // the ask 1@3, in that order.
        store.UpdateDepth(security, Level(MarketDataType.Ask, 1m, 3m));
        Assert.Equal(new[] { (MarketDataType.Bid, 1m, 0m), (MarketDataType.Ask, 1m, 3m) }, Levels(store.GetDepths(security)));
    }

    [Fact]
    public void TerminalErrors_KnownCodesByText_OthersUnknownOrUserByRange()
    {
        // 10014 has a known text. 4020 has none and comes back as unknown, with the code in
        // decimal and in hex. 70011 is reported as a user error in the same two forms.
        Assert.Equal("Invalid volume in the request", BRARIVIA.MT5.Errors.TextForCode(10014));
        Assert.Equal("Unknown error 4020/0xFB4", BRARIVIA.MT5.Errors.TextForCode(4020));
        Assert.Equal("User error 70011/0x1117B", BRARIVIA.MT5.Errors.TextForCode(70011));
    }
}
