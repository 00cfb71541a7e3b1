/*
 * Stores one replaceable Tick and a settable key-to-InstrumentFeed Pair, with no synchronization.
 */
using System.Collections.Generic;
using OBVENO.Types;

public sealed class TickCache
{
    public KeyValuePair<string, InstrumentFeed> Pair { get; set; }

    private Tick _tick;

    public Tick GetTick()
    {
        return _tick;
    }

    public void SetTick(Tick tick)
    {
        _tick = tick;
    }
}
