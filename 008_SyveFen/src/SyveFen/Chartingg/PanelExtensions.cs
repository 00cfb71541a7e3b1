/*
 * Finds the indicator or strategy on a panel that owns a given data series by comparing the series
 * with == against each item's DataSeries entries.
 */
using OBVENO.Indicators;
using SyveFen.Indicators.other;

namespace SyveFen.Chartingg
{
    public static class PanelExtensions
    {
        public static Indicator GetOwnerOfDataseries(this IPanel panel, IDataSeries series)
        {
            // A null series returns null at once, so nothing is matched against it.
            if (series is null)
                return null;
            foreach (var indicator in panel.Indicators)
            {
                foreach (var item in indicator.DataSeries)
                {
                    if (item == series)
                    {
                        return indicator;
                    }
                }
            }
            // Indicators are searched first, so an indicator wins over a strategy holding the same
            // series; if nothing matches, the method returns null.
            foreach (var strategy in panel.Strategies)
            {
                foreach (var item in strategy.DataSeries)
                {
                    if (item == series)
                    {
                        return strategy;
                    }
                }
            }
            return null;
        }
    }
}
