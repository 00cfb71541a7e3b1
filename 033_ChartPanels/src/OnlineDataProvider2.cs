/*
 * Implements the online data and fixed-profile interfaces without doing any work. Events are
 * declared but never raised within the class, and requests, subscriptions, redraws and alerts
 * return at once. The calendar checks report false, and the depth snapshot is empty. The
 * cumulative DOM totals read readonly fields that are never assigned, so they stay at zero.
 */
using OBVENO.Indicators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

internal sealed class OnlineDataProvider2 : IOnlineDataProvider, IKnowFixedProfiles
{
    public event Action<IndicatorCandle, FixedProfilePeriods> FixedProfileReceived;

    public event Action<IndicatorCandle, IndicatorCandle, FixedProfilePeriods> FixedProfileBothCandlesReceived;

    /// <summary>
    /// Raises neither fixed-profile event, so nothing the request asks for is delivered from this
    /// class.
    /// </summary>
    public void GetFixedProfile(FixedProfileRequest request)
    {
    }

    public event Action<IEnumerable<MarketDataArg>> NewTrades;

    public event Action<MarketDataArg> BestBidAskChanged;

    public event Action<IEnumerable<MarketDataArg>> MarketDepthsChanged;

    public event Action<CumulativeTrade> NewCumulativeTrade;

    public event Action<CumulativeTrade> UpdateCumulativeTrade;

    public event Action<CumulativeTradesRequest, IEnumerable<CumulativeTrade>> HistoricalCumulativeTrades;

    public decimal CumulativeDomAsks
    {
        get => _cumulativeDomAsks;
    }

    public decimal CumulativeDomBids
    {
        get => _cumulativeDomBids;
    }

    public void Subscribe()
    {
    }

    public void Unsubscribe()
    {
    }

    public void RedrawChart(RedrawArg arg)
    {
    }

    /// <summary>
    /// Always false, so callers never see a session boundary from this class; the week and month
    /// checks below behave the same way.
    /// </summary>
    public bool IsNewSession(DateTime current, DateTime last)
    {
        return false;
    }

    public bool IsNewWeek(DateTime current, DateTime last)
    {
        return false;
    }

    public bool IsNewMonth(DateTime current, DateTime last)
    {
        return false;
    }

    public void AddAlert(string alertName, string instrument, string caption, Color background, Color foreground)
    {
    }

    public void RequestCumulativeTrades(CumulativeTradesRequest request)
    {
    }

    /// <summary>
    /// Returns an empty sequence rather than null, so callers can enumerate it without a null
    /// check.
    /// </summary>
    public IEnumerable<MarketDataArg> GetMarketDepthSnapshot()
    {
        return Enumerable.Empty<MarketDataArg>();
    }

    private readonly decimal _cumulativeDomAsks;

    private readonly decimal _cumulativeDomBids;
}
