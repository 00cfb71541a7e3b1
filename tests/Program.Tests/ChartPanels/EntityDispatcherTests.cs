/*
 * Tests EntityDispatcher using DispatchProxy objects that answer every call with null, so only
 * their identity and order matter. Start binds a handler to a connector, and Enqueue and
 * EnqueueEntity add work to its queue. Stop ends the run, and a new Start succeeds only once the
 * old run has let go.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using BRARIVIA.Core.Models;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The replay's message queue (033's EntityDispatcher): entities and actions queued for a
    // connector are handed on, in order, on the queue's own thread until it stops.
    public class EntityDispatcherTests
    {
        /// <summary>
        /// Every interface call returns null, so a proxy only carries identity;
        /// EntityRegistryBaseTests reuses it for its account provider.
        /// </summary>
        public class Nothing : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }

        [Fact]
        public void Queued_entities_and_actions_run_in_order_until_the_queue_stops()
        {
            var connector = DispatchProxy.Create<IDataFeedConnector, Nothing>();
            var entity = DispatchProxy.Create<IEntity, Nothing>();
            var seen = new BlockingCollection<object>();
            var dispatcher = new EntityDispatcher();

            dispatcher.Start(connector, e => seen.Add(e));
            // A second Start for a connector whose run is active throws instead of replacing the
            // handler.
            Assert.Throws<InvalidOperationException>(() => dispatcher.Start(connector, e => { }));
            dispatcher.EnqueueEntity(entity);
            dispatcher.Enqueue(connector, () => seen.Add("action"));

            Assert.True(seen.TryTake(out var first, 5000));
            Assert.True(seen.TryTake(out var second, 5000));
            // The entity, queued first, arrives before the action, queued second.
            Assert.Equal(new object[] { entity, "action" }, new[] { first, second });

            dispatcher.Stop(connector);
            Thread.Sleep(200);
            dispatcher.EnqueueEntity(entity);
            // After Stop and a short pause, newly queued entities no longer reach the handler.
            Assert.False(seen.TryTake(out _, 200));
        }

        [Fact]
        public void A_restart_once_the_old_run_has_let_go_keeps_what_is_queued_for_the_new_run()
        {
            var connector = DispatchProxy.Create<IDataFeedConnector, Nothing>();
            var old = DispatchProxy.Create<IEntity, Nothing>();
            var fresh = DispatchProxy.Create<IEntity, Nothing>();
            var busy = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var seen = new BlockingCollection<IEntity>();
            var dispatcher = new EntityDispatcher();

            // The handler blocks on release, so the first run stays busy until the backlog below
            // has been queued and Stop called.
            dispatcher.Start(connector, e => { busy.Set(); release.Wait(); });
            dispatcher.EnqueueEntity(old);
            Assert.True(busy.Wait(5000));
            // a long backlog keeps the stopping run busy discarding it
            for (int i = 0; i < 1_000_000; i++) dispatcher.EnqueueEntity(old);
            dispatcher.Stop(connector);
            release.Set();

            while (true)
            {
                // Start throws InvalidOperationException while the stopping run still holds the
                // connector, so it is retried until it succeeds.
                try { dispatcher.Start(connector, seen.Add); break; }
                catch (InvalidOperationException) { }
            }
            dispatcher.EnqueueEntity(fresh);

            Assert.True(seen.TryTake(out var first, 5000));
            // The new run's first entity is fresh, so none of the old backlog leaks into the new
            // handler.
            Assert.Same(fresh, first);
        }
    }
}
