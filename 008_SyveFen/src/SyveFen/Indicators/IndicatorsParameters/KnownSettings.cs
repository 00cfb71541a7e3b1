namespace SyveFen.Indicators.IndicatorsParameters
{
    // Settings that the indicator settings name as known types, with nothing of their own.

    public class IcebergIndicatorSettings : IndicatorSettings
    {
    }

    public class ClusterStatisticSettings : IndicatorSettings
    {
    }

    public class OIAnalyzerSettings : IndicatorSettings
    {
    }
}
