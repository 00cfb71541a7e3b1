/*
 * Keyed store whose single-property key can be filled in automatically: entities carrying a
 * configured sentinel key get the next value after the running maximum. Configure sets the
 * sentinel and step function and arms assignment; Reset then seeds the maximum from the stored
 * keys and lets GetKey rewrite sentinel keys on the entities. Lookups wrap a value in SingleKey
 * and search by it.
 */
using System;
using System.Linq;
using Utils.Common.Logging;

internal abstract class RunningMaxTracker<T, TTimeFrame> : PersistentStore<TTimeFrame>, IKeyedLookup<T, TTimeFrame>, IItemCollection<TTimeFrame>, IDataFeedBase, ILoggerSource
    where T : IComparable
    where TTimeFrame : class, new()
{
    protected RunningMaxTracker(IEntityResolver resolver, int formatVersion) : base(resolver, formatVersion)
    {
    }

    /// <summary>
    /// Has to be called before Reset for keys to be assigned; new keys differ from the maximum only
    /// if getNext returns a larger value.
    /// </summary>
    protected void Configure(T search, Func<T, T> getNext)
    {
        if (getNext == null)
            throw new ArgumentNullException(nameof(getNext));

        this.versionChanged = true;
        this.previousInput = search;
        this.getNextValueFunc = getNext;
    }
    
    private bool TryGetValue(ref T value)
    {
        if (object.Equals(value, this.previousInput))
        {
            // A sentinel key takes the step after the current maximum, which also becomes the new
            // maximum.
            this.result = this.getNextValueFunc(this.result);

            value = this.result;
            return true;
        }

        // A null value skips the comparison; a real key at or above the maximum moves it past that
        // key, e.g. with maximum 5 and x+1, key 5 sets it to 6 and a sentinel after it gets 7.
        if (value?.CompareTo(this.result) >= 0)
            this.result = this.getNextValueFunc(value);

        return false;
    }
    
    protected override IEntryKey GetKey(TTimeFrame entity)
    {
        // Only the first property key of the metadata is used; a missing value falls back to
        // default(T).
        var key = this.GetMetadata().GetPropertyKeys().First();
        
        if (this.GetMetadata().TryGetValue(entity, key, out var value))
            value = (T) value;
        else
            value = default(T);
        
        var result = (T) value;

        // ReSharper disable once InvertIf
        if(this.versionChanged)
            if (this.TryGetValue(ref result))
                this.GetMetadata().TrySetValue(entity, key, result);
        
        return new SingleKey<T>(result);
    }

    protected IEntryKey WrapValue(T value)
    {
        return new SingleKey<T>(value);
    }

    protected override void Reset()
    {
        // The stored keys are loaded first as they are, so the running maximum starts at the
        // largest existing key before the store is loaded again and any fresh key is assigned.
        var assignKeys = this.versionChanged;
        this.versionChanged = false;
        base.Reset();

        if (!assignKeys)
            return;

        var existingKeys = this
            .Items
            .Select(this.GetKey)
            .OfType<SingleKey<T>>()
            .Select(x => x.Value())
            .Where(x => !object.Equals(x, this.previousInput))
            .ToList();
        this.versionChanged = true;
        // Sentinel keys are left out, so the seed is the largest real key, or the sentinel itself
        // when none exists.
        this.result = existingKeys.Count <= 0 ? this.previousInput : existingKeys.Max();
        this.Connect();

        var values = this
            .Items
            .Select(this.GetKey)
            .OfType<SingleKey<T>>()
            .Select(x => x.Value());
            
            
        // After assignment the maximum is taken again over all keys, now including the freshly
        // assigned ones.
        var maxValue = this
            .Items
            .Count <= 0 ? this.previousInput : 
            values.Max();

        this.result = maxValue;
    }
    
    public bool TryGetValue(T value, out TTimeFrame result)
    {
        return this.TryGetByKey(this.WrapValue(value), out result);
    }

    public TTimeFrame GetValue(T value)
    {
        // A miss throws PositionFeedException with the table name and the value searched.
        if (!this.TryGetByKey(this.WrapValue(value), out var result))
            throw new PositionFeedException(this.GetMetadata().GetTableName(), $"{value}");

        return result;
    }
    
    private bool versionChanged;
    private T previousInput;
    private T result;

    private Func<T, T> getNextValueFunc;
}
