/*
 * Runs indicators over hand-made candles whose integer prices are ticks of 0.5, so tick 20 is
 * price 10. TestProvider wraps each candle as an IndicatorCandle with that tick size. The asserts
 * read results right after DataProvider is set, with no explicit calculate call. EMA is fed values
 * directly, while ATR, SuperTrend and a line drawn until touched read candles through the
 * provider.
 */
using System;
using System.Collections.Generic;
using OBVENO.Indicators;
using OBVENO.Indicators.Drawing;
using OBVENO.Indicators.Technical;
using Xunit;

namespace Program.Tests.Indicators;

public class IndicatorTests
{
    /// <summary>
    /// Open equals Close, so each candle is fixed by high, low and close; volume, delta and
    /// open-interest figures are zero and the price-info records null.
    /// </summary>
    private sealed class TestCandle : IIntCandle, ISupportedPriceInfo
    {
        public TestCandle(int high, int low, int close)
        {
            High = high;
            Low = low;
            Close = close;
            Open = close;
        }

        public DateTime BeginTime => DateTime.MinValue;
        public DateTime LastTime => DateTime.MinValue;
        public int Open { get; }
        public int High { get; }
        public int Low { get; }
        public int Close { get; }
        public decimal Volume => 0;
        public decimal Bid => 0;
        public decimal Ask => 0;
        public decimal Betweens => 0;
        public int Ticks => 0;
        public decimal Delta => 0;
        public decimal MaxDelta => 0;
        public decimal MinDelta => 0;
        public decimal OI => 0;
        public decimal MaxOI => 0;
        public decimal MinOI => 0;
        public PriceVolumeInfo MaxVolumePriceInfo => null;
        public PriceVolumeInfo MaxAskPriceInfo => null;
        public PriceVolumeInfo MaxBidPriceInfo => null;
        public PriceVolumeInfo MaxPositiveDeltaPriceInfo => null;
        public PriceVolumeInfo MaxNegativeDeltaPriceInfo => null;
    }

    private sealed class TestInstrument : IInstrumentInfo
    {
        public string Instrument => "TEST";
        public decimal TickSize => 0.5m;
    }

    private sealed class TestProvider : IIndicatorDataProvider
    {
        private readonly List<TestCandle> _candles = new();

        public TestProvider(params (int High, int Low, int Close)[] candles)
        {
            foreach (var c in candles)
                _candles.Add(new TestCandle(c.High, c.Low, c.Close));
        }

        public int CandlesCount => _candles.Count;
        public IInstrumentInfo InstrumentInfo { get; } = new TestInstrument();
        /// <summary>
        /// The same candle is passed twice with the instrument's 0.5 tick size, and the indicators
        /// read it in price units.
        /// </summary>
        public IndicatorCandle GetCandle(int bar) => new(_candles[bar], _candles[bar], InstrumentInfo.TickSize);
        public System.Collections.ObjectModel.ObservableCollection<CandlePartSeries> CandlesDataSeries { get; } = new();
        public IChart ChartInfo => null;
        public IOnlineDataProvider OnlineDataProvider => null;
        /// <summary>
        /// Every test candle has the same time, so no bar starts a new session.
        /// </summary>
        public bool IsNewSession(DateTime time, DateTime prevBarDate) => time.Date != prevBarDate.Date;
        /// <summary>
        /// Runs the action at once on the calling thread.
        /// </summary>
        public void DoActionInGuiThread(Action action) => action();
    }

    [Fact]
    public void EmaMovesTwoOverPeriodPlusOneTowardsEachValue()
    {
        // With period 3 the weight is 2 / (3 + 1) = 0.5 and the first value seeds the average: 1,
        // then 1 + 0.5 × (2 − 1) = 1.5, 1.5 + 0.5 × 1.5 = 2.25, 2.25 + 0.5 × 1.75 = 3.125.
        var ema = new EMA { Period = 3 };
        var values = new[] { 1m, 2m, 3m, 4m };
        for (var bar = 0; bar < values.Length; bar++)
            ema.Calculate(bar, values[bar]);

        Assert.Equal(new[] { 1m, 1.5m, 2.25m, 3.125m }, new[] { ema[0], ema[1], ema[2], ema[3] });
    }

    [Fact]
    public void AtrAveragesTrueRangesThenSmoothsThem()
    {
        // Ticks of 0.5: candles (10, 8, 9), (12, 9, 11), (11, 10, 10), (15, 12, 14) in price,
        // true ranges 2, 3 (gap to the close before), 1, 5 (gap).
        var atr = new ATR { Period = 3 };
        atr.DataProvider = new TestProvider((20, 16, 18), (24, 18, 22), (22, 20, 20), (30, 24, 28));

        Assert.Equal(2m, atr[0]);
        // Until the period is full the divisor is the bar count, so bar 1 averages 2 and 3 to 2.5;
        // from bar 2 each value is (previous × 2 + true range) / 3, giving (5 + 1) / 3 = 2, then
        // (4 + 5) / 3 = 3.
        Assert.Equal((2m + 3m) / 2, atr[1]);
        Assert.Equal((2.5m * 2 + 1m) / 3, atr[2]);
        Assert.Equal((2m * 2 + 5m) / 3, atr[3]);
    }

    [Fact]
    public void SuperTrendKeepsItsBandAndTurnsDownOnACloseBelowIt()
    {
        var superTrend = new SuperTrend { Period = 1, Multiplier = 1 };
        // In price the candles are (10, 8, 9), (10, 8, 9) and (7, 3, 4); with period 1 and
        // multiplier 1 the band distance is the bar's own true range, 2 for the first two bars.
        superTrend.DataProvider = new TestProvider((20, 16, 18), (20, 16, 18), (14, 6, 8));

        // Up trend: lower band middle - range, 9 - 2 = 7.
        Assert.Equal(7m, superTrend.DataSeries[0][1]);
        // DataSeries[0] holds the up-trend line and DataSeries[1] the down-trend one, and the
        // series not in force is 0.
        Assert.Equal(0m, superTrend.DataSeries[1][1]);
        // Bar 2 closes at 4 under the kept lower band 7: down trend on the kept upper band 11.
        Assert.Equal(0m, superTrend.DataSeries[0][2]);
        Assert.Equal(11m, superTrend.DataSeries[1][2]);
    }

    private sealed class LevelAtFirstClose : Indicator
    {
        public LevelAtFirstClose()
            : base(true)
        {
        }

        /// <summary>
        /// Only bar 0 adds a line, starting there at the bar's value, which the test expects to be
        /// the close of 9; the null third argument is passed as given.
        /// </summary>
        protected override void OnCalculate(int bar, decimal value)
        {
            if (bar == 0)
                HorizontalLinesTillTouch.Add(new LineTillTouch(bar, value, null));
        }
    }

    [Fact]
    public void LevelIsDrawnOnUntilABarTouchesIt()
    {
        var indicator = new LevelAtFirstClose();
        // Level at 9; bars 1 and 2 stay above it, bar 3 reaches down to it, bar 4 is past it.
        indicator.DataProvider = new TestProvider((20, 16, 18), (26, 20, 24), (28, 22, 26), (24, 18, 20), (30, 10, 12));

        // Bar 3's low of 9 reaches the level and finishes the line there; bar 4 goes further
        // below, but the line stays ended at bar 3.
        var line = Assert.Single(indicator.HorizontalLinesTillTouch);
        Assert.Equal(9m, line.FirstPrice);
        Assert.True(line.Finished);
        Assert.Equal(3, line.SecondBar);
    }
}
