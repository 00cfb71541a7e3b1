namespace Utils.Common.Queue
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Utils.Common.Logging;

	/// <summary>
	/// Runs the actions given to it on the thread pool one at a time, in the order they were given.
	/// </summary>
	public class SerialThreadPool : BaseLoggerSource
	{
		private readonly Queue<Action> actions = new Queue<Action>();
		private bool isRunning;

		public void Process(Action action)
		{
			lock (this.actions)
			{
				this.actions.Enqueue(action);
				if (this.isRunning)
					return;
				this.isRunning = true;
			}

			ThreadPool.QueueUserWorkItem(_ => Run());
		}

		private void Run()
		{
			while (true)
			{
				Action action;
				lock (this.actions)
				{
					if (this.actions.Count == 0)
					{
						this.isRunning = false;
						return;
					}
					action = this.actions.Dequeue();
				}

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
}
