/*
 * Buffers entities per calendar day in memory and writes them to an underlying IStorage later,
 * through a queue. Each day gets a StorageSlot holding a pending list, a serialization context
 * built from storage's, delete and dirty flags, and a recursive reader-writer lock. Save, Delete,
 * Resave and ResetDatesCache change the slot under its write lock and enqueue a WorkItem. The
 * queue later calls IQueueProcessor.Process, which dispatches to an internal method that takes the
 * same lock and forwards to storage. Load merges stored and buffered entities, and a sorted set of
 * known days follows saves and deletes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Queue;

// container necessary for:
// - distributing entities between different dates
// - writing is done asynchronously in worker 
internal sealed class CachingStorage<TEntity> : QueueContainer, IEntityStorage<TEntity>, IQueueProcessor
	where TEntity : IEntity
{
	/// <summary>
	/// Keyed by midnight of each day; slots are created on first use and never removed.
	/// </summary>
	private readonly ConcurrentDictionary<DateTime, StorageSlot> _saveContexts = new ConcurrentDictionary<DateTime, StorageSlot>();
	/// <summary>
	/// Used as a sorted set of days; values are always 0 and only the keys matter.
	/// </summary>
	private readonly SortedDictionary<DateTime, byte> _datesCache = new SortedDictionary<DateTime, byte>();
	private readonly SyncRoot _datesCacheLock = new SyncRoot();
	private readonly IStorage<TEntity> _storage;
	/// <summary>
	/// Snapshot handed out by Dates; set to null on every change so the next read rebuilds it.
	/// </summary>
	private DateTime[] _datesCacheCopy;


	public CachingStorage(IQueue queue, IStorage<TEntity> storage)
		: base(queue)
	{
		if (storage == null)
			throw new ArgumentNullException(nameof(storage));

		_storage = storage;
		LoggerName = "[CONTAINER] " + storage.LoggerName;

		// Seeds the day set from storage synchronously, before any queued work can run.
		ResetDatesCacheInternal();
	}

	public IDataStorage DataStorage => _storage.DataStorage;
	public Contract Contract => _storage.Contract;
	public IByteSerializer<TEntity> Serializer => _storage.Serializer;


	public IEnumerable<DateTime> Dates
	{
		get
		{
			// Callers share one array until the next change; a rebuild makes a new array and
			// leaves earlier snapshots as they were.
			DateTime[] copy;

			lock (_datesCacheLock)
			{
				if (_datesCacheCopy == null)
					_datesCacheCopy = _datesCache.Keys.ToArray();

				copy = _datesCacheCopy;
			}

			return copy;
		}
	}

	public ISerializationContext TryGetContext(DateTime date)
	{
		return _storage.TryGetContext(date);
	}

	/// <summary>
	/// Being an iterator, the read lock is taken when enumeration starts and released when it ends
	/// or the enumerator is disposed, so writers for this day wait while a caller enumerates.
	/// </summary>
	public IEnumerable<TEntity> Load(DateTime date)
	{
		var item = GetSaveContext(date);
		try
		{
			item.AcquireReadLock();

			LoggerHelper.LogDebug(this, "[Load] ContractKey: {0}  IsDeleted: {1}  Count: {2}", item.Context().Key, item.IsDeleted(), item.Items().Count);

			// While a Delete is still pending, stored entities count as gone and only entities
			// saved since the delete are returned.
			if (item.IsDeleted())
			{
				foreach (var message in item.Items())
					yield return message;

				yield break;
			}

			foreach (var message in _storage.Load(date))
				yield return message;

			foreach (var message in item.Items())
				yield return message;
		}
		finally
		{
			item.ReleaseReadLock();
		}
	}


	/// <summary>
	/// Only a save on a clean slot enqueues an Update; later saves before the worker flushes only
	/// append, so three saves before the worker runs give one queued item that writes all three.
	/// </summary>
	public void Save(DateTime date, TEntity message, bool isRequestResult = false)
	{
		ISerializationContext storageContext = null;

		var item = GetSaveContext(date);
		try
		{
			// enter writer lock
			item.AcquireWriteLock();

			var context = item.Context();

			storageContext = context;

			// A rejected entity is dropped with no flag change and nothing queued.
			if (!storageContext.CanSave(message))
				return;

			LoggerHelper.LogDebug(this, "[Save] ContractKey: {0}", item.Context().Key);

			var hasAdd = item.IsDirty();
			
			item.SetDirty(true);
			item.Items().Add(message);

			storageContext.Update(message);
			AddDate(date);

			if (!hasAdd)
				Queue.Process(this, new WorkItem(OperationKind.Update, item, isRequestResult));
		}
		finally
		{
			item.ReleaseWriteLock();
		}
	}

	/// <summary>
	/// Same flow as the single-entity overload, but the lock spans the whole enumeration of
	/// messages and at most one Update is queued per call.
	/// </summary>
	public void Save(DateTime date, IEnumerable<TEntity> messages, bool isRequestResult = false)
	{
		ISerializationContext storageContext = null;

		var item = GetSaveContext(date);
		try
		{
			// enter writer lock
			item.AcquireWriteLock();

			var context = item.Context();

			storageContext = context;

			var hasAdd = item.IsDirty();

			var addedCount = 0;
			var added = false;

			foreach (var message in messages)
			{
				if (!storageContext.CanSave(message))
					continue;

				added = true;

				addedCount++;
				item.Items().Add(message);
				storageContext.Update(message);
			}

			// When every entity is rejected, flags, day set and queue stay unchanged.
			if (!added)
				return;

			LoggerHelper.LogDebug(this, "[Save][Listed] ContractKey: {0}  Added: {1}  Distinct: {2}", item.Context().Key, item.Items().Count, addedCount);

			item.SetDirty(true);
			var list = item.Items();
			// The context ends with the last accepted item; with none accepted the
			// method has already returned.
			storageContext.Update(list[list.Count - 1]);
			AddDate(date);

			if (!hasAdd)
				Queue.Process(this, new WorkItem(OperationKind.Update, item, isRequestResult));
		}
		finally
		{
			item.ReleaseWriteLock();
		}
	}

	/// <summary>
	/// Queues a Resave on every call, whatever the dirty flag; the lock only orders the enqueue
	/// against other writers of this day.
	/// </summary>
	public void Resave(DateTime date, bool isRequestResult = false)
	{
		var item = GetSaveContext(date);
		try
		{
			item.AcquireWriteLock();
			Queue.Process(this, new WorkItem(OperationKind.Resave, item, isRequestResult));
		}
		finally
		{
			item.ReleaseWriteLock();
		}
	}

	/// <summary>
	/// Drops buffered entities and resets the slot's context; only the first delete before the
	/// worker runs enqueues a Delete item.
	/// </summary>
	public void Delete(DateTime date)
	{
		var item = GetSaveContext(date);
		try
		{
			item.AcquireWriteLock();

			LoggerHelper.LogDebug(this, "[Delete] ContractKey: {0}", item.Context().Key);

			var isDeleteSubmitted = item.IsDeleted();

			item.SetDeleted(true);
			// With dirty cleared, the next Save enqueues a fresh Update instead of counting on one
			// already queued.
			item.SetDirty(false);
			item.Items().Clear();

			item.Context().LastId = 0;
			item.Context().LastTime = default(DateTime);
			RemoveDate(date);

			if (!isDeleteSubmitted)
				Queue.Process(this, new WorkItem(OperationKind.Delete, item));
		}
		finally
		{
			item.ReleaseWriteLock();
		}
	}

	/// <summary>
	/// Passes this wrapper, not the underlying storage, so Save or Load inside the action re-enter
	/// the day's lock, which the recursion policy allows.
	/// </summary>
	public void WithLock(DateTime date, Action<IStorage<TEntity>> action)
	{
		var item = GetSaveContext(date);
		try
		{
			item.AcquireWriteLock();
			action(this);
		}
		finally
		{
			item.ReleaseWriteLock();
		}
	}

	public void ResetDatesCache()
	{
		// Today's slot only carries the work item; the refresh rebuilds the whole day set.
		var item = GetSaveContext(DateTime.Today);
		try
		{
			item.AcquireWriteLock();
			Queue.Process(this, new WorkItem(OperationKind.Refresh, item));
		}
		finally
		{
			item.ReleaseWriteLock();
		}
	}

	#region Implementation

	void IQueueProcessor.Process(IQueueItem abstractItem)
	{
		var item = (WorkItem)abstractItem;
		var command = item.Operation();
		var saveContext = item.Bucket();

		switch (command)
		{
			case OperationKind.Update:
				// Delete and Refresh items carry no flag, so the null becomes false here.
				SaveInternal(saveContext, item.Force() ?? false);
				break;
			case OperationKind.Delete:
				DeleteInternal(saveContext);
				break;
			case OperationKind.Refresh:
				ResetDatesCache(saveContext);
				break;
			case OperationKind.Resave:
				ResaveInternal(saveContext, item.Force() ?? false);
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(command), command, null);
		}
	}

	/// <summary>
	/// Heartbeats are not supported; the zero timeout goes with that.
	/// </summary>
	void IQueueProcessor.ProcessHeartbeat()
	{
		throw new NotSupportedException();
	}

	TimeSpan IQueueProcessor.HeartbeatTimeout => TimeSpan.Zero;

	/// <summary>
	/// Hands the current list to storage and puts an empty one on the slot, so saves after this
	/// flush fill a new buffer.
	/// </summary>
	private void SaveInternal(StorageSlot item, bool isRequestResult)
	{
		try
		{
			item.AcquireWriteLock();

			// With a delete pending the buffer stays in place, yet the finally still clears dirty,
			// so the next Save queues another Update.
			if (item.IsDeleted())
				return;

			var messagesBuffer = item.Items();
			item.SetItems(new List<TEntity>());

			_storage.Save(item.Date(), messagesBuffer, isRequestResult);
		}
		finally
		{
			// in any case (exception on add or exception on save)
			// add should not be pending and lock should be removed
			item.SetDirty(false);
			item.ReleaseWriteLock();
		}
	}

	private void DeleteInternal(StorageSlot item)
	{
		try
		{
			item.AcquireWriteLock();

			_storage.Delete(item.Date());
		}
		finally
		{
			// Clearing the flag in finally lets SaveInternal flush and Load read storage again
			// even when the delete throws.
			item.SetDeleted(false);
			item.ReleaseWriteLock();
		}
	}

	private void ResetDatesCache(StorageSlot item)
	{
		try
		{
			item.AcquireWriteLock();

			// Storage refreshes its own dates first so the rebuild below copies the new list.
			_storage.ResetDatesCache();

			ResetDatesCacheInternal();
		}
		finally
		{
			item.ReleaseWriteLock();
		}
	}

	private void ResaveInternal(StorageSlot item, bool isRequestResult)
	{
		try
		{
			item.AcquireWriteLock();

			_storage.Resave(item.Date(), isRequestResult);
		}
		finally
		{
			item.ReleaseWriteLock();
		}
	}


	private StorageSlot GetSaveContext(DateTime date)
	{
		// Keys by date.Date, so any time of day maps to that day's slot; under contention GetOrAdd
		// may run the factory more than once but stores one slot.
		return _saveContexts.GetOrAdd(date.Date, CreateSaveContext);
	}

	/// <summary>
	/// Builds a separate ContractSerializationContext seeded from storage's context, so buffered
	/// updates change this object rather than the one storage returned.
	/// </summary>
	private StorageSlot CreateSaveContext(DateTime date)
	{
		var storageContext = _storage.TryGetContext(date);

		var context = new ContractSerializationContext(storageContext.Contract);
		context.LastId = storageContext.LastId;
		context.LastTime = storageContext.LastTime;
		context.Key = storageContext.Key;

		return new StorageSlot(date, context);
	}

	private void ResetDatesCacheInternal()
	{
		lock (_datesCacheLock)
		{
			_datesCache.Clear();

			foreach (var item in _storage.Dates)
				_datesCache.Add(item, 0);

			_datesCacheCopy = null;
		}
	}
	
	/// <summary>
	/// Only a real change clears the snapshot, so saves on a known day keep reusing it.
	/// </summary>
	private void AddDate(DateTime date)
	{
		lock (_datesCacheLock)
		{
			if (_datesCache.ContainsKey(date.Date))
				return;

			_datesCache.Add(date.Date, 0);
			_datesCacheCopy = null;
		}
	}

	/// <summary>
	/// As with AddDate, the snapshot survives when the day was not in the set.
	/// </summary>
	private void RemoveDate(DateTime date)
	{
		lock (_datesCacheLock)
		{
			if (!_datesCache.Remove(date.Date))
				return;

			_datesCacheCopy = null;
		}
	}

	#endregion

	#region Misc

	private enum OperationKind
	{
		Update,
		Delete,
		Refresh,
		Resave
	}

	/// <summary>
	/// Message from the public methods to Process; the flag is null for Delete and Refresh.
	/// </summary>
	private sealed class WorkItem : IQueueItem
	{
		private readonly OperationKind _command;
		private readonly StorageSlot _saveContext;
		private readonly bool? _isRequestResult;

		public WorkItem(OperationKind command, StorageSlot saveContext, bool? isRequestResult = null)
		{
			_command = command;
			_saveContext = saveContext;
			_isRequestResult = isRequestResult;
		}

		public OperationKind Operation()
		{
			return _command;
		}

		public StorageSlot Bucket()
		{
			return _saveContext;
		}

		public bool? Force()
		{
			return _isRequestResult;
		}
	}

	/// <summary>
	/// Per-day state; apart from the date and context, every field is read and written only under
	/// the slot's lock.
	/// </summary>
	private sealed class StorageSlot
	{
		private readonly DateTime _date;
		private readonly ISerializationContext _storageContext;
		/// <summary>
		/// Recursion is enabled because a WithLock action can call Save, Load or Delete for the
		/// same day on the same thread.
		/// </summary>
		private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		private List<TEntity> _messages;
		/// <summary>
		/// True from a public Delete until the worker has run DeleteInternal.
		/// </summary>
		private bool _isDeleteSubmitted;
		/// <summary>
		/// True while an Update item is queued and not yet flushed by SaveInternal.
		/// </summary>
		private bool _isAddPending;

		public StorageSlot(DateTime date, ISerializationContext storageContext)
		{
			if (storageContext == null)
				throw new ArgumentNullException(nameof(storageContext));
			
			_date = date;
			_storageContext = storageContext;

			SetItems(new List<TEntity>());
		}

		public DateTime Date()
		{
			return _date;
		}

		public ISerializationContext Context()
		{
			return _storageContext;
		}

		public List<TEntity> Items()
		{
			return _messages;
		}

		public void SetItems(List<TEntity> messages)
		{
			_messages = messages;
		}

		public bool IsDeleted()
		{
			return _isDeleteSubmitted;
		}

		public void SetDeleted(bool value)
		{
			_isDeleteSubmitted = value;
		}

		public bool IsDirty()
		{
			return _isAddPending;
		}

		public void SetDirty(bool value)
		{
			_isAddPending = value;
		}

		public void AcquireReadLock()
		{
			_lock.EnterReadLock();
		}

		public void ReleaseReadLock()
		{
			_lock.ExitReadLock();
		}

		public void AcquireWriteLock()
		{
			_lock.EnterWriteLock();
		}

		public void ReleaseWriteLock()
		{
			_lock.ExitWriteLock();
		}
	}
	
	
	#endregion
}
