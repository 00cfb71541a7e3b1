/*
 * Reuses VolumeIndicatorSettings and changes only two things: GetPanel returns a default new
 * Panel, and ToString returns its own label.
 */
using System.ComponentModel.DataAnnotations;

using Utils.Common.Logging;
using SyveFen.Indicators.other;
using BRARIVIA.Localization;
using Plazas.Market.Footprint.Settings;
using SyveFen.Chartingg;

namespace SyveFen.Indicators.IndicatorsParameters
{
    public class TickCounterIndicatorSettings : VolumeIndicatorSettings
    {
        public override Panel GetPanel(IChartCore chartBox)
        {
            return new Panel();
        }

        public override string ToString()
        {
            return "Ticks thresholds";
        }
    }
}
