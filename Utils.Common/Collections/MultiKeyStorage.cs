/*
 * Stores each value under a pair of keys in two dictionaries, so it can be found by either: after
 * Add(1, "a", v), TryGetValue1(1) and TryGetValue2("a") both give v, and an unknown key gives the
 * default.
 */
namespace Utils.Common.Collections
{
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Values found by either of two keys.
	/// </summary>
	public class MultiKeyStorage<TKey1, TKey2, TValue>
	{
		private readonly Dictionary<TKey1, TValue> byKey1 = new Dictionary<TKey1, TValue>();
		private readonly Dictionary<TKey2, TValue> byKey2 = new Dictionary<TKey2, TValue>();
		/// <summary>
		/// Null when the storage was made unsynchronized; each member tests it to choose between
		/// locking and plain access.
		/// </summary>
		private readonly object sync;

		/// <param name="isSynchronized">Lock every member, for use from several threads.</param>
		public MultiKeyStorage(bool isSynchronized)
		{
			this.sync = isSynchronized ? new object() : null;
		}

		public IEnumerable<TValue> Values
		{
			get
			{
				// Unsynchronized, the dictionary's live view is given; locked, a copy, so a later
				// Add cannot change what the caller walks.
				if (this.sync == null)
					return this.byKey1.Values;

				lock (this.sync)
					return this.byKey1.Values.ToArray();
			}
		}

		public void Add(TKey1 key1, TKey2 key2, TValue value)
		{
			if (this.sync == null)
			{
				AddCore(key1, key2, value);
				return;
			}

			lock (this.sync)
				AddCore(key1, key2, value);
		}

		public TValue TryGetValue1(TKey1 key) => TryGet(this.byKey1, key);

		public TValue TryGetValue2(TKey2 key) => TryGet(this.byKey2, key);

		private void AddCore(TKey1 key1, TKey2 key2, TValue value)
		{
			this.byKey1.Add(key1, value);
			this.byKey2.Add(key2, value);
		}

		private TValue TryGet<TKey>(Dictionary<TKey, TValue> dictionary, TKey key)
		{
			if (this.sync == null)
				return dictionary.TryGetValue(key, out var value) ? value : default;

			lock (this.sync)
				return dictionary.TryGetValue(key, out var value) ? value : default;
		}
	}
}
