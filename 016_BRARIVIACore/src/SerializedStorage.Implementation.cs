/*
 * Stores entities of type T for one contract as serialized byte records in an IDataStorage, one
 * record per calendar day, each with a context header that carries the last saved id and time.
 * GetWrapper lazily creates one CacheEntry per day, holding that day's serialization context and a
 * reader-writer lock. Load holds the read lock while it streams items, and every mutating call
 * holds the write lock. A save filters items through the context's CanSave, appends the serialized
 * data, updates the context and rewrites the header, then records the day in a dates cache that
 * the constructor seeds from storage sub keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Storage;
using BRARIVIA.Core.Storage.MetaData;
using BRARIVIA.Core.Storage.DataStorage;
using BRARIVIA.Core.Storage.Serialization;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

#region SerializedStorage<T>

internal abstract partial class SerializedStorage<T> : BaseLoggerSource, IStorage<T> where T : IEntity
{
    /// <summary>
    /// One entry per day, keyed by the date with its time stripped; entries are only ever added
    /// through GetOrAdd, so each day's context lives as long as this storage.
    /// </summary>
    private readonly ConcurrentDictionary<DateTime, CacheEntry> _dates;

    private readonly IDatesCache _datesCache;
    private readonly IDataStorageKeyCreator _keyCreator;
    private readonly Contract _contract;
    private readonly IDataStorage _dataStorage;
    private readonly IByteSerializer<T> _serializer;
    private readonly string _name;

    /// <summary>
    /// In Save(IEnumerable) and Resave, this caps how many items go into one Serialize call.
    /// </summary>
    protected abstract int GetBatchSize();

    protected SerializedStorage(Contract contract, IDataStorage dataStorage, IByteSerializer<T> serializer, IDataStorageKeyCreator keyCreator, string storageName)
    {
        _dates = new();
        if (contract == null) throw new ArgumentNullException(nameof(contract));
        if (dataStorage == null) throw new ArgumentNullException(nameof(dataStorage));
        if (serializer == null) throw new ArgumentNullException(nameof(serializer));
        if (keyCreator == null) throw new ArgumentNullException(nameof(keyCreator));
        if (storageName == null) throw new ArgumentNullException(nameof(storageName));

        _keyCreator = keyCreator;
        _contract = contract;
        _dataStorage = dataStorage;
        _serializer = serializer;
        // Every main data key uses this prefix, and Resave appends ".resave" to it for its
        // temporary key.
        _name = storageName + Separator;
        LoggerName = $"{Contract}.Storage";

        _datesCache = new DateTimeCache(contract, dataStorage, keyCreator, storageName);

        // The cache is filled by scanning storage only when it reports itself uninitialized;
        // otherwise the values it already has are kept.
        if (!_datesCache.IsInitialized) // first init
            _datesCache.SetValues(GetDatesCacheValues());
    }

    public Contract Contract => _contract;
    public IDataStorage DataStorage => _dataStorage;
    public IByteSerializer<T> Serializer => _serializer;

    public string GetKeyPrefix() => _name;

    public IEnumerable<DateTime> Dates => _datesCache.Values;

    /// <summary>
    /// Calling this for a day not seen before creates that day's cache entry and reads its header
    /// from storage.
    /// </summary>
    public virtual ISerializationContext TryGetContext(DateTime date)
    {
        var wrapper = GetWrapper(date);
        if (wrapper == null)
            return null;

        return wrapper.GetContext();
    }

    /// <summary>
    /// Because this is an iterator, the read lock is taken only when enumeration begins and is
    /// released only when enumeration ends or the enumerator is disposed.
    /// </summary>
    public virtual IEnumerable<T> Load(DateTime date)
    {
        var wrapper = GetWrapper(date.Date);
        try
        {
            wrapper.AcquireReadLock();

            this.LogDebug("Loading {0}", wrapper.GetContext().Key);

            var key = wrapper.GetContext().Key;
            using (var reader = DataStorage.OpenRead(key, Serializer.GetContextSize()))
            {
                var header = reader.ReadHeader();
                if (header.IsNullOrEmpty())
                    yield break;

                // A separate context is built from the header and its Offset is not taken from
                // storage, so reading never changes the cached context that writers rely on.
                var context = CreateContext(key, header, false);

                foreach (var items in reader.ReadData())
                {
                    // Resetting here makes each chunk start from Offset zero rather than from
                    // where the previous chunk ended.
                    context.Offset = 0;

                    foreach (var item in Serializer.Deserialize(context, items))
                        yield return item;
                }
            }
        }
        finally
        {
            wrapper.ReleaseReadLock();
        }
    }

    public virtual void Save(DateTime date, T item, bool overwrite = false)
    {
        if (item == null)
            throw new ArgumentNullException(nameof(item));

        var wrapper = GetWrapper(date);
        try
        {
            wrapper.AcquireWriteLock();
            this.LogDebug("Saving {0}", wrapper.GetContext().Key);
            // A rejected item returns quietly: nothing is written and the dates cache is not
            // touched.
            if (!wrapper.GetContext().CanSave(item))
                return;

            var ctx = wrapper.GetContext();
            // The item is serialized against the context as it stood before Update, and the header
            // is rewritten only after the data has been appended, so the header always describes
            // data already written.
            var data = _serializer.Serialize(ctx, item, out var compressed);

            using (var writer = _dataStorage.OpenWrite(ctx.Key, _serializer.GetContextSize(), false, overwrite))
            {
                writer.AppendData(data);

                ctx.Update(item);
                var contextHeader = _serializer.SerializeContext(ctx);
                writer.WriteHeader(contextHeader);

                // A day enters the dates cache only after its data and header have been written.
                _datesCache.Add(date.Date);
            }
        }
        finally
        {
            wrapper.ReleaseWriteLock();
        }
    }

    public virtual void Save(DateTime date, IEnumerable<T> items, bool overwrite = false)
    {
        if (items == null)
            throw new ArgumentNullException(nameof(items));

        var wrapper = GetWrapper(date);
        try
        {
            wrapper.AcquireWriteLock();
            this.LogDebug("Saving {0}", wrapper.GetContext().Key);
            var ctx = wrapper.GetContext();
            var key = ctx.Key;

            // The filter runs against a copy of the live context that is updated with each accepted
            // item, so duplicates within the batch are dropped as well.
            var check = NewContext(key);
            // Only LastId and LastTime are copied, because the check context filters items and is
            // never used for writing.
            check.LastId = ctx.LastId;
            check.LastTime = ctx.LastTime;
            // ToArray runs the filter exactly once, so each accepted item updates the check
            // context once, in input order.
            var array = items.Where(x => { if (!check.CanSave(x)) return false; check.Update(x); return true; }).ToArray();
            if (array.Length == 0)
                return;

            using (var writer = _dataStorage.OpenWrite(key, _serializer.GetContextSize(), false, overwrite))
            {
                // Both branches append the data, update the live context from the last accepted
                // item only, and then write the header once.
                if (array.Length <= GetBatchSize())
                {
                    var data = _serializer.Serialize(ctx, array, out var compressed);
                    writer.AppendData(data);

                    ctx.Update(array[array.Length - 1]);
                    var contextHeader = _serializer.SerializeContext(ctx);
                    writer.WriteHeader(contextHeader);
                }
                else
                {
                    // For example, with a batch size of 100 and 250 accepted items, three chunks
                    // of 100, 100 and 50 are appended, and the live context stays unchanged until
                    // all of them are written.
                    foreach (var batch in array.Batch(GetBatchSize()))
                    {
                        var data = _serializer.Serialize(ctx, batch.ToArray(), out var compressed);
                        writer.AppendData(data);
                    }

                    ctx.Update(array[array.Length - 1]);
                    var contextHeader = _serializer.SerializeContext(ctx);
                    writer.WriteHeader(contextHeader);
                }

                _datesCache.Add(date.Date);
            }
        }
        finally
        {
            wrapper.ReleaseWriteLock();
        }
    }

    public void Resave(DateTime date, bool overwrite = false)
    {
        // The temporary key sits under the same day, so the rebuilt record can later be moved over
        // the real key.
        var tempKey = BuildKey(date, ".resave");

        var ctx = NewContext(tempKey);
        this.LogDebug("Resaving {0}", ctx.Key);

        bool hasData = false;
        using (var writer = DataStorage.OpenWrite(tempKey, _serializer.GetContextSize(), true, overwrite))
        {
            // Load takes and releases the day's read lock by itself, so the copy into the
            // temporary key is built before the write lock below is taken.
            foreach (var items in Load(date).Batch(GetBatchSize()))
            {
                var batchItems = items.ToArray();
                var data = _serializer.Serialize(ctx, batchItems, out var compressed);
                writer.AppendData(data);

                ctx.Update(batchItems[batchItems.Length - 1]);
                hasData = true;
            }

            // A header is written even when no items were read; in that case the temporary key is
            // deleted below.
            var contextHeader = _serializer.SerializeContext(ctx);
            writer.WriteHeader(contextHeader);
        }

        var wrapper = GetWrapper(date.Date);
        try
        {
            wrapper.AcquireWriteLock();
            // When the day had no items, the real record and the cached context stay as they were.
            if (hasData)
            {
                var cached = wrapper.GetContext();
                _dataStorage.Move(tempKey, cached.Key);
                cached.LastId = ctx.LastId;
                cached.LastTime = ctx.LastTime;
                // Setting Offset to the moved record's full size matches what CreateContext does
                // for a freshly cached context.
                cached.Offset = _dataStorage.GetSize(cached.Key);
            }
            else
            {
                _dataStorage.Delete(tempKey);
            }
        }
        finally
        {
            wrapper.ReleaseWriteLock();
        }
    }

    public virtual void Delete(DateTime date)
    {
        var wrapper = GetWrapper(date.Date);
        try
        {
            wrapper.AcquireWriteLock();

            this.LogDebug("Deleting {0}", wrapper.GetContext().Key);
            var ctx = wrapper.GetContext();
            _dataStorage.Delete(ctx.Key);
            _datesCache.Delete(date.Date);

            // The entry is reset to an empty state instead of being removed: LastId is 0, LastTime
            // is DateTime.MinValue, and Offset equals the header size, so the next Save starts as
            // if on a new day.
            ctx.LastId = 0;
            ctx.LastTime = DateTime.MinValue;
            ctx.Offset = _serializer.GetContextSize();
        }
        finally
        {
            wrapper.ReleaseWriteLock();
        }
    }

    /// <summary>
    /// The action runs under the day's write lock, and because the lock allows recursion it can
    /// call Load, Save or Delete for the same day on the same thread.
    /// </summary>
    public void WithLock(DateTime date, Action<IStorage<T>> action)
    {
        var wrapper = GetWrapper(date.Date);
        try
        {
            wrapper.AcquireWriteLock();

            this.LogDebug("WithLock on storage");
            action(this);
        }
        finally
        {
            wrapper.ReleaseWriteLock();
        }
    }

    #region ResetDatesCache

    public void ResetDatesCache()
    {
        // The lock taken belongs to today's entry, so the reset excludes only operations on
        // today's date.
        var wrapper = GetWrapper(DateTime.Today);
        try
        {
            wrapper.AcquireWriteLock();

            this.LogDebug("Resetting dates cache");
            _datesCache.Clear();
            _datesCache.SetValues(GetDatesCacheValues());
        }
        finally
        {
            wrapper.ReleaseWriteLock();
        }
    }

    #endregion

    #region Private members

    protected DataStorageKey BuildKey(DateTime time, string subSource)
    {
        // A null subSource yields the plain prefix, which names a day's main data record.
        var source = subSource == null ? GetKeyPrefix() : GetKeyPrefix() + subSource;
        return _keyCreator.GetKey(Contract, time, source);
    }

    private CacheEntry GetWrapper(DateTime date)
    {
        // ConcurrentDictionary may run this factory more than once under contention, but only one
        // CacheEntry is stored and returned to every caller.
        var dataEntryWrapper = _dates.GetOrAdd(date.Date, d =>
        {
            byte[] header;
            var key = BuildKey(date.Date, null);
            using (var reader = DataStorage.OpenRead(key, Serializer.GetContextSize()))
            {
                header = reader.ReadHeader();
            }

            ISerializationContext context;
            // An existing header restores LastId and LastTime, with Offset set to the current
            // stored size; a missing or empty header produces a fresh context.
            if (!header.IsNullOrEmpty())
            {
                context = CreateContext(key, header, true);
            }
            else
            {
                context = NewContext(key);
            }

            return new CacheEntry(context);
        });

        return dataEntryWrapper;
    }

    private ISerializationContext NewContext(DataStorageKey key)
    {
        // Only Key is set here; every other field keeps the serializer's default value.
        var context = Serializer.CreateContext(Contract);
        context.Key = key;
        return context;
    }

    private ISerializationContext CreateContext(DataStorageKey key, byte[] headerBuffer, bool setHeaderOffset)
    {
        var context = Serializer.DeserializeContext(Contract, headerBuffer);
        context.Key = key;

        // When true, Offset becomes the whole stored size of the record, header included, which is
        // the form GetWrapper caches for writers.
        if (setHeaderOffset)
            context.Offset = DataStorage.GetSize(key);

        return context;
    }

    private IEnumerable<KeyValuePair<DateTime, DateTime>> GetDatesCacheValues()
    {
        var separator = _keyCreator.DateFormat;
        var subKeys = DataStorage.GetSubKeys(_keyCreator.GetKey(Contract));
        foreach (var dateStr in subKeys)
        {
            // Sub keys that do not parse as a date with the key creator's DateFormat are skipped.
            var date = dateStr.ToDateTimeInvariant(separator);
            if (!date.HasValue)
                continue;

            var key = _keyCreator.GetKey(Contract, date.Value, GetKeyPrefix());
            // A day counts only if it holds a record under this storage's prefix; each result
            // pairs the date with itself, and SetValues consumes this lazily.
            if (!DataStorage.Exists(key))
                continue;

            yield return new KeyValuePair<DateTime, DateTime>(date.Value, date.Value);
        }
    }

    #endregion

    #region class CacheEntry, wrapper of context

    /// <summary>
    /// The context here is a single shared object that Save, Resave and Delete change in place, and
    /// only while the write lock is held.
    /// </summary>
    private sealed class CacheEntry
    {
        private readonly ISerializationContext _context;

        /// <summary>
        /// Recursion support lets a thread holding the write lock, such as inside WithLock, take
        /// the read or write lock again.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public CacheEntry(ISerializationContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            _context = context;
        }

        public ISerializationContext GetContext() => _context;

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

#endregion
