/*
 * Tests FeedSubscriberBase with a Subscriber that tracks every connector and records each error it
 * is told about. The connector and the connector manager are DispatchProxy Hub objects from
 * TradingFeedConnectorTests: Answers sets what a call returns, and Handlers holds the handlers
 * attached to each event. Raise calls those handlers by event name to act as the connector or the
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The connectors' watcher (033's FeedSubscriberBase, under the connection error tracker and the
    // market depth gate): the errors of the connectors it tracks reach it, once each, while tracked.
    public class FeedSubscriberBaseTests
    {
        private sealed class Subscriber : FeedSubscriberBase
        {
            /// <summary>
            /// Every error passed to OnConnectorError, in order, so the count shows how many times
            /// one error was delivered.
            /// </summary>
            public readonly List<Exception> Errors = new();

            public Subscriber(IConnectorManager manager) : base(manager) { }

            protected override void OnConnectorError(IDataFeedConnector connector, Exception exception) => Errors.Add(exception);

            protected override void OnConnectorAttached(IDataFeedConnector connector) { }

            protected override void OnConnectorDetached(IDataFeedConnector connector) { }

            /// <summary>
            /// True for every connector, so the one connector the manager returns is attached.
            /// </summary>
            protected override bool ShouldTrack(IDataFeedConnector connector) => true;
        }

        /// <summary>
        /// Invokes whatever handler is stored under the event name; the null check makes it a no-op
        /// when nothing is attached.
        /// </summary>
        private static void Raise(object proxy, string name, object argument) => ((TradingFeedConnectorTests.Hub)proxy).Handlers[name]?.DynamicInvoke(argument);

        [Fact]
        public void A_connectors_error_arrives_once_after_a_second_reset_and_not_once_the_connector_is_removed()
        {
            var connector = DispatchProxy.Create<IDataFeedConnector, TradingFeedConnectorTests.Hub>();
            var manager = DispatchProxy.Create<IConnectorManager, TradingFeedConnectorTests.Hub>();
            ((TradingFeedConnectorTests.Hub)(object)manager).Answers["GetConnectors"] = new[] { connector };
            var subscriber = new Subscriber(manager);
            var error = new Exception("feed lost");

            subscriber.Reset();
            // Resetting twice must not attach the error handler twice; the single recorded error
            // shows it was attached once.
            subscriber.Reset();
            Raise(connector, "Error", error);

            Assert.Single(subscriber.Errors);

            // Once the manager reports the connector disconnected, its errors must no longer be
            // recorded, so the count stays at one.
            Raise(manager, "ConnectorDisconnected", connector);
            Raise(connector, "Error", error);

            Assert.Single(subscriber.Errors);
        }
    }
}
