namespace BRARIVIA.Core.DataProvider;

using System;
using System.Collections.Generic;
using Candles;
using Models;
using Requests;
using Utils.Common.Logging;

/// <summary>
///     Represents the market data provider.
/// </summary>
public interface IHistoryMarketDataProvider : ILoggerSource, IDisposable
{
    /// <summary>
    ///     Occurs when new market data loading is started.
    /// </summary>
    event Action<MarketDataRequest> BeginData;

    /// <summary>
    ///     Occurs when new market data loading is completed.
    /// </summary>
    event Action<MarketDataRequest> EndData;

    /// <summary>
    ///     Occurs when progress value has been changed.
    /// </summary>
    event Action<MarketDataRequest, DateTime> ProgressChanged;

    /// <summary>
    ///     Occurs when big trades are arrived.
    /// </summary>
    event Action<MarketDataRequest, IEnumerable<BigTrade>> NewBigTrades;

    /// <summary>
    ///     Occurs when all prices are arrived.
    /// </summary>
    event Action<MarketDataRequest, VolumeCandle> NewAllPrices;

    /// <summary>
    ///     Occurs when new candles are arrived.
    /// </summary>
    event Action<MarketDataRequest, IEnumerable<VolumeCandle>> NewCandles;

    /// <summary>
    ///     Occurs when the last trade is arrived.
    /// </summary>
    event Action<MarketDataRequest, Trade> NewLastTrade;

    /// <summary>
    ///     Occurs when new order book(s) are receieved.
    /// </summary>
    event Action<MarketDataRequest, IEnumerable<MarketDepth>> NewMarketDepths;

    /// <summary>
    ///     Occurs when new trades are receieved.
    /// </summary>
    event Action<MarketDataRequest, IEnumerable<Trade>> NewTrades;

    /// <summary>
    ///     Request market data.
    /// </summary>
    /// <param name="request">Market data request.</param>
    void RequestMarketData(MarketDataRequest request);
}
