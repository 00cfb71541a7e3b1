namespace BRARIVIA.Core.Models;

/// <summary>
/// A price level of an order book, its side given as a number.
/// </summary>
public interface IMarketDepth
{
    int Type { get; set; }

    IMarketDepth Clone();
}
