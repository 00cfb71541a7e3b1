namespace Utils.Common
{
	using System;
	using System.Threading;

	/// <summary>
	/// An object to lock on, that also carries a one-time signal: <see cref="Pulse"/> sets it with
	/// a state, <see cref="Wait"/> waits for it.
	/// </summary>
	public sealed class SyncRoot
	{
		private bool pulsed;
		private object state;

		/// <summary>
		/// Sets the signal and wakes the waiters; an exception as state is thrown to them.
		/// </summary>
		public void Pulse(object state)
		{
			lock (this)
			{
				this.state = state;
				this.pulsed = true;
				Monitor.PulseAll(this);
			}
		}

		/// <summary>
		/// Sets the signal with no state.
		/// </summary>
		public void Pulse() => this.Pulse(null);

		/// <summary>
		/// Waits for the signal. Throws <see cref="TimeoutException"/> when it does not come in
		/// time, and the exception it was set with, if any.
		/// </summary>
		public void Wait(TimeSpan timeout)
		{
			lock (this)
			{
				var end = DateTime.UtcNow + timeout;
				while (!this.pulsed)
				{
					var left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero || !Monitor.Wait(this, left))
						throw new TimeoutException();
				}

				if (this.state is Exception exception)
					throw exception;
			}
		}
	}
}
