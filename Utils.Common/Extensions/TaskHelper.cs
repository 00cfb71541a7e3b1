namespace Utils.Common.Extensions
{
	using System;
	using System.Diagnostics;
	using System.Threading.Tasks;

	public static class TaskHelper
	{
		/// <summary>
		/// Runs the action on the thread pool; an exception it throws is written to the trace
		/// instead of being lost with the task.
		/// </summary>
		public static Task RunSafe(Action action)
		{
			return Task.Run(() =>
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					Trace.TraceError(ex.ToString());
				}
			});
		}
	}
}
