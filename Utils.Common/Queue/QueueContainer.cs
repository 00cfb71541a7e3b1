namespace Utils.Common.Queue
{
	using Utils.Common.Logging;

	/// <summary>
	/// Base of a logger source that does its work on a queue: it registers itself there when it
	/// is a processor.
	/// </summary>
	public abstract class QueueContainer : BaseLoggerSource, IQueueContainer
	{
		protected QueueContainer(IQueue queue)
		{
			queue.ThrowIfNull();
			Queue = queue;

			if (this is IQueueProcessor processor)
				queue.Register(processor);
		}

		protected IQueue Queue { get; }

		public void Force() => (Queue as SingleThreadQueue)?.Flush();
	}
}
