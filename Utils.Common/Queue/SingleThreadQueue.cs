namespace Utils.Common.Queue
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Threading;
	using Utils.Common.Logging;

	/// <summary>
	/// A queue with one worker thread: items run in the order they came, and each registered
	/// processor's heartbeat runs when its timeout has passed.
	/// </summary>
	public class SingleThreadQueue : BaseLoggerSource, IQueue
	{
		private static readonly TimeSpan IdleWait = TimeSpan.FromMilliseconds(100);
		private readonly BlockingCollection<(IQueueProcessor Processor, IQueueItem Item)> items = new BlockingCollection<(IQueueProcessor, IQueueItem)>();
		private readonly Dictionary<IQueueProcessor, DateTime> processors = new Dictionary<IQueueProcessor, DateTime>();

		private readonly Thread thread;

		public SingleThreadQueue()
		{
			this.thread = new Thread(Run) { IsBackground = true, Name = nameof(SingleThreadQueue) };
			this.thread.Start();
		}

		public void Register(IQueueProcessor processor)
		{
			lock (this.processors)
				this.processors[processor] = DateTime.UtcNow;
		}

		public void UnRegister(IQueueProcessor processor)
		{
			lock (this.processors)
				this.processors.Remove(processor);
		}

		public void Process(IQueueProcessor processor, IQueueItem item) => this.items.Add((processor, item));

		/// <summary>
		/// Waits until the items queued before the call have run; on the queue's own thread it
		/// returns at once, those items running right after the current one.
		/// </summary>
		public void Flush()
		{
			if (Thread.CurrentThread == this.thread)
				return;

			using var done = new ManualResetEventSlim();
			this.items.Add((null, new FlushItem(done)));
			done.Wait();
		}

		private void Run()
		{
			while (true)
			{
				if (this.items.TryTake(out var entry, IdleWait) && entry.Item is FlushItem flush)
				{
					flush.Done.Set();
				}
				else if (entry.Processor != null)
				{
					bool registered;
					lock (this.processors)
						registered = this.processors.ContainsKey(entry.Processor);

					if (registered)
						Run(() => entry.Processor.Process(entry.Item));
				}

				Heartbeats();
			}
		}

		private void Heartbeats()
		{
			var now = DateTime.UtcNow;
			var due = new List<IQueueProcessor>();
			lock (this.processors)
			{
				foreach (var pair in this.processors)
				{
					var timeout = pair.Key.HeartbeatTimeout;
					if (timeout > TimeSpan.Zero && now - pair.Value >= timeout)
						due.Add(pair.Key);
				}

				foreach (var processor in due)
					this.processors[processor] = now;
			}

			foreach (var processor in due)
				Run(processor.ProcessHeartbeat);
		}

		private sealed class FlushItem : IQueueItem
		{
			public FlushItem(ManualResetEventSlim done)
			{
				Done = done;
			}

			public ManualResetEventSlim Done { get; }
		}

		/// <summary>
		/// One failing item is logged and the queue goes on with the next.
		/// </summary>
		private void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				this.LogError("Queue item failed", ex);
			}
		}
	}
}
