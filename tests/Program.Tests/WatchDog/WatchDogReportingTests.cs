using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Utils.Common.Logging;
using WatchDog.Common.Monitoring;
using Xunit;

namespace Program.Tests.WatchDogCommon
{
    public class WatchDogReportingTests
    {
        /// <summary>
        /// The three properties cover the int, string and bool cases. The test expects them to
        /// arrive as decimal, string and boolean metric values.
        /// </summary>
        public class DbCounters
        {
            public int Count { get; set; }
            public string State { get; set; }
            public bool IsOpen { get; set; }
        }

        /// <summary>
        /// Starts the reporter's endless async void loop on a thread of its own with no
        /// synchronization context, so xunit does not wait for the loop to end.
        /// </summary>
        private static void Start(WatchDogReporter reporter)
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(null);
                reporter.StartAsync();
            });
            thread.Start();
            // Join returns once the async void StartAsync yields at its first pending await.
            // Because there is no synchronization context, the loop then continues on pool
            // threads.
            thread.Join();
        }

        [Fact]
        public void Reporter_sends_each_counter_property_as_a_typed_metric()
        {
            using var standIn = new WatchDogServiceStandIn();
            // The names combine the reporter prefix "App.", the counter prefix "Db." and the
            // property name, giving for example "App.Db.Count". A report goes out every 100 ms.
            var reporter = new WatchDogReporter("App.", new WatchDogService(standIn.EndPoint), TimeSpan.FromMilliseconds(100));
            reporter.RegisterCounter(new DbCounters { Count = 42, State = "ok", IsOpen = true }, "Db.");

            Start(reporter);

            // Each metric is looked for separately, and the Single calls below rely on every
            // matched message carrying exactly one metric.
            var count = standIn.WaitFor(m => m.Metrics.Any(v => v.Name == "App.Db.Count"));
            var state = standIn.WaitFor(m => m.Metrics.Any(v => v.Name == "App.Db.State"));
            var isOpen = standIn.WaitFor(m => m.Metrics.Any(v => v.Name == "App.Db.IsOpen"));

            Assert.Equal(Environment.ProcessId, count.ProcessId);
            // The int property 42 is expected to arrive as a decimal metric with the value 42,
            // with no string variant set.
            Assert.Equal(42d, count.Metrics.Single().DecimalValue.Value);
            Assert.Null(count.Metrics.Single().StringValue);
            Assert.Equal("ok", state.Metrics.Single().StringValue.Value);
            Assert.True(isOpen.Metrics.Single().BooleanValue.Value);
        }

        [Fact]
        public void Logged_items_reach_the_service_as_log_items()
        {
            using var standIn = new WatchDogServiceStandIn();
            var service = new WatchDogService(standIn.EndPoint);
            var logger = new Logger(Path.Combine(Path.GetTempPath(), "watchdog-test-" + Guid.NewGuid()), 1);
            logger.AddListener(service);
            service.Start();

            // Items logged before the client has connected are dropped, so log until one arrives.
            Message received = null;
            var before = DateTime.UtcNow;
            // At most 100 attempts with a 100 ms wait each, so the loop gives up after roughly ten
            // seconds, leaving received null.
            for (var i = 0; i < 100 && received == null; i++)
            {
                logger.LogError("lost");
                received = standIn.WaitFor(m => m.Logs.Count > 0, TimeSpan.FromMilliseconds(100));
            }

            var item = received.Logs.Single();
            Assert.Equal(logger.LoggerName, item.Source);
            Assert.Equal("lost", item.Message);
            Assert.Equal((int)LoggingLevel.Error, item.Level);
            // The item's time is in Unix milliseconds and must fall between the moment logging
            // began and the moment of this check.
            Assert.InRange(item.Time, new DateTimeOffset(before).ToUnixTimeMilliseconds(), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        }

        [Fact]
        public void A_counter_is_registered_once_and_only_before_start()
        {
            // The endpoint is never connected to. Registration is checked without any service.
            var reporter = new WatchDogReporter("App.", new WatchDogService(new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0)), TimeSpan.FromMilliseconds(100));
            var counters = new DbCounters();
            reporter.RegisterCounter(counters);

            // Registering the same instance twice throws, but a new instance of the same type is
            // accepted, so duplicates are judged per instance.
            Assert.Throws<InvalidOperationException>(() => reporter.RegisterCounter(counters));
            reporter.RegisterCounter(new DbCounters());

            Start(reporter);
            // Once the reporter has started, every further registration throws.
            Assert.Throws<InvalidOperationException>(() => reporter.RegisterCounter(new DbCounters()));
        }
    }
}
