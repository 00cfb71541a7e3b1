/*
 * Meets the interface's object-typed EventSymbol by returning the string EventSymbol property.
 */
using com.dxfeed.api.events;

internal abstract partial class MarketEventBase : IDxMarketEvent
{
    object IDxEventType.EventSymbol => EventSymbol;

    public string EventSymbol { get; }
}
