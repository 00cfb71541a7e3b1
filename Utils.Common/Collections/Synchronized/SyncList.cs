/*
 * Wraps a List so each member locks SyncRoot, and serves enumeration and Cache from one array
 * copied at the first request after a change; Add, Insert, Remove, RemoveAt, RemoveAll, Clear,
 * Sort and the indexer setter set that array to null. A foreach therefore walks the items as they
 * stood when it began, even if other threads insert or remove meanwhile.
 */
namespace Utils.Common.Collections.Synchronized
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// A list whose members lock <see cref="SyncRoot"/>. Enumeration goes over a copy taken at the
	/// first enumeration after a change.
	/// </summary>
	public class SyncList<T> : IList<T>, ICachedCollection<T>
	{
		private readonly List<T> items;
		/// <summary>
		/// Shared by every enumerator and Cache caller until the next change; null means it must be
		/// rebuilt.
		/// </summary>
		private T[] cache;

		public SyncList()
		{
			this.items = new List<T>();
		}

		/// <summary>
		/// Copies the given items, so later changes to the source do not reach the list.
		/// </summary>
		public SyncList(IEnumerable<T> items)
		{
			this.items = new List<T>(items);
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

		public T this[int index]
		{
			get
			{
				lock (SyncRoot)
					return this.items[index];
			}
			set
			{
				lock (SyncRoot)
				{
					this.items[index] = value;
					this.cache = null;
				}
			}
		}

		public void Add(T item)
		{
			lock (SyncRoot)
			{
				this.items.Add(item);
				this.cache = null;
			}
		}

		public void Sort(IComparer<T> comparer)
		{
			lock (SyncRoot)
			{
				this.items.Sort(comparer);
				this.cache = null;
			}
		}

		public void Insert(int index, T item)
		{
			lock (SyncRoot)
			{
				this.items.Insert(index, item);
				this.cache = null;
			}
		}

		public bool Remove(T item)
		{
			lock (SyncRoot)
			{
				this.cache = null;
				return this.items.Remove(item);
			}
		}

		public void RemoveAt(int index)
		{
			lock (SyncRoot)
			{
				this.items.RemoveAt(index);
				this.cache = null;
			}
		}

		public int RemoveAll(Predicate<T> match)
		{
			lock (SyncRoot)
			{
				this.cache = null;
				return this.items.RemoveAll(match);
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

		public int IndexOf(T item)
		{
			lock (SyncRoot)
				return this.items.IndexOf(item);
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
					return this.cache ??= this.items.ToArray();
			}
		}

		/// <summary>
		/// Runs the function on the list under the lock.
		/// </summary>
		public TResult Sync<TResult>(Func<IList<T>, TResult> func)
		{
			// Lets several steps, such as IndexOf then RemoveAt, act on the inner list as one
			// under the lock; func gets the List itself, not a copy.
			lock (SyncRoot)
				return func(this.items);
		}

		public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Cache).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
