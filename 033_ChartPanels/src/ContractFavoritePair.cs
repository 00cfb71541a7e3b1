/// <summary>
/// A contract with the favourite entry that names it, as the instrument cache pairs them to order
/// the favourites (CachedInstrumentsProvider).
/// </summary>
internal sealed class ContractFavoritePair<T0, T1>
{
    private readonly T0 _first;

    private readonly T1 _second;

    public ContractFavoritePair(T0 first, T1 second)
    {
        _first = first;
        _second = second;
    }

    public T0 GetFirst() => _first;

    public T1 GetSecond() => _second;
}
