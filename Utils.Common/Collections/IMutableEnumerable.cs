namespace Utils.Common.Collections
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A sequence that tells when an item is added, changed or removed, and when it is cleared
	/// (the program's log buffer, its portfolios, orders and trades as views watch them).
	/// </summary>
	public interface IMutableEnumerable<out T> : IEnumerable<T>
	{
		event Action<T> Added;

		event Action<T> Changed;

		event Action<T> Removed;

		event Action Cleared;
	}
}
