namespace Utils.Common.Collections.Synchronized
{
	using System.Collections.Generic;

	/// <summary>
	/// A collection that enumerates a cached copy of its items, so that it may change while it is
	/// enumerated.
	/// </summary>
	public interface ICachedCollection<T> : ICollection<T>
	{
		/// <summary>
		/// The items as they stand, copied once after each change.
		/// </summary>
		T[] Cache { get; }
	}
}
