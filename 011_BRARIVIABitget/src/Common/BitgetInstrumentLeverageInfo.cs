using System.Collections.Concurrent;
using Utils.Common;

namespace BRARIVIA.Bitget.Common;

/// <summary>
/// Allowed leverage range for an instrument, with the current setting per key. The concurrent map
/// lets socket and UI threads update it side by side.
/// </summary>
public class BitgetInstrumentLeverageInfo
{
    public BitgetInstrumentLeverageInfo()
    {
    }

    /// <summary>The range the exchange gives for a symbol, with a current setting per margin coin to come.</summary>
    public BitgetInstrumentLeverageInfo(RestMessages.LeverageRange leverage, string[] marginCoins)
    {
        MinLeverage = leverage.MinLeverage.ToInt32Invariant() ?? 1;
        MaxLeverage = leverage.MaxLeverage.ToInt32Invariant() ?? 1;
    }

    public int MaxLeverage { get; set; }

    public int MinLeverage { get; set; }

    public ConcurrentDictionary<string, BitgetCurrentLeverage> LeverageValue { get; set; } = new();
}
