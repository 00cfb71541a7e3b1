/*
 * Runs CachedStorageProvider on a TimerQueue with a 50 ms period and a logger listener. It checks
 * that a Delete request reaches its key callback, and that the queue's later beats log nothing.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using BRARIVIA.Core.Storage;
using Utils.Common.Logging;
using Utils.Common.Queue;
using Xunit;

namespace Program.Tests.Core
{
    public class CachedStorageQueueTests
    {
        private sealed class Listener : ILoggerListener
        {
            public readonly ConcurrentQueue<LoggerItem> Items = new ConcurrentQueue<LoggerItem>();

            public void Add(LoggerItem item) => Items.Enqueue(item);
        }

        [Fact]
        public void The_cached_storage_on_its_timer_queue_runs_its_work_and_its_beats_call_no_heartbeat_it_has_not()
        {
            var path = Path.Combine(Path.GetTempPath(), "storage-queue-test-" + Guid.NewGuid());
            // One key folder, so Delete has a key to put to the callback.
            Directory.CreateDirectory(Path.Combine(path, "ESZ6"));
            var logger = new Logger(Path.Combine(path, "logs"), 1);
            var listener = new Listener();
            logger.AddListener(listener);
            // as the platform's services make it, on a shorter beat
            var queue = new TimerQueue { LoggerName = "CachedStorageProvider", Period = TimeSpan.FromMilliseconds(50) };
            queue.SetParentLoggerSource(logger);
            var provider = new CachedStorageProvider(new StorageProvider(path), queue);
            var asked = new ManualResetEventSlim();

            // The callback signals the first time it is called with a key.
            provider.Delete(DateTime.MinValue, DateTime.MaxValue, key => { asked.Set(); return false; });

            Assert.True(asked.Wait(TimeSpan.FromSeconds(5)));
            // 300 ms spans several 50 ms beats, so anything those beats logged would reach the
            // listener before the check.
            Thread.Sleep(300);
            Assert.Empty(listener.Items);
        }
    }
}
