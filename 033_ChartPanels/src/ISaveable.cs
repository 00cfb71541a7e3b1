/// <summary>
/// Something that writes its current state to its settings store.
/// </summary>
internal interface ISaveable
{
    void Save();
}
