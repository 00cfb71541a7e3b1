/*
 * Saves trades, one depth level and one-minute candles through a StorageProvider rooted in a new
 * temporary folder, then reads them back through a second provider on the same folder, so only
 * what reached the folder is seen. The candles come from a TimeFrameCandleCreator fed the same
 * trades that are stored. A second test saves a batch with one trade id twice and expects that
 * trade to load once.
 */
using System;
using System.IO;
using System.Linq;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Candles.Creators;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage;
using Xunit;

namespace Program.Tests.Core
{
    public class StorageTests
    {
        /// <summary>
        /// Every save and load is keyed on this one day, and each trade time is an offset from it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 11);

        /// <summary>
        /// Builds a new contract and instrument on each call, so the second test can change the
        /// instrument type without touching the first.
        /// </summary>
        private static Contract CreateContract() => new Contract
        {
            Id = 7,
            Code = "ESZ6",
            TickSize = 0.25m,
            LotSize = 1,
            Instrument = new Instrument { Code = "ES", Type = InstrumentTypes.UsFutures, Exchange = new Exchange { Code = "CME" } },
        };

        [Fact]
        public void Trades_their_minute_candles_and_depth_saved_under_the_folder_load_back_in_a_new_provider()
        {
            // A Guid in the folder name keeps each run's files apart; the same path is then opened
            // by two providers.
            var path = Path.Combine(Path.GetTempPath(), "storage-test-" + Guid.NewGuid());
            var contract = CreateContract();
            var provider = new StorageProvider(path);

            var trades = new[]
            {
                new Trade { Id = 1, Contract = contract, Time = Day.AddHours(15), Direction = TradeDirections.Buy, Price = 6001.25m, Volume = 3 },
                new Trade { Id = 2, Contract = contract, Time = Day.AddHours(15).AddSeconds(1), Direction = TradeDirections.Sell, Price = 6001m, Volume = 5 },
                new Trade { Id = 3, Contract = contract, Time = Day.AddHours(15).AddMinutes(1), Direction = TradeDirections.Sell, Price = 6000.75m, Volume = 1 },
            };
            // Trades at 15:00:00 and 15:00:01 share one one-minute candle and the trade at 15:01
            // opens a second, which gives the count of 2 below.
            var creator = new TimeFrameCandleCreator(contract, TimeSpan.FromMinutes(1)) { MaxCandles = 10 };
            foreach (var trade in trades)
                creator.Process(trade);
            Assert.Equal(2, creator.Candles.Count);

            provider.GetTradeStorage(contract).Save(Day, trades);
            provider.GetMarketDepthStorage(contract).Save(Day, new MarketDepth { Contract = contract, Time = Day.AddHours(15), Type = MarketDataTypes.Ask, Price = 6001.5m, Volume = 40 });
            // The same one-minute span is passed again when loading, so both calls reach the same
            // candle storage.
            provider.GetVolumeCandleStorage(contract, TimeSpan.FromMinutes(1)).Save(Day, creator.Candles);

            // A fresh provider holds nothing from the first one, so every value below comes back
            // from the folder.
            var reopened = new StorageProvider(path);
            var loadedTrades = reopened.GetTradeStorage(contract).Load(Day).ToArray();
            // Only price, direction and volume are compared, in saved order.
            Assert.Equal(trades.Select(t => (t.Price, t.Direction, t.Volume)), loadedTrades.Select(t => (t.Price, t.Direction, t.Volume)));
            var depth = Assert.Single(reopened.GetMarketDepthStorage(contract).Load(Day));
            Assert.True(depth.IsAsk);
            Assert.Equal((6001.5m, 40m), (depth.Price, depth.Volume));
            var candle = reopened.GetVolumeCandleStorage(contract, TimeSpan.FromMinutes(1)).Load(Day).First();
            // The first candle opens at trade 1 (6001.25) and closes at trade 2 (6001); the buy of
            // 3 counts as ask volume and the sell of 5 as bid volume.
            Assert.Equal((6001.25m, 6001m, 3m, 5m), (candle.OpenPrice, candle.ClosePrice, candle.AskVolume, candle.BidVolume));
            // Prices are sorted before comparing, because the stored order of the price levels is
            // not part of the check.
            Assert.Equal(new[] { 6001m, 6001.25m }, candle.PriceInfos.Select(p => p.Price).OrderBy(p => p));
            Assert.Contains(Day, reopened.GetTradeStorage(contract).Dates);
        }

        [Fact]
        public void A_trade_repeated_within_one_saved_batch_is_stored_once()
        {
            var path = Path.Combine(Path.GetTempPath(), "storage-test-" + Guid.NewGuid());
            var contract = CreateContract();
            contract.Instrument.Type = InstrumentTypes.RusFutures;
            // Ids 1, 2, 2, 3 give prices 6001, 6002, 6002, 6003 and times from the id, so both
            // copies of id 2 match in every field.
            var trades = new[] { 1, 2, 2, 3 }.Select(id => new Trade
            {
                Id = id, Contract = contract, Time = Day.AddHours(15).AddSeconds(id), Direction = TradeDirections.Buy, Price = 6000m + id, Volume = 1,
            }).ToArray();

            new StorageProvider(path).GetTradeStorage(contract).Save(Day, trades);

            Assert.Equal(new[] { 6001m, 6002m, 6003m }, new StorageProvider(path).GetTradeStorage(contract).Load(Day).Select(t => t.Price));
        }
    }
}
