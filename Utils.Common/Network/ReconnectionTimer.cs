namespace Utils.Common.Network
{
	using System;
	using System.Threading;
	using Utils.Common.Logging;

	/// <summary>
	/// Reconnects a lost connection: once started, it waits the next of its <see cref="Periods"/>
	/// (the last one over and over), and while the connection is not up, calls the reconnect; it
	/// stops when the connection is up again or when stopped.
	/// </summary>
	public class ReconnectionTimer
	{
		private readonly ILoggerSource owner;
		private readonly Func<bool> isConnected;
		private readonly Action reconnect;
		private readonly Timer timer;
		private int attempt;

		/// <param name="owner">Where the attempts are logged.</param>
		/// <param name="isConnected">Whether the connection is up.</param>
		/// <param name="reconnect">Opens the connection again.</param>
		public ReconnectionTimer(ILoggerSource owner, Func<bool> isConnected, Action reconnect)
		{
			this.owner = owner;
			this.isConnected = isConnected;
			this.reconnect = reconnect;
			this.timer = new Timer(_ => OnTimer());
		}

		/// <summary>
		/// The waits before the first, second… attempt.
		/// </summary>
		public TimeSpan[] Periods { get; } =
		{
			TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(5),
			TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(30)
		};

		public void Start()
		{
			this.attempt = 0;
			Schedule();
		}

		public void Stop() => this.timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

		private void Schedule() => this.timer.Change(Periods[Math.Min(this.attempt, Periods.Length - 1)], Timeout.InfiniteTimeSpan);

		private void OnTimer()
		{
			if (this.isConnected())
				return;

			this.attempt++;
			this.owner.LogInfo("Reconnecting, attempt {0}", this.attempt);

			try
			{
				this.reconnect();
			}
			catch (Exception ex)
			{
				this.owner.LogError("Reconnection failed", ex);
			}

			Schedule();
		}
	}
}
