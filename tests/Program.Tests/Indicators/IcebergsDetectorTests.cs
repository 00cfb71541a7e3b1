/*
 * Drives IcebergsDetector's PatternEngine by hand, calling MarketDepthChanged, OnNewTrades and
 * OnTimer in sequence, and reads the patterns it keeps per price. One test turns trades that
 * exceed the drop of a bid level into a hidden-volume count. The other checks that a level under
 * MinDepthVolume, or one emptied to zero, leaves no pattern.
 */
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using OBVENO.Indicators.Other;
using Xunit;

namespace Program.Tests.Indicators;

public class IcebergsDetectorTests
{
    /// <summary>
    /// Every depth update here is a bid at price 10; only the volume varies.
    /// </summary>
    private static MarketDataArg Depth(decimal volume) => new() { Price = 10, Volume = volume, DataType = MarketDataType.Bid };

    [Fact]
    public void TradesBeyondTheDropOfTheLevelAreCountedAsIcebergs()
    {
        var engine = new IcebergsDetector.PatternEngine(new IcebergsDetector.Pattern { MinDepthVolume = 100 });

        // A level of 200 is found and kept as it stands before any trade.
        engine.MarketDepthChanged(Depth(200));
        engine.OnTimer();
        // 150 trade there, yet the level only falls to 180: 130 came from a hidden order.
        engine.OnNewTrades(new[] { new MarketDataArg { Price = 10, Volume = 150 } });
        engine.OnTimer();
        engine.MarketDepthChanged(Depth(180));
        engine.OnTimer();

        // Active patterns are keyed by price, so the level at 10 is read directly.
        Assert.Equal("Collecting trades. Current icebergs:130.", engine.ActivePatterns[10].GetLabel());
    }

    [Fact]
    public void ALevelUnderTheMinimumStartsNoPatternAndAnEmptiedOneIsDropped()
    {
        var engine = new IcebergsDetector.PatternEngine(new IcebergsDetector.Pattern { MinDepthVolume = 100 });

        // At price 9, volume 50 is under the minimum of 100 and starts nothing. The level at 10 is
        // opened by 200 and removed by 0.
        engine.MarketDepthChanged(new MarketDataArg { Price = 9, Volume = 50 });
        engine.MarketDepthChanged(Depth(200));
        engine.MarketDepthChanged(Depth(0));

        Assert.Empty(engine.ActivePatterns);
    }
}
