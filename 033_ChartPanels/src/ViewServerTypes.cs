/// <summary>
/// The kinds of server that the connector selection lists first, in this order.
/// </summary>
internal enum ViewServerTypes
{
    Demo,
    Cqg,
    AmpFutures
}
