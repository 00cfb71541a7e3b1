namespace Utils.Common.Logging
{
	using System;
	using System.Collections.Concurrent;

	/// <summary>
	/// Runs a logging action at most once per period for the same key, so a fault repeated many
	/// times a second is written once.
	/// </summary>
	public static class FloodProtector
	{
		private static readonly TimeSpan DefaultPeriod = TimeSpan.FromMinutes(1);

		private static readonly ConcurrentDictionary<object, DateTime> LastRuns = new ConcurrentDictionary<object, DateTime>();

		/// <summary>
		/// Keys on the object passed (for example the source that logs); a null period means one
		/// minute.
		/// </summary>
		public static void NoFlood(object key, Action action, TimeSpan? period)
		{
			var now = DateTime.UtcNow;
			var last = DateTime.MinValue;
			if (LastRuns.TryGetValue(key, out var value))
				last = value;

			if (now - last < (period ?? DefaultPeriod))
				return;

			LastRuns[key] = now;
			action();
		}

		/// <summary>
		/// Keys on the text, so the same message is written once per period.
		/// </summary>
		public static void NoFloodBy(string key, Action action, TimeSpan? period) => NoFlood(key, action, period);
	}
}
