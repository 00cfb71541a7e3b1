namespace Utils.Common
{
	using System;
	using System.Collections.Concurrent;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// Runs actions one after another on a thread of its own.
	/// </summary>
	public class AsyncOneThreadProcessor
	{
		private readonly BlockingCollection<Action> actions = new BlockingCollection<Action>();

		public AsyncOneThreadProcessor()
		{
			new Thread(() =>
			{
				foreach (var action in this.actions.GetConsumingEnumerable())
					action();
			})
			{
				IsBackground = true,
				Name = nameof(AsyncOneThreadProcessor)
			}.Start();
		}

		/// <summary>
		/// Queues the action; the task ends when it has run, with its exception if it threw.
		/// </summary>
		public Task Run(Action action)
		{
			var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
			this.actions.Add(() =>
			{
				try
				{
					action();
					completion.SetResult();
				}
				catch (Exception ex)
				{
					completion.SetException(ex);
				}
			});

			return completion.Task;
		}
	}
}
