using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Statistics;
using Xunit;

namespace Program.Tests.Platform
{
    // The program's statistics (033's TradingStatisticsProvider over the core's TradingStatistics):
    // fills of one account and security are paired first in, first out into round trips, which are
    // stored with their entry fill and make the equity curve and the long/short/total rows.
    public class TradingStatisticsTests
    {
        // An in-memory store for the provider's order, fill and history stores: it keeps what is
        // added, finds nothing by key and answers every period query with all it holds.
        public class Store : DispatchProxy
        {
            public readonly List<object> Items = new List<object>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                switch (method.Name)
                {
                    case "AddItem": if (!Items.Contains(args[0])) Items.Add(args[0]); return null;
                    case "RemoveItem": return Items.Remove(args[0]);
                    case "Disconnect": Items.Clear(); return null;
                    case "FindTrade": case "FindOrder": return null;
                }

                var type = method.ReturnType.GetGenericArguments()[0];
                var array = Array.CreateInstance(type, Items.Count);
                Items.ToArray().CopyTo(array, 0);
                return array;
            }
        }

        private static T Create<T>(out Store store)
        {
            var proxy = DispatchProxy.Create<T, Store>();
            store = (Store)(object)proxy;
            return proxy;
        }

        [Fact]
        public void Fills_are_paired_into_round_trips_with_their_results_per_side()
        {
            var provider = new TradingStatisticsProvider(Create<IOrderRepository>(out _), Create<ITradeStore>(out var trades), Create<IHistoryTradeProvider>(out var history));
            var security = new Security { Code = "ES", TickSize = 0.5m, TickCost = 5m };
            var time = new DateTime(2026, 3, 2, 10, 0, 0);
            MyTrade Fill(string id, OrderDirections side, decimal price, decimal volume, decimal? commission = null) =>
                new MyTrade { Id = id, AccountID = "A", SecurityId = "ES", Security = security, OrderDirection = side, Price = price, Volume = volume, Commission = commission, Time = time = time.AddMinutes(1) };

            var buy = Fill("1", OrderDirections.Buy, 100m, 2m, -4m);
            var sell = Fill("2", OrderDirections.Sell, 110m, 3m);
            provider.RecordTrade(buy);
            provider.RecordTrade(sell);
            provider.RecordTrade(Fill("3", OrderDirections.Buy, 112m, 1m));

            // 2 long at 100 closed at 110: 20 ticks of 5 each minus the entry's commission; the
            // 1 left short at 110 is closed at 112: 4 ticks lost.
            var stored = history.Items.Cast<HistoryMyTrade>().ToArray();
            Assert.Equal(new[] { (OrderDirections.Buy, 2m, 196m), (OrderDirections.Sell, 1m, -20m) }, stored.Select(h => (h.Direction, h.CloseVolume, h.PnL)));
            Assert.Same(buy, stored[0].EnterTrade);
            Assert.Equal((0m, 0m), (buy.OpenVolume, sell.OpenVolume));
            Assert.Equal(3, trades.Items.Count);

            var statistics = provider.Realtime;
            var net = statistics.Statistics.First();
            Assert.Equal((196m, -20m, 176m), (net.Long, net.Short, net.Total));
            Assert.Equal(new[] { 196m, 176m }, statistics.Equity.Select(e => e.TotalEquity));
            Assert.Equal(20m, statistics.Statistics.Single(p => p.Name == "Max drawdown").Total);
        }

        [Fact]
        public void Only_opposite_fills_of_one_account_and_security_pair_and_a_period_load_pairs_nothing()
        {
            var provider = new TradingStatisticsProvider(Create<IOrderRepository>(out _), Create<ITradeStore>(out var trades), Create<IHistoryTradeProvider>(out var history));
            var time = new DateTime(2026, 3, 2, 10, 0, 0);
            MyTrade Fill(string id, string account, string security, OrderDirections side) =>
                new MyTrade { Id = id, AccountID = account, SecurityId = security, OrderDirection = side, Price = 10m, Volume = 1m, Time = time = time.AddMinutes(1) };

            provider.RecordTrade(Fill("1", "A", "X", OrderDirections.Buy));
            provider.RecordTrade(Fill("2", "A", "X", OrderDirections.Buy));
            provider.RecordTrade(Fill("3", "B", "X", OrderDirections.Sell));
            provider.RecordTrade(Fill("4", "A", "Y", OrderDirections.Sell));
            Assert.Empty(history.Items);
            Assert.Equal(0, provider.Realtime.Statistics.First().Total);

            // A stored closing fill is listed by a period load but not paired with the open ones.
            trades.Items.Add(Fill("5", "A", "X", OrderDirections.Sell));
            var loaded = provider.LoadAsync(DateTime.MinValue, DateTime.MaxValue).Result;
            Assert.Equal(5, loaded.MyTrades.Count());
            Assert.Empty(loaded.HistoryMyTrades);
            Assert.All(trades.Items.Cast<MyTrade>(), t => Assert.Equal(1m, t.OpenVolume));
        }
    }
}
