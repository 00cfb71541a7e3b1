/*
 * Enumerations used by the FIX connector settings: account kinds for two brokers, the connector
 * variant, and Quik options for futures pricing, PnL and stop-order spread units. Explicit numbers
 * pin each member's value, and LocalizedDisplayName supplies the text shown in editors.
 */
using BRARIVIA.Localization;

using Utils.Common.Localization;

namespace BRARIVIA.Fix
{
    public enum ExanteAccountTypes
    {
        Demo = 0,
        Live = 1,
    }

    public enum CtsAccountTypes
    {
        Sim = 0,
        Live = 1,
    }

    /// <summary>
    /// Picks the counterpart the connector talks to; the Quik settings set Quik (3) and the TT
    /// settings set TradingTechnologies (2).
    /// </summary>
    public enum FixConnecionType
    {
        Obveno = 0,
        Cts = 1,
        TradingTechnologies = 2,
        Quik = 3,
        Exante = 4,
        /// <summary>The platform's own FIX server (019) reading its clients' messages, with the FIX 4.4 dictionary.</summary>
        Server = 5,
    }

    public enum FuturesAveragePriceTypes
    {
        [LocalizedDisplayName(typeof(Strings), nameof(Strings.AveragePrice))]
        AveragePrice = 0,
        [LocalizedDisplayName(typeof(Strings), nameof(Strings.EffectivePrice))]
        EffectivePrice = 1
    }

    public enum FuturesOpenedPnlTypes
    {
        [LocalizedDisplayName(typeof(Strings), nameof(Strings.CalculatedByAvgPrice))]
        CalculatedByAvgPrice = 0,
        [LocalizedDisplayName(typeof(Strings), nameof(Strings.VarMargin))]
        VarMargin = 1
    }

    /// <summary>
    /// Unit for QuikFixConnectorSettings.SafeSpreadForStopOrder. Percents is 0, so it is what an
    /// unset field holds.
    /// </summary>
    public enum SafeSpreadValueTypes
    {
        [LocalizedDisplayName(typeof(Strings), nameof(Strings.SafeSpreadInPercents))]
        Percents = 0,
        [LocalizedDisplayName(typeof(Strings), nameof(Strings.SafeSpreadInTicks))]
        Ticks = 1,
    }
}
