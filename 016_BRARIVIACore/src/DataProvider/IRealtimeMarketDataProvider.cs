namespace BRARIVIA.Core.DataProvider;

using System;
using Candles;
using Models;
using Requests;
using Utils.Common.Logging;

/// <summary>
/// Adds live single-item events on top of the history provider's batch events.
/// </summary>
public interface IRealtimeMarketDataProvider : IHistoryMarketDataProvider, ILoggerSource, IDisposable
{
    /// <summary>
    ///     Occurs when new big trade is arrived.
    /// </summary>
    event Action<MarketDataRequest, BigTrade> NewBigTrade;

    /// <summary>
    ///     Occurs when a candle has been created.
    /// </summary>
    event Action<MarketDataRequest, Candle> NewCandle;

    /// <summary>
    ///     Occurs when a candle has been changed.
    /// </summary>
    event Action<MarketDataRequest, Candle> ChangedCandle;
}
