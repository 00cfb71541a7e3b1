/*
 * Feeds hand-built trades to volume, time-frame and reversal candle creators and checks where each
 * one closes a candle. It also checks that trade storage refuses an oversized volume with the
 * contract named, and that a big trade gives a between trade a side from the prior quotes. Every
 * trade is timed in seconds after the fixed Day, on a contract with a 0.25 tick.
 */
using System;
using System.Linq;
using BRARIVIA.Core.Candles.Creators;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage;
using Xunit;

namespace Program.Tests.Core
{
    public class CandleRulesTests
    {
        /// <summary>
        /// Day is on the whole minute, which the minute-candle test depends on for its expected
        /// open times.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 11, 15, 0, 0);

        private static Contract CreateContract() => new Contract
        {
            Code = "ESZ6",
            TickSize = 0.25m,
            LotSize = 1,
            Instrument = new Instrument { Code = "ES", Type = InstrumentTypes.UsFutures, Exchange = new Exchange { Code = "CME", TimeZone = "UTC" } },
        };

        private static Trade At(Contract contract, int seconds, decimal price, decimal volume, TradeDirections direction = TradeDirections.Buy) =>
            new Trade { Contract = contract, Time = Day.AddSeconds(seconds), Price = price, Volume = volume, Direction = direction };

        [Fact]
        public void A_volume_candle_closes_once_it_reached_its_volume_and_keeps_a_level_per_price()
        {
            var contract = CreateContract();
            var creator = new VolumeCandleCreator(contract, 10) { MaxCandles = 10 };

            // The first two trades add up to the candle's volume of 10 (6 + 4), which closes it;
            // the third trade's 1 opens the second candle.
            creator.Process(At(contract, 0, 6000m, 6));
            creator.Process(At(contract, 1, 6000.25m, 4, TradeDirections.Sell));
            creator.Process(At(contract, 2, 6000.25m, 1));

            Assert.Equal(2, creator.Candles.Count);
            var first = creator.Candles[0];
            // The buy adds 6 to the ask volume and the sell adds 4 to the bid volume. Two distinct
            // prices give two ticks, a low of 6000 and a high of 6000.25.
            Assert.Equal((6000m, 6000.25m, 6m, 4m, 2), (first.LowPrice, first.HighPrice, first.AskVolume, first.BidVolume, first.Ticks));
            Assert.Equal(new[] { 6000m, 6000.25m }, first.PriceInfos.Select(p => p.Price).OrderBy(p => p));
            Assert.Equal(1, creator.Candles[1].AskVolume);
        }

        [Fact]
        public void A_minute_candle_opens_on_the_minute_and_a_trade_a_minute_later_starts_the_next()
        {
            var contract = CreateContract();
            var creator = new TimeFrameCandleCreator(contract, TimeSpan.FromMinutes(1)) { MaxCandles = 10 };

            creator.Process(At(contract, 25, 6000m, 1));
            creator.Process(At(contract, 59, 6000m, 1));
            // The trades at 25 s and 59 s fall in the first minute. The trade at 85 s is 1:25 in,
            // so it opens a candle at Day plus one minute, not at its own time.
            creator.Process(At(contract, 85, 6000m, 1));

            Assert.Equal(new[] { Day, Day.AddMinutes(1) }, creator.Candles.Select(c => c.OpenTime));
        }

        [Fact]
        public void A_reversal_bar_closes_when_the_session_changes()
        {
            var contract = CreateContract();
            // Sessions run 8:00 to 17:00 on Monday through Friday, in the exchange's UTC time
            // zone.
            contract.Instrument.Exchange.WorkingTimes = Enumerable.Range(1, 5).Select(d => new WorkingTime
            {
                StartDay = (DayOfWeek)d, StartTime = TimeSpan.FromHours(8), EndDay = (DayOfWeek)d, EndTime = TimeSpan.FromHours(17),
            }).ToList();
            var creator = new ReversalXCandleCreator(contract, 3, 5) { MaxCandles = 10 };

            creator.Process(At(contract, 0, 6000m, 1));
            // This trade is three days after the first and one tick away. The first bar closes
            // because the session changed, and a second bar opens at this trade's time.
            creator.Process(At(contract, (int)TimeSpan.FromDays(3).TotalSeconds, 6000.25m, 1));

            Assert.Equal(new[] { Day, Day.AddDays(3) }, creator.Candles.Select(c => c.OpenTime));
        }

        [Fact]
        public void A_volume_beyond_what_the_storage_format_holds_is_refused_with_the_contract_named()
        {
            var contract = CreateContract();
            // A fresh folder under the temp path, made unique by a Guid, so no earlier run's files
            // are read.
            var storage = new StorageProvider(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "storage-test-" + Guid.NewGuid())).GetTradeStorage(contract);

            // The volume is five billion. The storage refuses it with an OverflowException whose
            // message must carry the contract code.
            var error = Assert.Throws<OverflowException>(() => storage.Save(Day.Date, At(contract, 0, 6000m, 5_000_000_000m)));
            Assert.Contains("ESZ6", error.Message);
        }

        [Fact]
        public void A_big_trade_of_a_between_trade_at_the_ask_is_a_buy_and_at_the_bid_a_sell()
        {
            var contract = CreateContract();
            // Each call builds a big trade whose prior ask is 6000.25 and prior bid is 6000, then
            // adds one between trade at the given price.
            BigTrade Of(decimal price)
            {
                var big = new BigTrade { PrevAsk = new MarketDepth { Type = MarketDataTypes.Ask, Price = 6000.25m }, PrevBid = new MarketDepth { Type = MarketDataTypes.Bid, Price = 6000m } };
                big.AddTrade(At(contract, 0, price, 1, TradeDirections.Between));
                return big;
            }

            // A between trade at the prior ask price resolves to Buy, and one at the prior bid
            // price resolves to Sell.
            Assert.Equal(TradeDirections.Buy, Of(6000.25m).Direction);
            Assert.Equal(TradeDirections.Sell, Of(6000m).Direction);
        }
    }
}
