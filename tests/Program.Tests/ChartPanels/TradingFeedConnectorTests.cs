/*
 * Drives the trading core with a Hub proxy for each dependency, plus a real IdGenerator,
 * TradingSession and PlatformSettings. The tests act as the registry and a connector by raising
 * the handlers the core added to those proxies. The two tests that use a connector call Connect2
 * first and then raise ConnectorConnected. They check what the core passes on to its own
 * subscribers and which handlers stay attached to a connector after ConnectorDisconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.Server;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.SystemStatistics.Amplitude;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The program's trading core (033's TradingFeedConnector) over the connectors the registry
    // reports to it: the searches it runs on a connector's account, the margin changes it hands on,
    // and what stays attached to a connector once the registry removes it.
    public class TradingFeedConnectorTests
    {
        // Keeps the handlers added to each event (add_Error, AddConnectorConnected...) by name,
        // answers a call from Answers by its name (get_Portfolios, GetConnectors...) and every other list empty.
        public class Hub : DispatchProxy
        {
            public readonly Dictionary<string, Delegate> Handlers = new();
            public readonly Dictionary<string, object> Answers = new();

            /// <summary>
            /// Answers come first, so a name in Answers is returned even if it is also an add or
            /// remove method.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var name = targetMethod.Name;
                if (Answers.TryGetValue(name, out var answer))
                    return answer;
                if (args?.Length == 1 && args[0] is Delegate handler && (name.StartsWith("add_") || name.StartsWith("Add") || name.StartsWith("remove_") || name.StartsWith("Remove")))
                {
                    // Add and remove of one event share a key: "add_NewNews" and "remove_NewNews"
                    // both give "NewNews", and "AddConnectorConnected" gives "ConnectorConnected".
                    var key = name.Replace("add_", "").Replace("remove_", "").Replace("Add", "").Replace("Remove", "");
                    Handlers.TryGetValue(key, out var current);
                    // Delegate.Combine with a null current gives just the handler. Delegate.Remove
                    // of the last handler gives null, so an event whose handlers were all removed
                    // keeps its key with a null value.
                    Handlers[key] = name.StartsWith("add_") || name.StartsWith("Add") ? Delegate.Combine(current, handler) : Delegate.Remove(current, handler);
                    return null;
                }
                var type = targetMethod.ReturnType;
                if (type.IsArray)
                    return Array.CreateInstance(type.GetElementType(), 0);
                // An interface a T[] can fill, such as IEnumerable<T>, gets an empty T[].
                // IDictionary<K,V> fails the test because a K[] does not implement it.
                if (type.IsInterface && type.IsGenericType && type.IsAssignableFrom(type.GetGenericArguments()[0].MakeArrayType()))
                    return Array.CreateInstance(type.GetGenericArguments()[0], 0);
                // Value types get their default, and everything else, strings included, gets null.
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }

        private static T Stand<T>() => DispatchProxy.Create<T, Hub>();

        /// <summary>
        /// Handlers[name] throws if nothing was ever added under that name. The ?. covers a key
        /// whose handlers were all removed, and DynamicInvoke runs every combined handler in order.
        /// </summary>
        private static void Raise(object proxy, string name, params object[] arguments) => ((Hub)proxy).Handlers[name]?.DynamicInvoke(arguments);

        private static TradingFeedConnector Core(out IConnectorManager registry)
        {
            // The registry proxy is handed back so the tests can raise ConnectorConnected and
            // ConnectorDisconnected on it.
            registry = Stand<IConnectorManager>();
            var paths = Stand<PathProvider>();
            var history = new HistoryMarketDataSource(Stand<ISecurityProvider>(), Stand<ICachedHistoryMarketDataProvider>(), Stand<IIdGenerator>());
            return new TradingFeedConnector(Stand<IEntityFactory>(), new IdGenerator(), new TradingSession(null, new TimeAndSalesSetup(null, paths), paths),
                registry, Stand<IReplayDataConnector>(), history, Stand<IConnectorNameProvider>(), Stand<ISoundPlayer>(), Stand<ICommissionStore>(),
                Stand<IAccountInfoProvider>(), Stand<IPortfolioRepository>(), Stand<ITradeStore>(), Stand<IPositionCollection>(), Stand<IAmplitudeService>(), new PlatformSettings());
        }

        [Fact]
        public void A_search_on_an_accounts_connector_is_answered_once_and_not_again_with_a_later_searchs_answer()
        {
            var core = Core(out var registry);
            core.Connect2();
            var portfolio = new Portfolio { AccountID = "A1" };
            var connector = Stand<IDataFeedConnector>();
            ((Hub)(object)connector).Answers["get_Portfolios"] = new[] { portfolio };
            Raise(registry, "ConnectorConnected", connector);
            var answered = new List<SecurityFilter>();
            core.SearchSecuritiesResult += (filter, error, found) => answered.Add(filter);
            var first = new SecurityFilter { Code = "ES" };

            core.ApplyFilter(first, portfolio);
            // The answer carries a new filter object with an equal code. Because the check is by
            // reference to first, the core must pass on the filter it was given, not the
            // connector's copy.
            Raise(connector, "SearchSecuritiesResult", new SecurityFilter { Code = "ES" }, null, Array.Empty<Security>());
            core.ApplyFilter(new SecurityFilter { Code = "NQ" }, portfolio);
            Raise(connector, "SearchSecuritiesResult", new SecurityFilter { Code = "NQ" }, null, Array.Empty<Security>());

            // Exactly one answer may be first: the NQ answer must not be delivered under it a
            // second time.
            Assert.Single(answered, filter => ReferenceEquals(filter, first));
        }

        [Fact]
        public void Changing_the_isolated_margin_of_a_position_no_connector_holds_gives_a_failed_task()
        {
            // No Connect2 call and no connector raised, so nothing holds account A9. The call must
            // still return a Task, and that Task must be faulted rather than the call throwing.
            var core = Core(out _);
            var position = new Position { Portfolio = new Portfolio { AccountID = "A9" } };

            var change = core.ChangeIsolatedMarginAsync(position, 5m);

            Assert.NotNull(change);
            Assert.True(change.IsFaulted);
        }

        [Fact]
        public void A_connector_the_registry_removes_keeps_none_of_the_cores_handlers()
        {
            var core = Core(out var registry);
            core.Connect2();
            var connector = Stand<IDataFeedConnector>();
            Raise(registry, "ConnectorConnected", connector);
            var news = new List<News>();
            core.NewNews += news.Add;
            Raise(connector, "NewNews", new News());

            // After the disconnect the core must have removed every handler it added. The second
            // NewNews then finds a null entry and reaches no one, and every key in Handlers is
            // null.
            Raise(registry, "ConnectorDisconnected", connector);
            Raise(connector, "NewNews", new News());

            Assert.Single(news);
            Assert.All(((Hub)(object)connector).Handlers, handler => Assert.Null(handler.Value));
        }
    }
}
