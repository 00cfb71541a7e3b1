namespace Utils.Common.Queue
{
	/// <summary>
	/// Something that does its work on a queue.
	/// </summary>
	public interface IQueueContainer
	{
		/// <summary>
		/// Waits until the work queued so far has been done.
		/// </summary>
		void Force();
	}
}
