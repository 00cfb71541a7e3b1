namespace Utils.Common.Queue
{
	using System;

	/// <summary>
	/// Does the work of the items queued for it, on the queue's thread.
	/// </summary>
	public interface IQueueProcessor
	{
		/// <summary>
		/// How often <see cref="ProcessHeartbeat"/> is called; zero for never.
		/// </summary>
		TimeSpan HeartbeatTimeout { get; }

		void Process(IQueueItem item);

		void ProcessHeartbeat();
	}
}
