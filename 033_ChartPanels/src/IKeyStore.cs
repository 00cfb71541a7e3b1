/// <summary>
/// A store of the favourite entries of a list, by name.
/// </summary>
internal interface IKeyStore
{
    void RemoveKey(string value);

    void ResetKey(string value);
}
