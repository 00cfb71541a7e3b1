using System;
using System.Collections.Generic;
using System.Reflection;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Core.DataProvider;
using CommonServiceLocator;
using OBVENO.DataFeedsCore;
using OBVENO.Strategies.ATM;
using Utils.Common;
using Utils.Common.Serialization;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The ATM strategies' manager (033's StrategyManager): what it tells the listeners that the
    // strategies list registers when a strategy is applied to an account and security, and when it
    // is taken down.
    public class StrategyManagerTests
    {
        public class Defaults : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
                => targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void)
                    ? Activator.CreateInstance(targetMethod.ReturnType)
                    : null;
        }

        // The one service the manager looks up while it attaches a strategy.
        private sealed class Locator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key)
                => serviceType == typeof(MarketDepthGate) ? DispatchProxy.Create<MarketDepthGate, Defaults>() : null;

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => Array.Empty<object>();
        }

        private static T Stand<T>() => DispatchProxy.Create<T, Defaults>();

        [Fact]
        public void Added_listeners_hear_an_applied_strategy_and_removed_listeners_its_removal()
        {
            ServiceLocator.SetLocatorProvider(() => new Locator());
            try
            {
                var history = new HistoryMarketDataSource(Stand<ISecurityProvider>(), Stand<ICachedHistoryMarketDataProvider>(), Stand<IIdGenerator>());
                var manager = new StrategyManager(Stand<IDataFeedSession>(), Stand<ISerializer>(), Stand<IDataFeedConnector>(),
                    Stand<IDialogService2>(), history, Stand<IInstrumentsProvider>());
                var added = new List<OrderRoutingContext>();
                var removed = new List<OrderRoutingContext>();
                manager.AddStrategyAddedHandler(added.Add);
                manager.AddStrategyRemovedHandler(removed.Add);
                var strategy = Stand<IATMStrategy>();

                manager.ApplyStrategy(new Contract(), new Portfolio { AccountID = "A1" }, new Security(), null, strategy);

                Assert.Same(strategy, Assert.Single(added).GetAtmStrategy());
                Assert.Empty(removed);

                // The collection's AddStrategy is the one that stops and detaches a strategy.
                manager.AddStrategy(strategy);

                Assert.Single(added);
                Assert.NotEmpty(removed);
                Assert.All(removed, context => Assert.Same(strategy, context.GetAtmStrategy()));
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }
        }
    }
}
