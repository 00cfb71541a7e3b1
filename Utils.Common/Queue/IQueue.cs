namespace Utils.Common.Queue
{
	/// <summary>
	/// Runs the items of registered processors one after another.
	/// </summary>
	public interface IQueue
	{
		void Register(IQueueProcessor processor);

		void UnRegister(IQueueProcessor processor);

		/// <summary>
		/// Queues the item for the processor; an item of a processor that is not registered is
		/// dropped.
		/// </summary>
		void Process(IQueueProcessor processor, IQueueItem item);
	}
}
