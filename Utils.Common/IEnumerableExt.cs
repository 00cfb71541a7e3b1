namespace Utils.Common
{
	using System.Collections.Generic;

	public static class IEnumerableExt
	{
		/// <summary>
		/// The item as a sequence of one.
		/// </summary>
		public static IEnumerable<T> Yield<T>(this T item)
		{
			yield return item;
		}

		/// <summary>
		/// The distinct items as a set.
		/// </summary>
		public static HashSet<T> ToSet<T>(this IEnumerable<T> items)
		{
			return new HashSet<T>(items);
		}
	}
}
