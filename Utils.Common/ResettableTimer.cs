namespace Utils.Common
{
	using System;
	using System.Threading;

	/// <summary>
	/// A one-shot timer: each <see cref="Reset"/> starts the <see cref="Period"/> anew, and
	/// <see cref="Activated"/> is raised once it runs out. Dispose stops it; a later Reset starts
	/// it again.
	/// </summary>
	public class ResettableTimer : IDisposable
	{
		private readonly Timer timer;

		public ResettableTimer()
		{
			this.timer = new Timer(_ => Activated?.Invoke());
		}

		public TimeSpan Period { get; set; }

		public event Action Activated;

		public void Reset() => this.timer.Change(Period, Timeout.InfiniteTimeSpan);

		/// <summary>
		/// Raises <see cref="Activated"/> now instead of when the period runs out.
		/// </summary>
		public void Flush() => this.timer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);

		public void Dispose() => this.timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
	}
}
