namespace Utils.Common
{
	using System.Threading.Tasks;

	public static class TaskExtensions
	{
		/// <summary>
		/// Marks the task's exception as seen, so a fault of a task that nobody awaits is not
		/// raised as unobserved.
		/// </summary>
		public static Task ObserveException(this Task task)
		{
			task.ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
			return task;
		}

		/// <summary>
		/// Blocks until the task has ended, throwing its exception if it failed.
		/// </summary>
		public static void WaitAsyncTask(this Task task) => task.GetAwaiter().GetResult();
	}
}
