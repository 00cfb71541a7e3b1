/*
 * Keeps a keyed in-memory set of records that is loaded from and saved to a file, with optional
 * secondary indexes. Each record sits in `entries` under the key from `GetKey`, together with a
 * sequence number that fixes its place in `Items`. `Items` is a cached array rebuilt after any
 * change. `Connect` and `Reset` read the file under a named mutex derived from the file path, and
 * pick a parser from the file's format version. `SaveToFile` moves the old file aside as a backup,
 * writes every record, and moves the backup back if writing fails. The `ISettingsPage` members
 * drive loading, saving and clearing, guarded by a 0/1 load-state flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;

internal abstract partial class PersistentStore<T0> : BaseLoggerSource, IItemCollection<T0>, IDataFeedBase, ILoggerSource, ISettingsPage where T0 : class, new()
{
    /// <summary>
    /// Supplies the table file path (`ResolveKey`) and backup path (`ResolveAlias`), and is told
    /// through `RegisterEntity` after content changes.
    /// </summary>
    private readonly IEntityResolver resolver;
    /// <summary>
    /// Version passed to the writer on save; a file with this version is read by `ReadItem`, and
    /// any other version needs an entry in `parsers`.
    /// </summary>
    private readonly int formatVersion;
    private readonly SortedList<int, Func<ILookupTable, string[], T0>> parsers;
    /// <summary>
    /// Primary store: record key to record plus its sequence number; lookups in `TryGetByKey` and
    /// the count in `IsEmpty` read it without taking `syncRoot`.
    /// </summary>
    private readonly SyncDictionary<IEntryKey, SequencedEntry> entries = new SyncDictionary<IEntryKey, SequencedEntry>();
    /// <summary>
    /// One index per `TIndex` type; registering the same type again replaces the earlier index.
    /// </summary>
    private readonly Dictionary<Type, IndexMap> indexes = new Dictionary<Type, IndexMap>();
    /// <summary>
    /// Null means stale; every mutation sets it to null under `syncRoot`, and `Items` rebuilds it
    /// on the next read.
    /// </summary>
    private T0[] itemsCache;
    private readonly object syncRoot = new object();
    /// <summary>
    /// 0 until `ISettingsPage.Reset` has loaded, then 1; `Unload` sets it back to 0.
    /// </summary>
    private int loadState;
    /// <summary>
    /// Incremented before use, so after a clear the first stored record gets 1; reset to 0 by
    /// `ClearEntries` and at the start of each file load.
    /// </summary>
    private volatile int sequence;
    /// <summary>
    /// During loading, any record for which this returns true is left out of `entries`; when unset,
    /// every parsed record is kept.
    /// </summary>
    private Func<T0, bool> itemFilter;
    private readonly EntityMapper<T0> metadata;

    /// <summary>
    /// Must give equal keys for the same record on every call, since adding, replacing and removing
    /// all find the entry by this key.
    /// </summary>
    protected abstract IEntryKey GetKey(T0 item);

    protected PersistentStore(IEntityResolver resolver, int formatVersion)
    {
        if (resolver == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805344381));
        }
        base.LoggerId = GetType().GUID;
        this.resolver = resolver;
        this.formatVersion = formatVersion;
        metadata = new EntityMapper<T0>();
        parsers = new SortedList<int, Func<ILookupTable, string[], T0>>();
    }

    /// <summary>
    /// Returns the cached array itself, so callers share one instance until the next change; as an
    /// array it is fixed-size through `ICollection&lt;T0&gt;`.
    /// </summary>
    public ICollection<T0> Items
    {
        get
        {
            lock (this.syncRoot)
            {
                if (this.itemsCache == null)
                    this.itemsCache = this.entries.Cache.OrderBy(entry => entry.Sequence()).Select(entry => entry.Item()).ToArray();
                return this.itemsCache;
            }
        }
    }

    public bool IsEmpty
    {
        get { return this.entries.Count == 0; }
    }

    protected EntityMapper<T0> GetMetadata()
    {
        return this.metadata;
    }

    /// <summary>
    /// Adds a record or replaces the one with an equal key; a replacement keeps the old sequence,
    /// so a record at position 2 stays at position 2.
    /// </summary>
    public void AddItem(T0 value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805344328));
        }
        IEntryKey key = this.GetKey(value);
        lock (this.syncRoot)
        {
            SequencedEntry existing;
            if (this.entries.TryGetValue(key, out existing))
            {
                // The old record is taken out of every index first, because its indexed member
                // values may differ from the new record's and would otherwise leave a stale index
                // entry.
                foreach (IndexMap map in this.indexes.Values)
                    map.RemoveItem(existing.Item());
                this.entries[key] = new SequencedEntry(existing.Sequence(), value);
            }
            else
                this.entries.TryAdd(key, new SequencedEntry(Interlocked.Increment(ref this.sequence), value));
            foreach (IndexMap map in this.indexes.Values)
                map[value] = value;
            this.itemsCache = null;
        }
        // The hook and the resolver notice run after the lock is released, so they see the updated
        // cache state.
        this.OnItemChanged(value);
        this.resolver.RegisterEntity<T0>(this);
    }

    public bool RemoveItem(T0 item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805344343));
        }
        // The resolver is notified only when an entry with that key existed.
        if (this.RemoveEntry(item))
        {
            this.resolver.RegisterEntity<T0>(this);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Throws away all current entries and reloads from the table file while holding the file
    /// mutex, so it does not overlap with a save of the same path.
    /// </summary>
    public void Connect()
    {
        Mutex mutex = null;
        try
        {
            string path = this.resolver.ResolveKey(this.GetMetadata().GetTableName());
            mutex = this.AcquireFileLock(path);
            // Clearing happens inside the lock and before loading, so a failed load leaves the
            // store empty rather than half-mixed.
            this.ClearEntries();
            this.LoadFromFile(path);
        }
        finally
        {
            mutex?.ReleaseMutex();
            mutex?.Dispose();
        }
    }

    public void Disconnect()
    {
        this.ClearEntries();
        this.resolver.RegisterEntity<T0>(this);
    }

    /// <summary>
    /// Replaces any earlier filter; null is rejected, so an existing filter cannot be removed
    /// through this method.
    /// </summary>
    protected void SetRetainFilter(Func<T0, bool> sort)
    {
        if (sort == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805344290));
        }
        else
            this.itemFilter = sort;
    }

    /// <summary>
    /// Initialises the metadata and then loads without clearing first; loaded records whose keys
    /// are already present are rejected by `AddEntry` with a warning.
    /// </summary>
    protected virtual void Reset()
    {
        this.GetMetadata().Initialize();
        this.LoadFromFile();
    }

    protected virtual void OnItemChanged(T0 value)
    {
    }

    protected bool TryGetByKey(IEntryKey key, out T0 value)
    {
        SequencedEntry entry;
        bool found = this.entries.TryGetValue(key, out entry);
        // When the key is missing, `entry` is the default struct, so `value` is null and the
        // method returns false.
        value = entry.Item();
        return found;
    }

    /// <summary>
    /// Resets numbering so the next stored record gets sequence 1.
    /// </summary>
    protected void ClearEntries()
    {
        this.sequence = 0;
        this.entries.Clear();
        foreach (IndexMap map in this.indexes.Values)
            map.Clear();
        lock (this.syncRoot)
            this.itemsCache = null;
    }

    /// <summary>
    /// Removes the record from every index even when no entry had its key; the return value
    /// reflects only the primary store.
    /// </summary>
    protected bool RemoveEntry(T0 value)
    {
        IEntryKey key = this.GetKey(value);
        lock (this.syncRoot)
        {
            bool removed = this.entries.Remove(key);
            foreach (IndexMap map in this.indexes.Values)
                map.RemoveItem(value);
            this.itemsCache = null;
            return removed;
        }
    }

    /// <summary>
    /// Unlike `AddItem`, a duplicate key is not replaced: the first record stays, a warning naming
    /// the table and key is logged, and false is returned.
    /// </summary>
    protected bool AddEntry(T0 value)
    {
        IEntryKey key = this.GetKey(value);
        lock (this.syncRoot)
        {
            if (!this.entries.TryAdd(key, new SequencedEntry(Interlocked.Increment(ref this.sequence), value)))
            {
                LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805344297), new object[2]
                {
                    this.GetMetadata().GetTableName(),
                    key
                });
                return false;
            }
            else
            {
                foreach (IndexMap map in this.indexes.Values)
                    map[value] = value;
                this.itemsCache = null;
                return true;
            }
        }
    }

    protected void SetMetadataName(string tableName)
    {
        this.GetMetadata().SetTableName(tableName);
    }

    /// <summary>
    /// The type argument chooses the index, and `idx` supplies the values to match; null is
    /// returned when no index of that type exists or nothing matches.
    /// </summary>
    protected T0 FindByIndex<TIndex>(TIndex idx) where TIndex : class
    {
        IndexMap map;
        if (!this.indexes.TryGetValue(typeof(TIndex), out map))
            return default(T0);
        T0 item;
        if (!map.TryGetItem(idx, out item))
            return default(T0);
        else
            return item;
    }

    /// <summary>
    /// The selector must build a new `TIndex` by member initialisation, e.g. `x =&gt; new ByName {
    /// Name = x.Title }`. The index starts empty, so records stored before registration are not in
    /// it until they are added again.
    /// </summary>
    protected void RegisterIndex<TIndex>(Expression<Func<T0, TIndex>> keySelector)
    {
        MemberInitExpression expression = keySelector.Body as MemberInitExpression;
        if (expression == null)
        {
            throw new ArgumentException(EmbeddedStringLoader.Lookup(1805344270));
        }
        else
            this.indexes[typeof(TIndex)] = this.BuildIndexMap<TIndex>(expression);
    }

    protected IEntityMapper<T0, TProperty> GetPropertyMapping<TProperty>(Expression<Func<T0, TProperty>> property)
    {
        return this.GetMetadata().GetPropertyBuilder<TProperty>(property);
    }

    protected void RegisterParser(int version, Func<ILookupTable, string[], T0> reader)
    {
        // `SortedList.Add` throws when a parser for the same version is already registered.
        this.parsers.Add(version, reader);
    }

    /// <summary>
    /// Returns true after all rows are written. On any failure it logs, moves the backup back over
    /// the table file, and returns false; the mutex is released in every case.
    /// </summary>
    protected bool SaveToFile(IEnumerable<T0> values)
    {
        Mutex mutex = null;
        string backupPath = string.Empty;
        string path = string.Empty;
        try
        {
            path = this.resolver.ResolveKey(this.GetMetadata().GetTableName());
            mutex = this.AcquireFileLock(path);
            backupPath = this.CreateBackup(path);
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                int position = 0;
                // Column positions follow metadata name order: names Id, Name give Id→0 and
                // Name→1.
                Dictionary<string, int> columns = this.GetMetadata().GetNames().ToDictionary(name => name, name => position++);
                using (ResourceCodeWriter writer = new ResourceCodeWriter(fileStream, columns, this.formatVersion, this.GetMetadata().GetTableName()))
                {
                    // A failed document start is turned into an exception so that the catch block
                    // restores the backup.
                    if (!writer.WriteDocument())
                        throw new NotStartedException(EmbeddedStringLoader.Lookup(1805344483) + this.GetMetadata().GetTableName() + EmbeddedStringLoader.Lookup(1805331924));
                    EntityMapper<T0> mapper = this.GetMetadata();
                    foreach (T0 record in values)
                    {
                        // One row per record, keyed by the writer's columns; a column the mapper
                        // cannot render is written as null.
                        Dictionary<string, string> row = writer.GetKeys().ToDictionary(key => key, key => mapper.TryGetString(record, key, out string text) ? text : null);
                        writer.LoadFromDictionary(row);
                    }
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, this.GetMetadata().GetTableName() + EmbeddedStringLoader.Lookup(1805344457), ex, true);
            this.RestoreBackup(backupPath, path);
            return false;
        }
        finally
        {
            // After a successful write the backup is no longer needed. After a failure
            // `RestoreBackup` has already moved it, and when no backup was made the path is empty
            // and `File.Exists` is false.
            if (File.Exists(backupPath))
                File.Delete(backupPath);
            mutex?.ReleaseMutex();
            mutex?.Dispose();
        }
    }

    protected virtual bool SaveItems()
    {
        // Saves the ordered snapshot, so records are written in insertion order.
        ICollection<T0> items = this.Items;
        return this.SaveToFile(items);
    }

    private Mutex AcquireFileLock(string path)
    {
        string lpName = ChartExtensions.StripMatches(path);
        bool createdNew;
        // The lock is created already owned, and its name comes from the file path. If another
        // holder already created it, the call waits at most one minute and then throws.
        Mutex mutex = new Mutex(true, lpName, out createdNew);
        if (!createdNew && !mutex.WaitOne(TimeSpan.FromMinutes(1.0)))
        {
            // The handle is disposed before throwing, because the caller never receives it and so
            // cannot release it.
            mutex.Dispose();
            throw new TimeoutException();
        }
        return mutex;
    }

    private void LoadFromFile(string path)
    {
        Stream stream = null;
        RecordReader reader = null;
        try
        {
            FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
            stream = fileStream;
            reader = new RecordReader(stream);
            reader.ReadHeader();
            // An empty file leaves the store unchanged and sends no notice.
            if (reader.IsEmpty())
                return;
            Func<ILookupTable, string[], T0> parser = this.ReadItem;
            int version = reader.GetIndex();
            // Example: with `formatVersion` 3, a version-3 file uses `ReadItem`, a version-2 file
            // needs `parsers[2]`, and an unregistered version throws `CodedException` carrying
            // that version.
            if (version != this.formatVersion && !this.parsers.TryGetValue(version, out parser))
                throw new CodedException(version);
            // Columns the metadata expects but the file lacks only produce a warning; those
            // properties keep whatever `CreateRecord` gave them.
            string[] missingColumns = this.GetMetadata().GetNames().Where(name => !reader.GetNames().Contains(name)).ToArray();
            if (missingColumns != null && ArrayValidator.HasItems(missingColumns))
                LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805344423) + string.Join(EmbeddedStringLoader.Lookup(1805331792), missingColumns), Array.Empty<object>());
            bool anyDropped = false;
            this.sequence = 0;
            while (!reader.IsEndOfData())
            {
                ILookupTable record;
                // Records the reader cannot produce are skipped without a message.
                if (reader.TryGetStatus(out record))
                {
                    T0 item = parser(record, reader.GetNames());
                    // Each parsed record is completed through the resolver before the filter sees
                    // it.
                    this.GetMetadata().Populate(item, this.resolver);
                    if (this.itemFilter?.Invoke(item) ?? false)
                        anyDropped = true;
                    else
                        this.AddEntry(item);
                }
            }
            // The resolver is notified only when the filter dropped at least one record.
            if (!anyDropped)
                return;
            this.resolver.RegisterEntity<T0>(this);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805344384) + path + EmbeddedStringLoader.Lookup(1805344401), ex, true);
            // The exception is logged and rethrown, and the caller's finally block still releases
            // the mutex.
            throw;
        }
        finally
        {
            stream?.Dispose();
            reader?.Dispose();
        }
    }

    private void LoadFromFile()
    {
        Mutex mutex = null;
        try
        {
            string path = this.resolver.ResolveKey(this.GetMetadata().GetTableName());
            mutex = this.AcquireFileLock(path);
            this.LoadFromFile(path);
        }
        finally
        {
            mutex?.ReleaseMutex();
            mutex?.Dispose();
        }
    }

    /// <summary>
    /// Default parser: a new record is filled by column name, and columns the record cannot accept
    /// are ignored because the result of `TrySetString` is not checked.
    /// </summary>
    private T0 ReadItem(ILookupTable reader, string[] keys)
    {
        T0 item = this.GetMetadata().CreateRecord();
        foreach (string key in keys)
        {
            string str;
            if (reader.TryGetByName(key, out str))
                this.GetMetadata().TrySetString(item, key, str);
        }
        return item;
    }

    /// <summary>
    /// Moves rather than copies the file, so the table path is free for a fresh write. It returns
    /// an empty string when there is no file or the move fails, and saving then proceeds with no
    /// backup.
    /// </summary>
    private string CreateBackup(string path)
    {
        if (!File.Exists(path))
            return string.Empty;
        string destFileName;
        try
        {
            destFileName = this.resolver.ResolveAlias(this.GetMetadata().GetTableName());
            if (File.Exists(destFileName))
                File.Delete(destFileName);
            File.Move(path, destFileName);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805344611) + path + EmbeddedStringLoader.Lookup(1805332466), ex, true);
            return string.Empty;
        }
        return destFileName;
    }

    /// <summary>
    /// Called by `SaveToFile` with the backup file first and the table path second; it does nothing
    /// when the backup does not exist.
    /// </summary>
    private void RestoreBackup(string sourcePath, string backUpPath)
    {
        if (!File.Exists(sourcePath))
            return;
        try
        {
            if (File.Exists(backUpPath))
                File.Delete(backUpPath);
            File.Move(sourcePath, backUpPath);
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805344639) + sourcePath + EmbeddedStringLoader.Lookup(1805332466), ex, true);
        }
    }

    /// <summary>
    /// For each member binding it compiles two selectors in the same order. One reads the bound
    /// member from a `TIndex` value, and the other reads the assigned source member from a stored
    /// record. For `new ByName { Name = x.Title }`, a lookup uses `idx.Name` and a record is keyed
    /// by `item.Title`.
    /// </summary>
    private IndexMap BuildIndexMap<TIndex>(MemberInitExpression memberInit)
    {
        IndexMap map = new IndexMap();
        foreach (MemberBinding binding in memberInit.Bindings)
        {
            ParameterExpression lookupParameter = Expression.Parameter(typeof(TIndex));
            map.AddLookupSelector<TIndex>(Expression.Lambda<Func<TIndex, object>>(Expression.Convert(Expression.MakeMemberAccess(lookupParameter, binding.Member), typeof(object)), new ParameterExpression[1]
            {
                lookupParameter
            }).Compile());
            ParameterExpression itemParameter = Expression.Parameter(typeof(T0));
            Expression sourceMember;
            // Any binding other than a plain assignment is rejected.
            if (!(binding is MemberAssignment memberAssignment))
            {
                throw new ArgumentException(EmbeddedStringLoader.Lookup(1805344595));
            }
            else
                sourceMember = Expression.MakeMemberAccess(itemParameter, ((MemberExpression)memberAssignment.Expression).Member);
            map.AddKeySelector(Expression.Lambda<Func<T0, object>>(Expression.Convert(sourceMember, typeof(object)), new ParameterExpression[1]
            {
                itemParameter
            }).Compile());
        }
        return map;
    }

    void ISettingsPage.Reset()
    {
        // Loading happens only once per load cycle, until `Unload` clears the flag.
        if (this.loadState > 0)
            return;
        this.Reset();
        Interlocked.CompareExchange(ref this.loadState, 1, 0);
    }

    bool ISettingsPage.HasUnsavedChanges()
    {
        // Performs the save and returns whether it succeeded.
        return this.SaveItems();
    }

    void ISettingsPage.Unload()
    {
        this.ClearEntries();
        // Returning the flag to 0 lets a later `Reset` load again.
        Interlocked.CompareExchange(ref this.loadState, 0, 1);
    }

    /// <summary>
    /// Wraps one value as an entry key, with equality and hash delegated to the default comparer of
    /// `T1`.
    /// </summary>
    protected readonly struct SingleKey<T1> : IEntryKey
    {
        private readonly T1 value;

        public SingleKey(T1 value)
        {
            this.value = value;
        }

        public T1 Value()
        {
            return this.value;
        }

        public override bool Equals(object obj)
        {
            if (obj is SingleKey<T1> other)
                return this.EqualsKey(other);
            else
                return false;
        }

        public bool EqualsKey(SingleKey<T1> other)
        {
            return EqualityComparer<T1>.Default.Equals(this.Value(), other.Value());
        }

        public override int GetHashCode()
        {
            return EqualityComparer<T1>.Default.GetHashCode(this.Value());
        }

        public override string ToString()
        {
            return $"{this.Value()}";
        }
    }

    protected readonly struct CompositeKey<T1, T2> : IEntryKey
    {
        private readonly T1 first;
        private readonly T2 second;

        public CompositeKey(T1 p1, T2 p2)
        {
            this.first = p1;
            this.second = p2;
        }

        public T1 First()
        {
            return this.first;
        }

        public T2 Second()
        {
            return this.second;
        }

        public override bool Equals(object obj)
        {
            if (obj is CompositeKey<T1, T2> other)
                return this.EqualsKey(other);
            else
                return false;
        }

        public bool EqualsKey(CompositeKey<T1, T2> other)
        {
            if (EqualityComparer<T1>.Default.Equals(this.First(), other.First()))
                return EqualityComparer<T2>.Default.Equals(this.Second(), other.Second());
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Example: hashes 1 and 2 give `1 * 397 ^ 2` = 399, so swapping the two components
            // usually changes the hash.
            return EqualityComparer<T1>.Default.GetHashCode(this.First()) * 397 ^ EqualityComparer<T2>.Default.GetHashCode(this.Second());
        }

        public override string ToString()
        {
            return EmbeddedStringLoader.Lookup(1805344373) + this.First() + EmbeddedStringLoader.Lookup(1805331792) + this.Second() + EmbeddedStringLoader.Lookup(1805320950);
        }
    }

    /// <summary>
    /// Index key compared element by element with `object.Equals`, so boxed values of equal content
    /// match.
    /// </summary>
    protected struct IndexKey
    {
        private readonly object[] parts;

        public IndexKey(object[] parts)
        {
            this.parts = parts;
        }

        public readonly object[] Parts()
        {
            return this.parts;
        }

        public override bool Equals(object obj)
        {
            if (obj is IndexKey other)
                return this.EqualsParts(other);
            else
                return false;
        }

        public bool EqualsParts(IndexKey other)
        {
            if (this.Parts().Length != other.Parts().Length)
                return false;
            for (int index = 0; index < this.Parts().Length; ++index)
            {
                if (!object.Equals(this.Parts()[index], other.Parts()[index]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Each part is multiplied by its position, so position 0 adds 0 and the first part
            // leaves the hash at 17; equality still decides the match.
            int hash = 17;
            for (int index = 0; index < this.Parts().Length; ++index)
            {
                if (this.Parts()[index] != null)
                    hash ^= index * this.Parts()[index].GetHashCode();
            }
            return hash;
        }
    }

    /// <summary>
    /// Maps index keys to records. Key selectors build a key from a stored record, and lookup
    /// selectors build one from a `TIndex` value; both lists follow the same binding order, so the
    /// parts line up.
    /// </summary>
    private sealed class IndexMap
    {
        private readonly SyncDictionary<IndexKey, T0> items = new SyncDictionary<IndexKey, T0>();
        private readonly List<Delegate> keySelectors = new List<Delegate>();
        private readonly List<Delegate> lookupSelectors = new List<Delegate>();

        public IndexMap()
        {
        }

        public void AddKeySelector(Func<T0, object> indexSelector)
        {
            this.keySelectors.Add(indexSelector);
        }

        public void AddLookupSelector<TIndex>(Func<TIndex, object> indexSelector)
        {
            this.lookupSelectors.Add(indexSelector);
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public T0 this[T0 item]
        {
            // Write-only: a later record with the same indexed values overwrites the earlier one
            // in this index.
            set
            {
                IndexKey key = this.KeyFromItem(item);
                this.items[key] = value;
            }
        }

        public bool RemoveItem(T0 value)
        {
            IndexKey key = this.KeyFromItem(value);
            return this.items.Remove(key);
        }

        public bool TryGetItem(object key, out T0 value)
        {
            IndexKey indexKey = this.KeyFromLookup(key);
            return this.items.TryGetValue(indexKey, out value);
        }

        private IndexKey KeyFromItem(T0 value)
        {
            // Selectors are called through `DynamicInvoke`, one reflective call per part.
            return new IndexKey(this.keySelectors.Select(selector => selector.DynamicInvoke(new object[1] { value })).ToArray());
        }

        private IndexKey KeyFromLookup(object key)
        {
            return new IndexKey(this.lookupSelectors.Select(selector => selector.DynamicInvoke(new object[1] { key })).ToArray());
        }
    }

    /// <summary>
    /// Pairs a record with the sequence number that orders `Items`.
    /// </summary>
    protected readonly struct SequencedEntry
    {
        private readonly long sequence;
        private readonly T0 item;

        public SequencedEntry(long id, T0 value)
        {
            this.sequence = id;
            this.item = value;
        }

        public long Sequence()
        {
            return this.sequence;
        }

        public T0 Item()
        {
            return this.item;
        }
    }
}
