namespace Utils.Common.Collections.Synchronized
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A dictionary whose members lock <see cref="SyncRoot"/>. Enumeration, Keys and Values go over
	/// copies.
	/// </summary>
	public class SyncDictionary<TKey, TValue> : IDictionary<TKey, TValue>, ICachedCollection<KeyValuePair<TKey, TValue>>
	{
		private readonly Dictionary<TKey, TValue> items;
		private KeyValuePair<TKey, TValue>[] cache;

		public SyncDictionary()
		{
			this.items = new Dictionary<TKey, TValue>();
		}

		public SyncDictionary(IEqualityComparer<TKey> comparer)
		{
			this.items = new Dictionary<TKey, TValue>(comparer);
		}

		public SyncRoot SyncRoot { get; } = new SyncRoot();

		public int Count
		{
			get
			{
				lock (SyncRoot)
					return this.items.Count;
			}
		}

		public bool IsReadOnly => false;

		public TValue this[TKey key]
		{
			get
			{
				lock (SyncRoot)
					return this.items[key];
			}
			set
			{
				lock (SyncRoot)
				{
					this.items[key] = value;
					this.cache = null;
				}
			}
		}

		public ICollection<TKey> Keys
		{
			get
			{
				lock (SyncRoot)
					return this.items.Keys.ToArray();
			}
		}

		public ICollection<TValue> Values
		{
			get
			{
				lock (SyncRoot)
					return this.items.Values.ToArray();
			}
		}

		public void Add(TKey key, TValue value)
		{
			lock (SyncRoot)
			{
				this.items.Add(key, value);
				this.cache = null;
			}
		}

		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

		public bool Remove(TKey key)
		{
			lock (SyncRoot)
			{
				this.cache = null;
				return this.items.Remove(key);
			}
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			lock (SyncRoot)
			{
				this.cache = null;
				return ((ICollection<KeyValuePair<TKey, TValue>>)this.items).Remove(item);
			}
		}

		public void Clear()
		{
			lock (SyncRoot)
			{
				this.items.Clear();
				this.cache = null;
			}
		}

		public bool ContainsKey(TKey key)
		{
			lock (SyncRoot)
				return this.items.ContainsKey(key);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
		{
			lock (SyncRoot)
				return ((ICollection<KeyValuePair<TKey, TValue>>)this.items).Contains(item);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			lock (SyncRoot)
				return this.items.TryGetValue(key, out value);
		}

		void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			lock (SyncRoot)
				((ICollection<KeyValuePair<TKey, TValue>>)this.items).CopyTo(array, arrayIndex);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			KeyValuePair<TKey, TValue>[] copy;
			lock (SyncRoot)
				copy = this.cache ??= this.items.ToArray();

			return ((IEnumerable<KeyValuePair<TKey, TValue>>)copy).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
