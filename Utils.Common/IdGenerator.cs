namespace Utils.Common
{
	using System.Globalization;
	using System.Threading;

	/// <summary>
	/// Thread-safe sequence of ids, each one more than the last.
	/// </summary>
	public class IdGenerator : IIdGenerator
	{
		private long current;

		public IdGenerator()
		{
		}

		/// <param name="start">The first id given.</param>
		public IdGenerator(long start)
		{
			this.current = start - 1;
		}

		public long GetLong() => Interlocked.Increment(ref this.current);

		public int GetInt() => (int)GetLong();

		public uint GetUint() => (uint)GetLong();

		public string GetString() => GetLong().ToString(CultureInfo.InvariantCulture);

		/// <summary>
		/// Starts the sequence again from the given id.
		/// </summary>
		public void Reset(long start) => Interlocked.Exchange(ref this.current, start - 1);
	}
}
