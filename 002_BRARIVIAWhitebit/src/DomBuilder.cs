using OBVENO.DataFeedsCore;

namespace BRARIVIA.Whitebit;

/// <summary>
/// The platform's book builder with the one book of a depth snapshot besides: the best levels a REST
/// snapshot gives, by side, before the stream's updates come.
/// </summary>
public class DomBuilder : OBVENO.DataFeedsCore.Dom.DomBuilder
{
    private readonly SortedDictionary<decimal, MarketDepth> bids = new(Comparer<decimal>.Create((x, y) => y.CompareTo(x)));
    private readonly SortedDictionary<decimal, MarketDepth> asks = new();

    public ICollection<MarketDepth> AsksSorted => asks.Values;

    public ICollection<MarketDepth> BidsSorted => bids.Values;

    /// <summary>
    /// Puts the levels into their side (a level of amount zero leaves it); returns the prices changed and the
    /// side's best level (price 0 when the side is empty).
    /// </summary>
    public (List<decimal> keys, MarketDepth best) AddBest(decimal priceStep, Sides side, MarketDepthLevel[] levels)
    {
        var book = side == Sides.Buy ? bids : asks;
        var type = side == Sides.Buy ? MarketDataType.Bid : MarketDataType.Ask;
        var keys = new List<decimal>();

        foreach (var level in levels)
        {
            keys.Add(level.Price);
            if (level.Amount == 0)
                book.Remove(level.Price);
            else
                book[level.Price] = new MarketDepth { Price = level.Price, Volume = level.Amount, Type = type };
        }

        return (keys, book.Count > 0 ? book.First().Value : new MarketDepth { Type = type });
    }
}

public enum Sides
{
    Buy,
    Sell,
}

/// <summary>A price level of a depth snapshot.</summary>
public class MarketDepthLevel
{
    public decimal Price { get; set; }

    public decimal Amount { get; set; }
}
