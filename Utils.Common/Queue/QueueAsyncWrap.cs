/*
 * Provides an awaitable that always suspends the method. Its continuation is queued as an item for
 * this processor, so the queue's thread runs the rest of the method when it reaches that item.
 */
namespace Utils.Common.Queue
{
	using System;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Lets async code move onto a queue's thread: the rest of a method after
	/// <c>await SwitchToQueueThreadAsync()</c> runs as an item of that queue.
	/// </summary>
	public sealed class QueueAsyncWrap : IQueueProcessor
	{
		private readonly IQueue queue;

		public QueueAsyncWrap(IQueue queue)
		{
			this.queue = queue ?? throw new ArgumentNullException(nameof(queue));
			// Registration happens here because the queue drops items of processors that are not
			// registered.
			this.queue.Register(this);
		}

		public TimeSpan HeartbeatTimeout => TimeSpan.Zero;

		public QueueAwaitable SwitchToQueueThreadAsync() => new QueueAwaitable(this);

		/// <summary>
		/// Every item this processor receives comes from Post, so the cast holds.
		/// </summary>
		public void Process(IQueueItem item) => ((ContinuationItem)item).Continuation();

		public void ProcessHeartbeat()
		{
		}

		private void Post(Action continuation) => this.queue.Process(this, new ContinuationItem(continuation));

		private sealed class ContinuationItem : IQueueItem
		{
			public ContinuationItem(Action continuation) => Continuation = continuation;

			public Action Continuation { get; }
		}

		public readonly struct QueueAwaitable : INotifyCompletion
		{
			private readonly QueueAsyncWrap owner;

			internal QueueAwaitable(QueueAsyncWrap owner) => this.owner = owner;

			public QueueAwaitable GetAwaiter() => this;

			/// <summary>
			/// Returning false makes await always call OnCompleted, so execution moves to the queue
			/// even when it is already on the queue's thread.
			/// </summary>
			public bool IsCompleted => false;

			public void OnCompleted(Action continuation) => this.owner.Post(continuation);

			public void GetResult()
			{
			}
		}
	}
}
