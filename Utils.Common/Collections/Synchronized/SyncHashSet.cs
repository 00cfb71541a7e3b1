/*
 * Wraps a HashSet so each member locks SyncRoot, and enumerates a snapshot array that Cache builds
 * on first use and Add, Remove or Clear discards, letting callers enumerate while other threads
 * change the set.
 */
namespace Utils.Common.Collections.Synchronized
{
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// A set whose members lock <see cref="SyncRoot"/>. Enumeration goes over a copy.
	/// </summary>
	public class SyncHashSet<T> : ICachedCollection<T>
	{
		private readonly HashSet<T> items = new HashSet<T>();
		/// <summary>
		/// Null after any Add, Remove or Clear, including an Add of an item already there or a
		/// Remove of one that is not.
		/// </summary>
		private T[] cache;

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

		public bool Add(T item)
		{
			lock (SyncRoot)
			{
				this.cache = null;
				return this.items.Add(item);
			}
		}

		void ICollection<T>.Add(T item) => Add(item);

		public bool Remove(T item)
		{
			lock (SyncRoot)
			{
				this.cache = null;
				return this.items.Remove(item);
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

		public bool Contains(T item)
		{
			lock (SyncRoot)
				return this.items.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			lock (SyncRoot)
				this.items.CopyTo(array, arrayIndex);
		}

		public T[] Cache
		{
			get
			{
				lock (SyncRoot)
				{
					if (this.cache == null)
					{
						// Sized to the count and filled by CopyTo inside the same lock, so count
						// and contents agree.
						this.cache = new T[this.items.Count];
						this.items.CopyTo(this.cache);
					}

					return this.cache;
				}
			}
		}

		public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Cache).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
