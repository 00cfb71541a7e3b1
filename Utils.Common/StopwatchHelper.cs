namespace Utils.Common
{
	using System.Diagnostics;

	/// <summary>
	/// Measures how long a piece of work takes.
	/// </summary>
	public static class StopwatchHelper
	{
		public static Stopwatch StartNew() => Stopwatch.StartNew();
	}
}
