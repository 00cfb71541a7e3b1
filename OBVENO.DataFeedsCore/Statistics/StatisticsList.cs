namespace OBVENO.DataFeedsCore.Statistics
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Utils.Common.Collections;

	/// <summary>
	/// A list of the statistics that tells its watchers of each added, changed or removed item.
	/// </summary>
	internal sealed class StatisticsList<T> : IMutableEnumerable<T>
	{
		private readonly List<T> _items = new List<T>();
		private readonly object _sync = new object();

		public event Action<T> Added;

		public event Action<T> Changed;

		public event Action<T> Removed;

		public event Action Cleared;

		public void Add(T item)
		{
			lock (_sync)
				_items.Add(item);
			Added?.Invoke(item);
		}

		/// <summary>Replaces the item the match finds, or adds the item when none matches.</summary>
		public void Update(T item, Predicate<T> match)
		{
			int index;
			lock (_sync)
			{
				index = _items.FindIndex(match);
				if (index >= 0)
					_items[index] = item;
				else
					_items.Add(item);
			}

			if (index >= 0)
				Changed?.Invoke(item);
			else
				Added?.Invoke(item);
		}

		public void RaiseChanged(T item) => Changed?.Invoke(item);

		public void Clear()
		{
			lock (_sync)
				_items.Clear();
			Cleared?.Invoke();
		}

		public IEnumerator<T> GetEnumerator()
		{
			lock (_sync)
				return ((IEnumerable<T>)_items.ToArray()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
