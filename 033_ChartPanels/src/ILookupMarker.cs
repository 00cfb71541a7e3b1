/// <summary>
/// The key under which the stored contract-to-exchange bindings are registered
/// (InstrumentExchangeMap); users cast it to the lookup and collection they need.
/// </summary>
internal interface ILookupMarker : IDataFeedBase
{
}
