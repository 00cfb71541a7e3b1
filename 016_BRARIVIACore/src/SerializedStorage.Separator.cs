internal abstract partial class SerializedStorage<T>
{
    /// <summary>
    /// Ends the storage name in its keys, so that one name is never the start of another.
    /// </summary>
    private const string Separator = "_";
}
