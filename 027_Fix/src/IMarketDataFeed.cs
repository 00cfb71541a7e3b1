/*
 * Contract for a market-data source: callers register handlers for depth and level-one updates,
 * then connect; RaiseMarketDataUpdate passes one price update in.
 */
using OBVENO.DataFeedsCore;

using System;
using System.Collections.Generic;

internal interface IMarketDataFeed
{
    void SubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler);

    void UnsubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler);

    void SubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler);

    void UnsubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler);

    void Connect();

    void Disconnect();

    /// <summary>
    /// isBuy is nullable, so an update may carry no side.
    /// </summary>
    void RaiseMarketDataUpdate(Security security, DateTime time, int sequence, decimal price, decimal volume, MarketDataType dataType, bool? isBuy, string tradeId);
}
