namespace Utils.Common.Collections.Synchronized
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A dictionary whose members lock <see cref="SyncRoot"/>. Enumeration, Keys and Values go over
	/// copies.
	/// </summary>
	public class SyncDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> items;
		private KeyValuePair<TKey, TValue>[] cache;
		private TValue[] valuesCache;

		public SyncDictionary()
		{
			this.items = new Dictionary<TKey, TValue>();
		}

		public SyncDictionary(int capacity)
		{
			this.items = new Dictionary<TKey, TValue>(capacity);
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
					this.valuesCache = null;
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
					this.valuesCache = null;
			}
		}

		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

		public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

		public bool Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)this).Remove(item);

		public bool Remove(TKey key)
		{
			lock (SyncRoot)
			{
				this.cache = null;
					this.valuesCache = null;
				return this.items.Remove(key);
			}
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			lock (SyncRoot)
			{
				this.cache = null;
					this.valuesCache = null;
				return ((ICollection<KeyValuePair<TKey, TValue>>)this.items).Remove(item);
			}
		}

		public void Clear()
		{
			lock (SyncRoot)
			{
				this.items.Clear();
				this.cache = null;
					this.valuesCache = null;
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

		/// <summary>
		/// The values as they stand, copied once after each change.
		/// </summary>
		public TValue[] Cache
		{
			get
			{
				lock (SyncRoot)
					return this.valuesCache ??= this.items.Values.ToArray();
			}
		}

		public TValue GetOrAdd(TKey key, Func<TKey, TValue> valueFactory)
		{
			lock (SyncRoot)
			{
				if (!this.items.TryGetValue(key, out var value))
				{
					value = valueFactory(key);
					this.items.Add(key, value);
					this.cache = null;
					this.valuesCache = null;
				}

				return value;
			}
		}

		/// <summary>
		/// The key's value, or the default when the key is not there.
		/// </summary>
		public TValue TryGetValue(TKey key)
		{
			lock (SyncRoot)
				return this.items.TryGetValue(key, out var value) ? value : default;
		}

		/// <summary>
		/// Removes the key and gives its value, or the default when the key is not there.
		/// </summary>
		public TValue TryGetAndRemove(TKey key)
		{
			lock (SyncRoot)
			{
				if (!this.items.Remove(key, out var value))
					return default;

				this.cache = null;
				this.valuesCache = null;
				return value;
			}
		}

		/// <summary>
		/// Runs the function on the dictionary under the lock.
		/// </summary>
		public TResult Sync<TResult>(Func<IDictionary<TKey, TValue>, TResult> func)
		{
			lock (SyncRoot)
				return func(this.items);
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
