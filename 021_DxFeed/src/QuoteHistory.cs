/*
 * Keeps a bounded history of quotes for each symbol and mixes stored quotes into a stream of
 * trades. Add appends each quote to its symbol's list. EnumerateMarketEvents yields each trade in
 * order. When a trade's bid and ask match a stored quote other than the newest, that quote is
 * yielded before the trade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.dxfeed.api.events;
using Utils.Common;
using Utils.Common.Collections;

internal sealed class QuoteHistory
{
    private int _tickLimit;
    private readonly Dictionary<string, List<IDxQuote>> _quotesBySymbol = new ();

    public QuoteHistory() => SetCapacity(10);

    public int GetCapacity() => _tickLimit;
    public void SetCapacity(int limit) => _tickLimit = limit;

    public void Add(IDxQuote quote)
    {
        if (quote == null)
            throw new ArgumentNullException(nameof(quote));

        var quotes = _quotesBySymbol.GetOrAdd(quote.EventSymbol);
        quotes.Add(quote);
        // Only one entry is removed per Add, so after the capacity is lowered a list shrinks by
        // just one per new quote.
        if (quotes.Count > GetCapacity())
            quotes.RemoveAt(0);
    }

    public IEnumerable<IDxMarketEvent> EnumerateMarketEvents(string symbol, IEnumerable<IDxTimeAndSale> trades)
    {
        if (symbol == null)
            throw new ArgumentNullException(nameof(symbol));
        if (trades == null)
            throw new ArgumentNullException(nameof(trades));

        var quotes = _quotesBySymbol.GetOrAdd(symbol);
        IDxQuote prev = null;
        int prevIndex = -1;
        foreach (var trade in trades)
        {
            if (!trade.IsValidTick)
            {
                yield return trade;
                continue;
            }

            // Trades whose prices still match the last yielded quote pass through without
            // searching the history again.
            if (prev != null && IsBooBoTickBetweenQuotes(prev, trade))
            {
                yield return trade;
                continue;
            }

            prevIndex = FindBooBoTickIndexInQuotes(quotes, trade);
            // A result of -1 means no match. The last index means the match is the newest quote,
            // which is not yielded here.
            if (prevIndex == -1 || prevIndex == quotes.Count - 1)
            {
                yield return trade;
                continue;
            }

            prev = quotes[prevIndex];
            yield return prev;
            yield return trade;
        }

        // The check uses the result of the last search, not the last trade. If that search matched
        // an older quote, the newest quote ends the sequence.
        if (prevIndex == -1 || prevIndex == quotes.Count - 1)
            yield break;

        yield return quotes[quotes.Count - 1];
    }

    private static int FindBooBoTickIndexInQuotes(IReadOnlyList<IDxQuote> quotes, IDxTimeAndSale trade)
    {
        // With one quote, any match would be the newest, so the search is skipped.
        if (quotes.Count < 2)
            return -1;

        decimal bidPrice = GetNormalizedPriceValue(trade.BidPrice);
        decimal askPrice = GetNormalizedPriceValue(trade.AskPrice);
        // Scanning from the newest backward makes the latest matching quote win.
        for (int i = quotes.Count - 1; i >= 0; i--)
        {
            if (IsBooBoTickBetweenQuotes(quotes[i], bidPrice, askPrice))
                return i;
        }

        return -1;
    }

    private static bool IsBooBoTickBetweenQuotes(IDxQuote quote, IDxTimeAndSale nextQuote) =>
        IsBooBoTickBetweenQuotes(quote, GetNormalizedPriceValue(nextQuote.BidPrice), GetNormalizedPriceValue(nextQuote.AskPrice));

    private static bool IsBooBoTickBetweenQuotes(IDxQuote quote, decimal bidPrice, decimal askPrice)
    {
        decimal quoteAskPrice = GetNormalizedPriceValue(quote.AskPrice);
        return GetNormalizedPriceValue(quote.BidPrice) == bidPrice && quoteAskPrice == askPrice;
    }

    /// <summary>
    /// NaN and infinities compare as zero. Finite values outside decimal's range throw
    /// OverflowException on the cast.
    /// </summary>
    private static decimal GetNormalizedPriceValue(double value) => value.IsNanOrInfinity()
        ? decimal.Zero
        : (decimal)value;
}
