using System.Collections.Concurrent;

namespace BRARIVIA.Bitget.Common;

/// <summary>
/// Allowed leverage range for an instrument, with the current setting per key. The concurrent map
/// lets socket and UI threads update it side by side.
/// </summary>
public class BitgetInstrumentLeverageInfo
{
    public int MaxLeverage { get; set; }

    public int MinLeverage { get; set; }

    public ConcurrentDictionary<string, BitgetCurrentLeverage> LeverageValue { get; set; } = new();
}
