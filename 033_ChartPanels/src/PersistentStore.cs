internal abstract partial class PersistentStore<T0>
{
    /// <summary>
    /// Key of a stored item (SingleKey, CompositeKey): entries are found by its Equals and GetHashCode.
    /// </summary>
    protected interface IEntryKey
    {
    }

    /// <summary>
    /// Loaded as a settings page (Reset) and not unloaded since.
    /// </summary>
    public bool IsConnected() => this.loadState > 0;
}
