namespace BRARIVIA.Core.Models;

/// <summary>
/// Values reachable by either of two keys. Adding under a key already in use replaces the value
/// for that key. Built with <c>synchronized</c> set, every call takes a lock, for storages that
/// are filled on one thread while read on others.
/// </summary>
public sealed class MultiKeyStorage<TKey1, TKey2, TValue>
    where TValue : class
{
    private readonly Dictionary<TKey1, TValue> _byKey1 = new();
    private readonly Dictionary<TKey2, TValue> _byKey2 = new();
    private readonly object _sync;

    public MultiKeyStorage(bool synchronized)
    {
        _sync = synchronized ? new object() : null;
    }

    public IEnumerable<TValue> Values
    {
        get
        {
            if (_sync == null)
                return _byKey1.Values;

            lock (_sync)
                return _byKey1.Values.ToArray();
        }
    }

    public void Add(TKey1 key1, TKey2 key2, TValue value)
    {
        if (_sync == null)
        {
            AddInternal(key1, key2, value);
            return;
        }

        lock (_sync)
            AddInternal(key1, key2, value);
    }

    public TValue TryGetValue1(TKey1 key1)
    {
        if (_sync == null)
            return _byKey1.GetValueOrDefault(key1);

        lock (_sync)
            return _byKey1.GetValueOrDefault(key1);
    }

    public TValue TryGetValue2(TKey2 key2)
    {
        if (key2 == null)
            return null;

        if (_sync == null)
            return _byKey2.GetValueOrDefault(key2);

        lock (_sync)
            return _byKey2.GetValueOrDefault(key2);
    }

    private void AddInternal(TKey1 key1, TKey2 key2, TValue value)
    {
        _byKey1[key1] = value;

        if (key2 != null)
            _byKey2[key2] = value;
    }
}
