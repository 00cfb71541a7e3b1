using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Core.Server.Auth;
using BRARIVIA.Core.Storage;
using BRARIVIA.Platform.DataFeedManager.Replay;
using SubscriptionType = OBVENO.DataFeedsCore.SubscriptionType;
using Utils.Common.Queue;
using Xunit;
using Trade = BRARIVIA.Core.Models.Trade;

namespace Program.Tests.Platform
{
    // Replay of a stored day: the replay feed asks the history cache (as ServicesModule2 joins it
    // over the program's storage folder) for the session of the chosen times, the cache finds the
    // day by the exchange's session and reads it back, and the feed plays the trades from From up
    // to To after the trades before From.
    public class ReplayStoredDayTests
    {
        private static readonly DateTime Day = new DateTime(2026, 12, 9);

        [Fact]
        public async Task A_stored_day_is_found_by_its_session_and_played_from_the_start_time_up_to_the_end_time()
        {
            var (path, contract, authClient, cache) = StoreDay(new[] { 14.99, 15, 15.0003, 15.02, 16.5 }.Select(h => Day.AddHours(h)));
            var played = new ConcurrentQueue<Trade>();
            var initialized = new TaskCompletionSource();
            var feed = new ReplayDataFeed(cache, ((IAuthClient)authClient).IdGenerator, entity =>
            {
                if (entity is Trade trade)
                    played.Enqueue(trade);
                else if (entity is ReplayStateEntity { State: ReplayStates.Initialized })
                    initialized.TrySetResult();
            })
            {
                From = Day.AddHours(15), To = Day.AddHours(16), Speed = 1000, MarketDataType = ReplayMarketDataTypes.TradesAndGeneratedBestPrices,
            };
            feed.AddSubscription(contract, SubscriptionType.Trade);
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));

            await feed.LoadAsync(new ItemSequence(new[] { new ContractKey(contract) }), timeout.Token).WaitAsync(timeout.Token);
            var run = feed.StartAsync(timeout.Token);
            await initialized.Task.WaitAsync(timeout.Token);
            // The feed holds its step gate right after it reports Initialized; Play comes later.
            await Task.Delay(500);
            await feed.StepAsync(timeout.Token);
            await run;

            Assert.Equal(new[] { 6000m, 6001m, 6002m, 6003m }, played.Select(t => t.Price));
            Directory.Delete(path, true);
        }

        [Fact]
        public async Task A_new_start_stops_the_replay_that_plays()
        {
            // Thirty trades a second apart: at speed 1 they play for thirty seconds.
            var (path, contract, authClient, cache) = StoreDay(Enumerable.Range(0, 30).Select(i => Day.AddHours(15).AddSeconds(i)));
            var initialized = new SemaphoreSlim(0);
            var feed = new ReplayDataFeed(cache, ((IAuthClient)authClient).IdGenerator, entity =>
            {
                if (entity is ReplayStateEntity { State: ReplayStates.Initialized })
                    initialized.Release();
            })
            {
                From = Day.AddHours(15), To = Day.AddHours(16), Speed = 1, MarketDataType = ReplayMarketDataTypes.TradesAndGeneratedBestPrices,
            };
            feed.AddSubscription(contract, SubscriptionType.Trade);
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));

            await feed.LoadAsync(new ItemSequence(new[] { new ContractKey(contract) }), timeout.Token).WaitAsync(timeout.Token);
            var first = feed.StartAsync(timeout.Token);
            Assert.True(await initialized.WaitAsync(TimeSpan.FromSeconds(20)));
            await Task.Delay(500);
            _ = feed.StepAsync(timeout.Token);
            await Task.Delay(1500);

            // The playing replay is cancelled at once, and the new one reaches its start.
            var second = feed.StartAsync(timeout.Token);
            Assert.True(await initialized.WaitAsync(TimeSpan.FromSeconds(10)));
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => first);
            timeout.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => second);
            Directory.Delete(path, true);
        }

        // A day of trades, one a time, at 6000, 6001, ..., stored in a new folder, and the history cache over it.
        private static (string, Contract, AuthClient, CachedHistoryMarketDataProvider) StoreDay(System.Collections.Generic.IEnumerable<DateTime> times)
        {
            var path = Directory.CreateTempSubdirectory().FullName;
            // The exchange as the sign-in's exchange list gives it: a zone and a session each weekday.
            var exchange = new Exchange { Code = "CME", TimeZone = "UTC" };
            exchange.WorkingTimes = Enumerable.Range(1, 5).Select(d => new WorkingTime
            {
                StartDay = (DayOfWeek)d, StartTime = TimeSpan.FromHours(8), EndDay = (DayOfWeek)d, EndTime = TimeSpan.FromHours(17),
            }).ToList();
            var contract = new Contract { Id = 7, Code = "ESZ6", TickSize = 0.25m, LotSize = 1, Instrument = new Instrument { Code = "ES", Type = InstrumentTypes.UsFutures, Exchange = exchange } };
            var storage = new StorageProvider(path);
            storage.GetTradeStorage(contract).Save(Day, times.Select((t, i) => new Trade
            {
                Id = i + 1, Contract = contract, Time = t, Direction = TradeDirections.Buy, Price = 6000 + i, Volume = 1,
            }).ToArray());

            var queue = new SingleThreadQueue();
            var authClient = new AuthClient(queue);
            // Not connected: a day missing from the store would fail here.
            var server = new ServerHistoryMarketDataProvider(queue, authClient, authClient, _ => null);
            return (path, contract, authClient, new CachedHistoryMarketDataProvider(queue, authClient, server, storage, DispatchProxyOf<IInstrumentsProvider>()));
        }

        // The instruments are not read for a stored day's request.
        private static T DispatchProxyOf<T>() where T : class => System.Reflection.DispatchProxy.Create<T, NoInstruments>();

        public class NoInstruments : System.Reflection.DispatchProxy
        {
            protected override object Invoke(System.Reflection.MethodInfo method, object[] args) => null;
        }
    }
}
