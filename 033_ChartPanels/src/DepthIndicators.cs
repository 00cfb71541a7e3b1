namespace OBVENO.Indicators.Technical
{
    // The depth-of-market indicators that OnlineDataProvider always feeds with market depth. No
    // part holds them; only their types are named, so an indicator of these kinds never matches.

    internal static class DOM
    {
    }

    internal static class DomLevels
    {
    }

    internal static class DomPower
    {
    }
}
