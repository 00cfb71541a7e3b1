/*
 * Builds trade-row view models from the positions the data-feed host reports. GetSessions nets the
 * stored trades' open volume per account and security, with sells counted as negative. It then
 * yields one corrective row for each position whose volume differs from that net. GetSessionRanges
 * yields a row for every position, and both methods use CreatePositionForIncorrectPosition2, which
 * puts one shared timestamp and a running index into each trade's ids. A small exception type
 * carries an error code and an id.
 */
using System.Collections.Concurrent;
using OBVENO.DataFeedsCore;
using OBVENO.Types;

#nullable enable

internal sealed class PositionTradeFeed : ITimeAxisFormatter
{
    private readonly ITradeStore _dataFeed;
    private readonly IPortfolioRepository _portfolios;
    private readonly ISecurityRepository _securityProvider;
    private readonly IDataFeedHost _dataFeedConnector;

    public PositionTradeFeed(ITradeStore dataFeed, IPortfolioRepository portfolios, ISecurityRepository securityProvider,
        IDataFeedHost dataFeedConnector)
    {
        if (dataFeed == null)
            throw new ArgumentNullException(nameof(dataFeed));

        if (dataFeedConnector == null)
            throw new ArgumentNullException(nameof(dataFeedConnector));

        _dataFeed = dataFeed;
        _portfolios = portfolios;
        _securityProvider = securityProvider;
        _dataFeedConnector = dataFeedConnector;
    }

    public string FormatLabel(DateTime time, int index)
    {
        // The id joins a looked-up prefix, the round-trip ("O") time and the index. Rows from one
        // enumeration share the same time, so only the index tells their ids apart.
        return EmbeddedStringLoader.Lookup(1805356925) + time.ToString("O") + index;
    }

    public string FormatTooltip(DateTime time, int index)
    {
        return EmbeddedStringLoader.Lookup(1805356837) + time.ToString("O") + index;
    }

    #region n52
    
    /// <summary>
    /// This is an iterator, so the trades are grouped and the time is captured only when
    /// enumeration starts, and again on each new enumeration.
    /// </summary>
    public IEnumerable<TradeItemViewModel> GetSessions()
    {
        // Net open volume per (account, security). For example, a buy of 5 and a sell of 2 give 3.
        Dictionary<(string AccountId, string SecurityId), decimal> groupedTrades =
            _dataFeed.GetAllTrades().GroupBy(x => (x.AccountID, x.SecurityId)).ToDictionary(x => x.Key, g => g.Sum(x =>
            {
                if (x.OrderDirection == OrderDirections.Sell)
                    return -x.OpenVolume;

                return x.OpenVolume;
            }));
        
        IEnumerable<Portfolio> portfolios = _portfolios.Items;
        IEnumerable<Security> securities = _securityProvider.GetSecurities();

        DateTime now = DateTime.Now;
        var index = 0;
        foreach (Position position in _dataFeedConnector.Positions)
        {
            //we need zero positions
            //some volume, and same already exist on account/security, exclude that position
            if (position.Volume != 0 || groupedTrades.ContainsKey((position.AccountID, position.SecurityId)))
            {
                decimal groupVolume = groupedTrades.ContainsKey((position.AccountID, position.SecurityId))
                    ? groupedTrades[(position.AccountID, position.SecurityId)]
                    : 0;

                // With position 10 and net 3 the row becomes a Buy of 7. With position 0 and net 4
                // it becomes a Sell of 4. Equal values yield nothing.
                if (groupVolume == position.Volume)
                    continue;

                // The direction and volume set by the helper are overwritten below with the
                // difference from the trade net.
                TradeItemViewModel entry = CreatePositionForIncorrectPosition2(position, now, index, portfolios,
                    securities);
                entry.IsChecked = true;
                entry.OrderDirection = position.Volume - groupVolume > 0
                    ? OrderDirections.Buy
                    : OrderDirections.Sell;
                entry.Volume = Math.Abs(position.Volume - groupVolume);

                // The index grows only for rows actually yielded, so ids stay consecutive.
                ++index;
                yield return entry;
            }
        }
    }
    #endregion
    #region without group
    public IEnumerable<TradeItemViewModel> GetSessionRanges()
    {
        IEnumerable<Portfolio> portfolios = _portfolios.Items;
        IEnumerable<Security> securities = _securityProvider.GetSecurities();

        DateTime now = DateTime.Now;
        var index = 0;
        foreach (Position position in _dataFeedConnector.Positions)
        {
            TradeItemViewModel entry = CreatePositionForIncorrectPosition2(position, now, index, portfolios,
                securities);
            // Every position is yielded, but zero-volume ones are left unchecked.
            entry.IsChecked = position.Volume != 0;

            ++index;
            yield return entry;
        }
    }
    #endregion
    /// <summary>
    /// Zero volume counts as Sell, because only a positive volume gives Buy. The volume is stored
    /// as an absolute value.
    /// </summary>
    private TradeItemViewModel CreatePositionForIncorrectPosition2(Position x, DateTime time, int index,
        IEnumerable<Portfolio> portfolios, IEnumerable<Security> securities)
    {
        var trade = new MyTrade
        {
            Security = x.Security,
            Portfolio = x.Portfolio,
            Time = time,
            OrderDirection = x.Volume > 0 ? OrderDirections.Buy : OrderDirections.Sell,
            Price = x.AveragePrice,
            Volume = Math.Abs(x.Volume),
            Id = FormatLabel(time, index),
            OrderId = FormatTooltip(time, index)
        };

        return new TradeItemViewModel(trade, portfolios, securities);
    }
}

/// <summary>
/// Holds an error code and an id, read through GetErrorCode and Id. No message is passed to the
/// base Exception.
/// </summary>
internal sealed class PositionFeedException : Exception
{
    private readonly string _errorCode;
    private readonly string _id;

    public PositionFeedException(string errorCode, string id)
    {
        _errorCode = errorCode;
        _id = id;
    }

    public string GetErrorCode()
    {
        return _errorCode;
    }

    public string Id => _id;
}
