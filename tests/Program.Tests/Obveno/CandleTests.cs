/*
 * Builds candles tick by tick and checks what the candle types derive from them. This covers OHLC,
 * volume by side and by price level, the point of control, and the live price-unit view for
 * indicators. It also covers replacing and scaling levels, the candle store and the binary form of
 * a price level. Prices are integer ticks: Print makes a trade timed relative to Start, and
 * MinuteCandle shifts each tick into its minute before feeding it to CalculateTick.
 */
using System;
using System.Globalization;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using Xunit;

namespace Program.Tests.Obveno
{
    public class CandleTests
    {
        private static readonly DateTime Start = new DateTime(2026, 12, 1, 10, 0, 0);

        /// <summary>
        /// Prices stay integer ticks, and are turned into prices only where a tick size is given.
        /// </summary>
        private static Tick Print(int seconds, int price, decimal volume, TradeDirection direction) =>
            new Tick { Time = Start.AddSeconds(seconds), Price = price, Volume = volume, Direction = direction, Type = Tick.DataType.Trade };

        private static Candle MinuteCandle(int minute, params Tick[] ticks)
        {
            var candle = new Candle(Start.AddMinutes(minute));
            foreach (var tick in ticks)
            {
                // The tick is moved into the candle's minute in place, so reusing one Tick object
                // for another minute would shift it twice.
                tick.Time = tick.Time.AddMinutes(minute);
                candle.CalculateTick(tick);
            }
            return candle;
        }

        [Fact]
        public void The_store_keeps_candles_built_from_ticks()
        {
            var store = new CandlesStore();
            store.Add(MinuteCandle(0, Print(0, 400, 2, TradeDirection.Buy), Print(59, 402, 1, TradeDirection.Sell)));
            store.Add(MinuteCandle(1, Print(0, 402, 1, TradeDirection.Buy), Print(30, 399, 4, TradeDirection.Sell)));

            Assert.Equal(2, store.Count);
            Assert.Same(store[1], store.LastCandle);
            // TotalTime sums each candle's span from its first to its last tick: 59 s for the
            // first candle and 30 s for the second.
            Assert.Equal(TimeSpan.FromSeconds(59 + 30), store.TotalTime);
            // At a 0.25 tick the first candle's 400, 402, 400, 402 give 100.00, 100.50, 100.00,
            // 100.50, and the second's 402, 402, 399, 399 give 100.50, 100.50, 99.75, 99.75; each
            // line ends with open, high, low and close.
            var lines = store.Export(p => (p * 0.25m).ToString(CultureInfo.InvariantCulture));
            Assert.EndsWith(",100.00,100.50,100.00,100.50", lines[0]);
            Assert.EndsWith(",100.50,100.50,99.75,99.75", lines[1]);

            store.RemoveLastCandle();
            Assert.Equal(1, store.Count);
            Assert.Single(store.ToArray());
        }

        [Fact]
        public void A_candle_sums_prints_by_side_and_level_and_skips_quotes()
        {
            var candle = MinuteCandle(0,
                Print(0, 100, 2, TradeDirection.Buy),
                new Tick { Time = Start.AddSeconds(5), Price = 90, Volume = 50, Type = Tick.DataType.Bid },
                Print(20, 102, 1, TradeDirection.Sell),
                Print(40, 101, 3, TradeDirection.Between),
                Print(50, 101, 1, TradeDirection.Buy));

            // The bid quote at 90 leaves no trace: there is no level at 90, the low stays 100 and
            // the last time is the final print at 50 s.
            Assert.Equal((100, 102, 100, 101), (candle.Open, candle.High, candle.Low, candle.Close));
            // Ask sums buys (2 + 1 = 3), Bid sums sells (1), Betweens holds the 3 without a side,
            // and Ticks counts the four prints; delta is 3 − 1 = 2.
            Assert.Equal((3m, 1m, 3m, 4), (candle.Ask, candle.Bid, candle.Betweens, candle.Ticks));
            Assert.Equal(2m, candle.Delta);
            // Level 101 holds 3 + 1 = 4, the largest volume, so it is the point of control.
            Assert.Equal(101, candle.MaxVolLevel.Price);
            Assert.Equal(4m, candle[101].Vol);
            Assert.Null(candle[90]);
            Assert.Equal(Start.AddSeconds(50), candle.LastTime);
        }

        [Fact]
        public void Indicators_see_the_candle_in_price_units()
        {
            var candle = MinuteCandle(0, Print(0, 400, 2, TradeDirection.Buy), Print(10, 404, 5, TradeDirection.Sell));

            var indicatorCandle = candle.IndicatorCandle(0.25m);

            // At a 0.25 tick, 400 reads as 100 and 404 as 101.
            Assert.Equal((100m, 101m, 100m, 101m), (indicatorCandle.Open, indicatorCandle.High, indicatorCandle.Low, indicatorCandle.Close));
            // Level 404 has the largest volume, 5, all of it sold, so it is also the most negative
            // delta.
            Assert.Equal(101m, indicatorCandle.MaxVolumePriceInfo.Price);
            Assert.Equal(101m, indicatorCandle.MaxNegativeDeltaPriceInfo.Price);
            Assert.Equal(Start, indicatorCandle.Time);

            // The indicator view reads the candle live: a new print at 408 raises its high to 102
            // without it being rebuilt.
            candle.CalculateTick(Print(20, 408, 1, TradeDirection.Buy));
            Assert.Equal(102m, indicatorCandle.High);
        }

        [Fact]
        public void An_inserted_candle_replaces_the_levels_and_their_point_of_control()
        {
            var candle = MinuteCandle(0, Print(0, 100, 5, TradeDirection.Buy));

            // Inserting replaces the levels rather than adding to them: the 100 level is gone, and
            // the point of control is 200 with 3.
            candle.InsertCandle(MinuteCandle(0, Print(0, 200, 3, TradeDirection.Buy), Print(10, 201, 1, TradeDirection.Sell)));

            Assert.Null(candle[100]);
            Assert.Equal((200, 3m), (candle.MaxVolLevel.Price, candle.MaxVolLevel.Vol));
        }

        [Fact]
        public void A_scaled_candle_merges_the_levels_that_fall_into_one_step()
        {
            var candle = MinuteCandle(0, Print(0, 101, 2, TradeDirection.Buy), Print(10, 104, 3, TradeDirection.Sell), Print(20, 106, 1, TradeDirection.Buy));

            // Each price is divided by 5 with integer division: 101 and 104 both become 20 with 2
            // + 3 = 5, and 106 becomes 21 with 1; the total volume is unchanged.
            var scaled = candle.ScaleIt(5, true);

            Assert.Equal(new[] { (20, 5m), (21, 1m) }, scaled.AllPrices.Values.Select(l => (l.Price, l.Vol)).OrderBy(l => l.Price).ToArray());
            Assert.Equal(candle.Volume, scaled.Volume);
            Assert.Equal((20, 21), (scaled.Low, scaled.High));
        }

        [Fact]
        public void A_price_level_written_in_the_new_layout_reads_back()
        {
            var level = new PriceInfo { Price = 4321, Ticks = 7, Bid = 10, Ask = 25, Between = 3, Time = 90 };

            // Bytes from the layout chosen by true are read back from offset 0, and every field
            // returns unchanged.
            var read = new PriceInfo(level.GetBytes(true).ToArray(), 0, 1m);

            Assert.Equal((4321, 7, 10m, 25m, 3m, 90u), (read.Price, read.Ticks, read.Bid, read.Ask, read.Between, read.Time));
            // The layout chosen by false is 36 bytes long.
            Assert.Equal(36, level.GetBytes(false).Count);
        }
    }
}
