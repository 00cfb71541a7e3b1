namespace OBVENO.Indicators.Technical
{
    // The built-in indicators whose types are named and nothing more: OnlineDataProvider always feeds
    // the depth-of-market ones with market depth, and the chart view (Chart.Closures.cs) checks an
    // indicator's type against each. No part holds them, so an indicator of these kinds never matches.

    internal static class DOM
    {
    }

    internal static class DomLevels
    {
    }

    internal static class DomPower
    {
    }

    internal static class SpreadVolume
    {
    }

    internal static class ExternalCharts
    {
    }

    internal static class ClusterSearch
    {
    }

    internal static class SessionColor
    {
    }

    internal static class BarTimer
    {
    }

    internal static class CalbeVan
    {
    }

    internal static class HRanges
    {
    }

    internal static class DailyChange
    {
    }

    internal static class CumulativeDelta
    {
    }

    internal static class SpeedOfTape
    {
    }

    internal static class OIAnalyzer
    {
    }

    internal static class BigTrades
    {
    }

    internal static class MaxLevels
    {
    }

    internal static class DynamicLevels
    {
    }

    internal static class DailyHighLow
    {
    }

    internal static class TapePattern
    {
    }

    internal static class RTIndicator
    {
    }

    internal static class VWAP
    {
    }

    internal static class Delta
    {
    }

    internal static class MarketPower
    {
    }

    internal static class MultiMarketPower
    {
    }

    internal static class Volume
    {
    }

    internal static class BidAsk
    {
    }

    internal static class ClusterStatistic
    {
    }
}
