/*
 * Serves as the root settings type for chart indicators. The DataContract and JsonObject
 * attributes, together with the KnownType list, tell the serializers which derived settings
 * classes may stand where a BaseIndicatorSettings is declared. Three public flags record which
 * kinds of instrument an indicator supports, and IsAvailableForChartBox checks them against the
 * chart's instrument. GetPanel returns null here; derived settings override it to describe their
 * own panel.
 */
namespace SyveFen.Indicators.IndicatorsParameters;

using Chartingg;
using Indicators.other;
using System.Runtime.Serialization;
using Newtonsoft.Json;


[DataContract]
[JsonObject]
[KnownType(typeof(ShowLegendedSettings))]
[KnownType(typeof(IndicatorSettings))]
[KnownType(typeof(BBandsSetting))]
[KnownType(typeof(SMASettings))]
[KnownType(typeof(BidAskSettings))]
[KnownType(typeof(BigTradesSettings))]
[KnownType(typeof(AgressiveTradesSettings))]
[KnownType(typeof(BlackBoxSettings))]
[KnownType(typeof(ClusterPatternsSettings))]
[KnownType(typeof(DynamicLevelsSettings))]
[KnownType(typeof(DeltaIndicatorSettings))]
[KnownType(typeof(DeltaV2Settings))]
[KnownType(typeof(DomPowerSetting))]
[KnownType(typeof(HighLowSettings))]
[KnownType(typeof(StrongLevelsSettings))]
[KnownType(typeof(TapeAnalyzerSettings))]
[KnownType(typeof(TickCounterIndicatorSettings))]
[KnownType(typeof(VolumeIndicatorSettings))]
[KnownType(typeof(SessionDeltaIndicatorSettings))]
[KnownType(typeof(SpeedOfTapeIndicatorSettings))]
[KnownType(typeof(VWAPSettings))]
[KnownType(typeof(IcebergIndicatorSettings))]
[KnownType(typeof(ClusterStatisticSettings))]
[KnownType(typeof(DailyChangeIndicatorSettings))]
[KnownType(typeof(BarTimerIndicatorSettings))]
[KnownType(typeof(DOMSettings))]
[KnownType(typeof(ExternalChartSettings))]
[KnownType(typeof(HRangesSettings))]
[KnownType(typeof(MarketPowerSettings))]
[KnownType(typeof(OIAnalyzerSettings))]
[KnownType(typeof(MarketProfiliesSettings))]
[KnownType(typeof(TapeAnalyzerSettings))]
[KnownType(typeof(MultiMarketPowerSettings))]
[KnownType(typeof(SpreadVolumesIndicatorSettings))]
[KnownType(typeof(CalbeVanIndicatorSettings))]
[KnownType(typeof(MaxLevelSettings))]
[KnownType(typeof(TapePatternsSettings))]
[KnownType(typeof(SessionColorSettings))]
public partial class BaseIndicatorSettings
{
    // All three flags default to true; derived constructors, such as those for bid/ask and big
    // trades, clear the spread flag.
    public bool IsSupportedSpreadCharts = true;
    public bool IsSupportedRussianMarket = true;
    public bool IsSupportedAmericanMarket = true;

    // Checks the spread flag first, then either the Russian flag or the American flag, because any
    // instrument that is not Russian is judged by IsSupportedAmericanMarket. For example, a
    // non-spread, non-Russian instrument with IsSupportedAmericanMarket false gives false.
    // isSupportedMarketVoice and isSuportedJivas are not read here, though overrides may use them.
    public virtual bool IsAvailableForChartBox(bool isSpreadInstrument, bool isRussianInstrument,
        bool isSupportedMarketVoice, bool isSuportedJivas)
    {
        if (isSpreadInstrument)
        {
            if (!IsSupportedSpreadCharts) return false;
        }

        if (isRussianInstrument)
        {
            if (!IsSupportedRussianMarket)
                return false;
        }
        else
        {
            if (!IsSupportedAmericanMarket)
                return false;
        }

        return true;
    }

    // The base class supplies no panel.
    public virtual Panel GetPanel(IChartCore chartBox)
    {
        return null;
    }
}
