namespace Utils.Common.Collections
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public static class CollectionExtensions
	{
		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items)
				collection.Add(item);
		}

		/// <summary>
		/// Index of the item whose key equals <paramref name="key"/> in a list sorted by that key; when
		/// none does, the bitwise complement of the index where it would be inserted (as
		/// <see cref="Array.BinarySearch(Array, object)"/> gives it).
		/// </summary>
		public static int BinarySearchIndexOfKey<T, TKey>(this IList<T> items, Func<T, TKey> getKey, TKey key, IComparer<TKey> comparer)
		{
			int low = 0, high = items.Count - 1;
			while (low <= high)
			{
				int middle = low + (high - low) / 2;
				int order = comparer.Compare(getKey(items[middle]), key);
				if (order == 0)
					return middle;
				if (order < 0)
					low = middle + 1;
				else
					high = middle - 1;
			}
			return ~low;
		}

		public static void RemoveWhere<T>(this ICollection<T> collection, Func<T, bool> predicate)
		{
			foreach (var item in collection.Where(predicate).ToArray())
				collection.Remove(item);
		}

		/// <summary>
		/// The sequence as an array: itself where it is one, else a copy.
		/// </summary>
		public static T[] CastToArray<T>(this IEnumerable<T> items) => items as T[] ?? items.ToArray();

		/// <summary>
		/// A copy of the items, the collection being emptied.
		/// </summary>
		public static T[] CopyAndClear<T>(this ICollection<T> collection)
		{
			var items = collection.ToArray();
			collection.Clear();
			return items;
		}

		/// <summary>
		/// A copy of the queue's items in their order, the queue being emptied.
		/// </summary>
		public static T[] CopyAndClear<T>(this Queue<T> queue)
		{
			var items = queue.ToArray();
			queue.Clear();
			return items;
		}

		/// <summary>
		/// The items in arrays of at most the given size.
		/// </summary>
		public static IEnumerable<T[]> Batch<T>(this IEnumerable<T> items, int size) => items.Chunk(size);

		/// <summary>
		/// Inserts the item after the ones that do not sort after it, so a list kept in the comparer's
		/// order stays in it.
		/// </summary>
		public static void AddSorted<T>(this IList<T> list, T item, IComparer<T> comparer)
		{
			var index = 0;
			while (index < list.Count && comparer.Compare(list[index], item) <= 0)
				index++;
			list.Insert(index, item);
		}

		/// <summary>
		/// Hands on each item after running the action on it, as the sequence is read.
		/// </summary>
		public static IEnumerable<T> DoForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
			{
				action(item);
				yield return item;
			}
		}

		/// <summary>
		/// Takes out and drops every item still in the collection.
		/// </summary>
		public static void Clear<T>(this System.Collections.Concurrent.BlockingCollection<T> collection)
		{
			while (collection.TryTake(out _))
			{
			}
		}
	}
}
