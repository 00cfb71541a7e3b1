using System;
using System.Linq;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // Replay of stored candles (033's TradeGenerator, which the replay feed uses): a volume candle is
    // played back as its trades, one per tick, from the open price to the close price, each price level
    // giving up exactly the volume it holds on each side.
    public class ReplayTradeGeneratorTests
    {
        private static PriceInfo Level(decimal price, int ticks, decimal ask, decimal bid, decimal between)
            => new PriceInfo { Price = price, Ticks = ticks, AskVolume = ask, BidVolume = bid, BetweenVolume = between };

        [Fact]
        public void A_candle_is_replayed_as_one_trade_per_tick_from_open_to_close_with_every_level_emptied()
        {
            var candle = new VolumeCandle
            {
                OpenTime = new DateTime(2026, 1, 5, 10, 0, 0), OpenPrice = 100, ClosePrice = 102,
                Ticks = 5, AskVolume = 3, BidVolume = 4, BetweenVolume = 1,
            };
            candle.AddPriceInfo(Level(100, 2, ask: 2, bid: 1, between: 0));
            candle.AddPriceInfo(Level(101, 1, ask: 0, bid: 3, between: 0));
            candle.AddPriceInfo(Level(102, 2, ask: 1, bid: 0, between: 1));

            var trades = new TradeGenerator().GenerateTrades(new[] { candle }).ToArray();

            Assert.Equal(5, trades.Length);
            Assert.Equal(100, trades.First().Price);
            Assert.Equal(102, trades.Last().Price);
            Assert.All(trades, t => Assert.InRange(t.Time, candle.OpenTime, candle.OpenTime.AddMinutes(1)));
            Assert.Equal(new[] { (100m, 3m), (101m, 3m), (102m, 2m) },
                trades.GroupBy(t => t.Price).OrderBy(g => g.Key).Select(g => (g.Key, g.Sum(t => t.Volume))));
            Assert.Equal(3, trades.Where(t => t.Direction == TradeDirections.Buy).Sum(t => t.Volume));
            Assert.Equal(4, trades.Where(t => t.Direction == TradeDirections.Sell).Sum(t => t.Volume));
            // the candle's own levels are left as they were
            Assert.Equal(2, candle.TryGetPriceInfo(100).Ticks);
        }
    }
}
