using System.Text.RegularExpressions;

namespace OBVENO.Indicators.Other;

/// <summary>
/// What the commitments-of-traders indicators share.
/// </summary>
public static class CotIndicator
{
    /// <summary>
    /// The reports are kept by the root of a futures contract (ES, 6E, ZC…), optionally followed by
    /// its month letter and year ("ESZ4"): other instruments have none.
    /// </summary>
    public static bool CheckExchange(IInstrumentInfo instrumentInfo)
        => Regex.IsMatch(instrumentInfo.Instrument ?? "", "^[A-Za-z0-9]{1,3}([FGHJKMNQUVXZ][0-9]{1,2})?$");
}
