namespace Utils.Common.Queue
{
	/// <summary>
	/// A work item that a queue hands to its processor.
	/// </summary>
	public interface IQueueItem
	{
	}
}
