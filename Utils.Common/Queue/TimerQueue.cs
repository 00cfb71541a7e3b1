namespace Utils.Common.Queue
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Threading;
	using Utils.Common.Logging;

	/// <summary>
	/// A queue that works in beats: every <see cref="Period"/> it runs the items queued since the
	/// last beat, in the order they came, and then the heartbeat of each registered processor that
	/// has a heartbeat timeout (zero for none).
	/// </summary>
	public class TimerQueue : BaseLoggerSource, IQueue
	{
		private readonly ConcurrentQueue<(IQueueProcessor Processor, IQueueItem Item)> items = new ConcurrentQueue<(IQueueProcessor, IQueueItem)>();
		private readonly List<IQueueProcessor> processors = new List<IQueueProcessor>();
		private readonly object beatSync = new object();
		private Timer timer;

		public TimeSpan Period { get; set; } = TimeSpan.FromSeconds(1);

		public void Register(IQueueProcessor processor)
		{
			lock (this.processors)
			{
				this.processors.Add(processor);
				this.timer ??= new Timer(_ => Beat(), null, Period, Period);
			}
		}

		public void UnRegister(IQueueProcessor processor)
		{
			lock (this.processors)
				this.processors.Remove(processor);
		}

		public void Process(IQueueProcessor processor, IQueueItem item) => this.items.Enqueue((processor, item));

		private void Beat()
		{
			// A beat that outlasts the period makes the next one wait rather than overlap.
			lock (this.beatSync)
			{
				IQueueProcessor[] registered;
				lock (this.processors)
					registered = this.processors.ToArray();

				while (this.items.TryDequeue(out var entry))
				{
					if (Array.IndexOf(registered, entry.Processor) >= 0)
						Run(() => entry.Processor.Process(entry.Item));
				}

				foreach (var processor in registered)
				{
					if (processor.HeartbeatTimeout > TimeSpan.Zero)
						Run(processor.ProcessHeartbeat);
				}
			}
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
