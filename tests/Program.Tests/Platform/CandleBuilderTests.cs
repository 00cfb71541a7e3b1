/*
 * Feeds trade ticks into the delta, big-trade, range and seconds candle builders. It checks the
 * candles each keeps in OBVENOCandles and the events they raise. Print makes every tick a trade
 * with the given time, price, volume and side.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Xunit;
using BigTrade = OBVENO.Types.BigTrade;
using Candle = OBVENO.Types.Candle;
using Tick = OBVENO.Types.Tick;

namespace Program.Tests.Platform;

public class CandleBuilderTests
{
    private static Tick Print(DateTime time, int price, decimal volume, TradeDirection direction) =>
        new Tick { Time = time, Price = price, Volume = volume, Direction = direction, Type = Tick.DataType.Trade };

    [Fact]
    public void DeltaBuilderSplitsOnDeltaAndDayAndKeepsBothListsAligned()
    {
        var builder = new DeltaCandleBuilder(10, 1m, null);
        var day = new DateTime(2024, 3, 4, 10, 0, 0);
        var created = 0;
        builder.OnNewOBVENOCandle += _ => created++;

        // Two buys of 6 bring the delta to 12, past the 10 the builder was given, so the next
        // print opens a second candle. A print on the following day opens a third.
        builder.OnTick(Print(day, 100, 6, TradeDirection.Buy));
        builder.OnTick(Print(day.AddSeconds(1), 101, 6, TradeDirection.Buy));   // delta 12 reaches 10
        builder.OnTick(Print(day.AddSeconds(2), 102, 1, TradeDirection.Sell));   // opens the second bar
        builder.OnTick(Print(day.AddDays(1), 99, 1, TradeDirection.Buy));        // a new day opens the third

        Assert.Equal(3, builder.OBVENOCandles.Count);
        // Candles and OBVENOCandles grow together. The new-candle event was raised twice while
        // three candles were built.
        Assert.Equal(builder.OBVENOCandles.Count, builder.Candles.Count);
        Assert.Equal(2, created);
        Assert.Equal(100, builder.OBVENOCandles[0].Open);
        Assert.Equal(101, builder.OBVENOCandles[0].High);
        Assert.Equal(102, builder.OBVENOCandles[1].Open);
        Assert.Equal(99, builder.OBVENOCandles.LastCandle.Close);
    }

    [Fact]
    public void BigTradeBuilderKeepsEarlierCandleAndReportsTheCandleItRemoves()
    {
        // 100 is the volume at which a big trade's candle is dropped, as the steps below show.
        var builder = new BigTradeCandleBuilder(0, 100, 1m);
        var day = new DateTime(2024, 3, 4, 10, 0, 0);
        var removed = new List<Candle>();
        builder.OnRemoveOBVENOCandle += removed.Add;

        var first = new BigTrade();
        first.AddTick(Print(day, 100, 10, TradeDirection.Buy));
        builder.AddNewTrade(first);
        var second = new BigTrade();                                              // no prints yet, so no candle
        // A big trade with no prints adds no candle. Its candle appears once OnBigTradeUpdate sees
        // a print.
        builder.AddNewTrade(second);
        second.AddTick(Print(day.AddSeconds(1), 105, 20, TradeDirection.Sell));
        builder.OnBigTradeUpdate(second);                                         // its own candle, the first stays

        Assert.Equal(2, builder.OBVENOCandles.Count);
        Assert.Equal(100, builder.OBVENOCandles[0].Open);

        second.AddTick(Print(day.AddSeconds(2), 106, 90, TradeDirection.Sell));   // 110 reaches the maximum
        builder.OnBigTradeUpdate(second);

        // 20 + 90 = 110 reaches 100, so the second trade's candle, opened at 105, is removed and
        // reported, and the first candle stays.
        Assert.Equal(1, builder.OBVENOCandles.Count);
        Assert.Equal(105, Assert.Single(removed).Open);
    }

    [Fact]
    public void RangeBuilderKeepsBuildingAfterTheFirstCandleOfTheDay()
    {
        var builder = new TickCandleBuilder(0, 2, 6, 1m, null);
        var day = new DateTime(2024, 3, 4, 10, 0, 0);

        builder.OnTick(Print(day, 100, 1, TradeDirection.Buy));                 // opens the day with bounds 98 and 102
        builder.OnTick(Print(day.AddSeconds(1), 101, 1, TradeDirection.Buy));   // the second tick, with one candle only
        builder.OnTick(Print(day.AddSeconds(2), 103, 1, TradeDirection.Buy));   // breaks 102 and opens the second candle

        Assert.Equal(2, builder.OBVENOCandles.Count);
        // The first candle closes at the broken bound of 102, not at the 103 traded, and the
        // second candle opens at that bound.
        Assert.Equal(102, builder.OBVENOCandles[0].Close);
        Assert.Equal(102, builder.OBVENOCandles.LastCandle.Open);
    }

    [Fact]
    public void SecondsBuilderFloorsATickWithSubMillisecondPartsToItsPeriod()
    {
        var builder = new SecondsCandleBuilder(5, 1m, null);
        // 4000 ticks add 0.4 ms to 10:00:07.350, which still falls in the five-second period
        // starting at 10:00:05. OnTick runs on a task with a five-second wait, so a call that
        // never returns fails the test instead of stalling it.
        var time = new DateTime(2024, 3, 4, 10, 0, 7, 350).AddTicks(4000);

        // The floor looped for ever on the part below a millisecond, holding the builder's lock.
        Assert.True(Task.Run(() => builder.OnTick(Print(time, 100, 1, TradeDirection.Buy))).Wait(TimeSpan.FromSeconds(5)));
        Assert.Equal(new DateTime(2024, 3, 4, 10, 0, 5), builder.OBVENOCandles[0].BeginTime);
    }
}
