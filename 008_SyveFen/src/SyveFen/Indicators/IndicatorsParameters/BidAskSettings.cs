/*
 * Bid/ask settings reuse every delta indicator setting, turn off spread chart support, return a
 * plain default panel and display as "BidAsk" plus the instance number.
 */
namespace SyveFen.Indicators.IndicatorsParameters;

using BRARIVIA.Rendering.Tools;
using Indicators.other;
using BRARIVIA.Attributes;
using Chartingg;
using BRARIVIA.Localization;
using OBVENO.Indicators;
using DevExpress.Xpf.Core;

public class BidAskSettings : DeltaIndicatorSettings
{
    public BidAskSettings()
    {
        IsSupportedSpreadCharts = false;
    }

    public override Panel GetPanel(IChartCore chartBox)
    {
        return new Panel();
    }

    public override string ToString()
    {
        return $"BidAsk{InstanceNumber}";
    }
}
