/// <summary>
/// A key with its value, as the local database hands out the stores it has taken off its pending
/// list (DatabaseBackupManager); the value is null when another thread took it first.
/// </summary>
internal readonly struct KeyValueEntry<TKey, TValue>
{
	public KeyValueEntry(TKey key, TValue value)
	{
		Key = key;
		Value = value;
	}

	public TKey Key { get; }

	public TValue Value { get; }
}
