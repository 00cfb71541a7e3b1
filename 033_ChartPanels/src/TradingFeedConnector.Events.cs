/*
 * Exposes the connector's notifications and a few shared state flags to subscribers. The event
 * accessors forward to private delegate fields. The Add/Remove and Subscribe/Unsubscribe methods
 * update their delegate fields through a compare-and-swap retry loop, so concurrent subscribers do
 * not overwrite each other's changes. The state methods read or write shared flags, and
 * SetOrderPending raises connectedChanged only on a real change. ClosePositions2 and
 * SelectPortfolio edit shared collections under the portfolios lock and notify handlers after
 * releasing it, while HasPortfolio checks the connector that owns a portfolio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVENO.DataFeedsCore;
using BRARIVIA.Platform.Providers;
using Utils.Common.Logging;

internal sealed partial class TradingFeedConnector : BaseLoggerSource, IDataFeedSession, IDataFeedHost, IDataFeedConnector, ILoggerSource, IPortfolioSymbols, IFeedResolver, ISecurityResolver, IPortfolioLinker, ITradeHandler, IOrderProcessor, ISupportChangePosition
{
    /// <summary>
    /// Subscribers to OrdersCancelFailed are stored in the orderCanceled field, so whatever code
    /// invokes orderCanceled reaches them.
    /// </summary>
    public event Action<string, Order> OrdersCancelFailed
    {
        add => orderCanceled += value;
        remove => orderCanceled -= value;
    }

    public event Action<Order, Order, string> OrderModifyFailed
    {
        add => orderModifyFailed += value;
        remove => orderModifyFailed -= value;
    }

    /// <summary>
    /// Plain pass-through to dataPath with no validation, so null or empty values are stored
    /// exactly as given.
    /// </summary>
    public string DataPath 
    {
        get => dataPath;
        set => dataPath = value;
    }

    /// <summary>
    /// Reads the current delegate list, builds a combined one and publishes it only if the field
    /// still holds the list that was read. If another thread swapped the field in between,
    /// CompareExchange returns that newer list and the loop retries on it. Combining with a null
    /// field yields just value, so the first subscriber needs no special case.
    /// </summary>
    public void AddConnectorConnectedHandler(Action<IDataFeedConnector> value)
    {
        Action<IDataFeedConnector> snapshot;
        Action<IDataFeedConnector> current = this.connectorAddedHandlers;
        do
        {
            snapshot = current;
            Action<IDataFeedConnector> updated = (Action<IDataFeedConnector>)Delegate.Combine(snapshot, value);
            current = Interlocked.CompareExchange<Action<IDataFeedConnector>>(ref this.connectorAddedHandlers, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }
    
    /// <summary>
    /// Uses the same retry loop with Delegate.Remove, which drops the last matching occurrence.
    /// Removing a handler that was never added leaves the list unchanged, and removing the only
    /// handler leaves the field null.
    /// </summary>
    public void RemoveConnectorConnectedHandler(Action<IDataFeedConnector> value)
    {
        Action<IDataFeedConnector> snapshot;
        Action<IDataFeedConnector> current = this.connectorAddedHandlers;
        do
        {
            snapshot = current;
            Action<IDataFeedConnector> updated = (Action<IDataFeedConnector>)Delegate.Remove(snapshot, value);
            current = Interlocked.CompareExchange<Action<IDataFeedConnector>>(ref this.connectorAddedHandlers, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }
    
    /// <summary>
    /// Mirrors AddConnectorConnectedHandler for the connectorDisconnected field, with the same
    /// compare-and-swap retry.
    /// </summary>
    public void AddConnectorDisconnectedHandler(Action<IDataFeedConnector> value)
    {
        Action<IDataFeedConnector> snapshot;
        Action<IDataFeedConnector> current = this.connectorDisconnected;
        do
        {
            snapshot = current;
            Action<IDataFeedConnector> updated = (Action<IDataFeedConnector>)Delegate.Combine(snapshot, value);
            current = Interlocked.CompareExchange<Action<IDataFeedConnector>>(ref this.connectorDisconnected, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }
    
    public void RemoveConnectorDisconnectedHandler(Action<IDataFeedConnector> value)
    {
        Action<IDataFeedConnector> snapshot;
        Action<IDataFeedConnector> current = this.connectorDisconnected;
        do
        {
            snapshot = current;
            Action<IDataFeedConnector> updated = (Action<IDataFeedConnector>)Delegate.Remove(snapshot, value);
            current = Interlocked.CompareExchange<Action<IDataFeedConnector>>(ref this.connectorDisconnected, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }

    public event Action<Security> SecurityChanged
    {
        add => securityChanged += value;
        remove => securityChanged -= value;
    }

    /// <summary>
    /// Applies the same lock-free combine to connectorError, whose handlers receive the connector
    /// and a message string.
    /// </summary>
    public void AddConnectorErrorHandler(Action<IDataFeedConnector, string> value)
    {
        Action<IDataFeedConnector, string> snapshot;
        Action<IDataFeedConnector, string> current = this.connectorError;
        do
        {
            snapshot = current;
            Action<IDataFeedConnector, string> updated = (Action<IDataFeedConnector, string>)Delegate.Combine(snapshot, value);
            current = Interlocked.CompareExchange<Action<IDataFeedConnector, string>>(ref this.connectorError, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }

    public void RemoveConnectorErrorHandler(Action<IDataFeedConnector, string> value)
    {
        Action<IDataFeedConnector, string> snapshot;
        Action<IDataFeedConnector, string> current = this.connectorError;
        do
        {
            snapshot = current;
            Action<IDataFeedConnector, string> updated = (Action<IDataFeedConnector, string>)Delegate.Remove(snapshot, value);
            current = Interlocked.CompareExchange<Action<IDataFeedConnector, string>>(ref this.connectorError, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }

    /// <summary>
    /// Listeners are kept in connectionStateChanged, and this add/remove pair follows the
    /// compare-and-swap pattern above.
    /// </summary>
    public void AddConnectionStateListener(Action<TradingCoreConnectionState, string> value)
    {
        Action<TradingCoreConnectionState, string> snapshot;
        Action<TradingCoreConnectionState, string> current = this.connectionStateChanged;
        do
        {
            snapshot = current;
            Action<TradingCoreConnectionState, string> updated = (Action<TradingCoreConnectionState, string>)Delegate.Combine(snapshot, value);
            current = Interlocked.CompareExchange<Action<TradingCoreConnectionState, string>>(ref this.connectionStateChanged, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }

    public void RemoveConnectionStateListener(Action<TradingCoreConnectionState, string> value)
    {
        Action<TradingCoreConnectionState, string> snapshot;
        Action<TradingCoreConnectionState, string> current = this.connectionStateChanged;
        do
        {
            snapshot = current;
            Action<TradingCoreConnectionState, string> updated = (Action<TradingCoreConnectionState, string>)Delegate.Remove(snapshot, value);
            current = Interlocked.CompareExchange<Action<TradingCoreConnectionState, string>>(ref this.connectionStateChanged, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }

    public event Action<SecurityFilter, Exception, IEnumerable<Security>> SearchSecuritiesResult
    {
        add => searchSecuritiesResult += value;
        remove => searchSecuritiesResult -= value;
    }

    public event Action<Security, Exception> RegisterSecurityResult
    {
        add => registerSecurityResult += value;
        remove => registerSecurityResult -= value;
    }

    public event Action<News> NewNews
    {
        add => newNews += value;
        remove => newNews -= value;
    }

    public event Action<MarketDepth> BestBidAskUpdates
    {
        add => bestBidAsk += value;
        remove => bestBidAsk -= value;
    }

    public event Action<IEnumerable<MarketDepth>> MarketDepthsUpdate
    {
        add => marketDepthBatchHandlers += value;
        remove => marketDepthBatchHandlers -= value;
    }

    public event Action<IEnumerable<Trade>> NewTrades
    {
        add => newTrades += value;
        remove => newTrades -= value;
    }
    
    /// <summary>
    /// Adds to portfolioAddedHandlers with the same retry loop.
    /// </summary>
    public void SubscribePortfolios(Action<Portfolio> value)
    {
        Action<Portfolio> snapshot;
        Action<Portfolio> current = this.portfolioAddedHandlers;
        do
        {
            snapshot = current;
            Action<Portfolio> updated = (Action<Portfolio>)Delegate.Combine(snapshot, value);
            current = Interlocked.CompareExchange<Action<Portfolio>>(ref this.portfolioAddedHandlers, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }
    
    public void UnsubscribePortfolios(Action<Portfolio> value)
    {
        Action<Portfolio> snapshot;
        Action<Portfolio> current = this.portfolioAddedHandlers;
        do
        {
            snapshot = current;
            Action<Portfolio> updated = (Action<Portfolio>)Delegate.Remove(snapshot, value);
            current = Interlocked.CompareExchange<Action<Portfolio>>(ref this.portfolioAddedHandlers, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }
    
    /// <summary>
    /// Adds to portfolioRemovedHandlers, the list that SelectPortfolio invokes after taking a
    /// portfolio out of portfolios, so these subscribers hear about that removal.
    /// </summary>
    public void SubscribePortfolioUpdates(Action<Portfolio> value)
    {
        Action<Portfolio> snapshot;
        Action<Portfolio> current = this.portfolioRemovedHandlers;
        do
        {
            snapshot = current;
            Action<Portfolio> updated = (Action<Portfolio>)Delegate.Combine(snapshot, value);
            current = Interlocked.CompareExchange<Action<Portfolio>>(ref this.portfolioRemovedHandlers, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }
    
    public void UnsubscribePortfolioUpdates(Action<Portfolio> value)
    {
        Action<Portfolio> snapshot;
        Action<Portfolio> current = this.portfolioRemovedHandlers;
        do
        {
            snapshot = current;
            Action<Portfolio> updated = (Action<Portfolio>)Delegate.Remove(snapshot, value);
            current = Interlocked.CompareExchange<Action<Portfolio>>(ref this.portfolioRemovedHandlers, updated, snapshot);
        }
        while (!ReferenceEquals(snapshot, current));
    }

    /// <summary>
    /// Reports the isConnected flag that SetOrderPending writes.
    /// </summary>
    public bool IsOrderPending()
    {
        return isConnected;
    }

    /// <summary>
    /// The change is computed before the field is overwritten, so connectedChanged fires only on a
    /// transition. For example, false then true raises it once with true, and a second call with
    /// true raises nothing.
    /// </summary>
    public void SetOrderPending(bool value)
    {
        bool changed = value != isConnected;
        isConnected = value;
        if (!changed)
        {
            return;
        }
        connectedChanged?.Invoke(value);
    }

    /// <summary>
    /// Returns allDisconnected as stored; nothing in this part writes it.
    /// </summary>
    public bool CanConnect()
    {
        return allDisconnected;
    }

    /// <summary>
    /// HasActiveSession and SetAutoReconnect share the isLoggedIn field.
    /// </summary>
    public bool HasActiveSession()
    {
        return isLoggedIn;
    }

    public void SetAutoReconnect(bool value)
    {
        // Writes the flag without raising any notification, unlike SetOrderPending.
        isLoggedIn = value;
    }

    public bool HasTradingConnectors()
    {
        // Locking connectors keeps the enumeration from racing with other code that locks the same
        // list. Any returns false when the list is empty.
        lock (connectors)
        {
            return connectors.Any(DelegateCache.Instance.IsTradingSupported);
        }
    }

    /// <summary>
    /// A plain read of connectionState, taken without a lock.
    /// </summary>
    public TradingCoreConnectionState ConnectionState => connectionState;

    public void ClosePositions2(IEnumerable<Position> closedPositions)
    {
        // ToArray enumerates the input only once, so a lazy sequence is not re-run and handlers
        // receive exactly the items that were processed.
        Position[] positionsArray = closedPositions
            .ToArray();

        // Removals from positions are guarded by the portfolios lock, so other code that edits
        // positions must take that same lock.
        lock (portfolios)
        {
            foreach (Position pos in positionsArray)
            {
                positions.Remove(pos);
            }
        }
        
        // Handlers run after the lock is released, so the lock is not held while subscriber code
        // executes. With no subscribers nothing is raised.
        positionBatchHandlers?.Invoke(positionsArray);
    }

    public void SelectPortfolio(Portfolio portfolio)
    {
        lock (portfolios)
        {
            // The result of Remove is ignored, so the handlers below are invoked with this
            // portfolio even if it was not in the list.
            portfolios.Remove(portfolio);
        }

        portfolioRemovedHandlers?.Invoke(portfolio);
    }

    public bool HasPortfolio(Portfolio portfolio)
    {
        // A null portfolio throws here, before any connector lookup.
        if (portfolio == null)
            throw new ArgumentNullException(nameof(portfolio));
        
        // Returns true only when the owning connector implements ISupportResetPortfolio. A null
        // result from GetConnectorForPortfolio makes the is test false.
        return GetConnectorForPortfolio(portfolio) is ISupportResetPortfolio;
    }
}
