using System.Globalization;

namespace OBVENO.FixServer
{
    /// <summary>One level of a depth as the server's log shows it: side, price and volume.</summary>
    public readonly struct MarketDepthPage
    {
        private readonly MarketDepth _depth;

        public MarketDepthPage(MarketDepth depth) => _depth = depth;

        public string DisplayableInfo => string.Format(CultureInfo.InvariantCulture, "{0} {1}x{2}", _depth.Type, _depth.Price, _depth.Volume);
    }

    public static class MarketDepthPageExtensions
    {
        extension(MarketDepth depth)
        {
            public MarketDepthPage Page => new(depth);
        }
    }
}
