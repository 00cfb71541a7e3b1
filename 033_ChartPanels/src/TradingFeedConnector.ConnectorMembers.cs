/*
 * Acts as a composite data-feed connector that hands per-portfolio and per-security work to the
 * connectors stored in accountConnectors and connectorsBySecurity, and sends trades, order events
 * and position updates to trackers keyed by (account, security) in accountSecurityTrackers.
 * LoadPortfolios fills the portfolio list, creates trackers from the stored positions and replays
 * the stored trades into them. SyncPositions rebuilds flat positions from accountStates and
 * instrumentRecords, merges them into knownPositions and raises the added and changed events. The
 * lifecycle methods and market-data subscription methods have empty bodies, and the connection
 * events ignore every subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;
using Utils.Common.Logging;

internal sealed partial class TradingFeedConnector : BaseLoggerSource, IDataFeedSession, IDataFeedHost, IDataFeedConnector, ILoggerSource, IPortfolioSymbols, IFeedResolver, ISecurityResolver, IPortfolioLinker, ITradeHandler, IOrderProcessor, ISupportChangePosition
{
  #region IDataFeedConnector Support

  /// <summary>
  /// The add and remove accessors have no body and there is no backing delegate, so handlers
  /// attached through the interface are dropped and this class never calls them.
  /// </summary>
  event Action IDataFeedConnector.Connected
  {
    add { }
    remove { }
  }

  event Action IDataFeedConnector.Disconnected
  {
    add { }
    remove { }
  }

  event Action<Exception> IDataFeedConnector.Error
  {
    add { }
    remove { }
  }

  /// <summary>
  /// Returns at most one portfolio, the argument itself, and only when a connector is registered
  /// for its AccountID. A null portfolio or an unknown account gives an empty list, never null.
  /// </summary>
  public List<Portfolio> GetLinkedPortfolios(Portfolio portfolio)
  {
    var returnPortfolios = new List<Portfolio>();

    if (portfolio == null)
      return returnPortfolios;

    if (!accountConnectors.ContainsKey(portfolio.AccountID))
      return returnPortfolios;

    returnPortfolios.Add(portfolio);

    return returnPortfolios;
  }

  public IDataFeedConnector GetConnectorForPortfolio(Portfolio portfolio)
  {
    if (portfolio == null)
      return null;

    return accountConnectors.TryGetValue(portfolio.AccountID);
  }

  public IDataFeedConnector GetConnectorBySecurity(Security security)
  {
    if (security == null)
      return null;

    return connectorsBySecurity.TryGetValue(security);
  }

  public void ResetState()
  {

  }

  /// <summary>
  /// Adds the feed as a subscriber of the security, then binds the security on each tracker that
  /// has no flag yet and whose key has this SecurityId. Example: with unflagged trackers (A1,"X"),
  /// (A2,"X") and (A1,"Y"), binding "X" checks only the first two. Setting the flag stops a tracker
  /// from being bound again on a later call.
  /// </summary>
  public void BindSecurity(InstrumentFeed feed, Security security)
  {
    if (feed == null)
      throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805354772));

    if (security == null)
      throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805354979));

    GetSubscribersBySecurity().GetOrAdd(security).Add(feed);

    foreach (var connectorKeyPair in accountSecurityTrackers)
    {
      if (connectorKeyPair.Value.GetFlag())
        continue;

      if (connectorKeyPair.Key.Item2 != security.SecurityId)
        continue;

      // If no security is found for the tracker's portfolio, the tracker stays unflagged, so a
      // later BindSecurity call can still bind it.
      var foundSecurity = FindSecurityFromAccounts(connectorKeyPair.Value.GetPortfolio(), feed);
      if (foundSecurity == null)
        continue;

      connectorKeyPair.Value.SetFlag(true);
      connectorKeyPair.Value.GetPosition().Security = foundSecurity;
    }
  }

  public void Connect()
  {

  }

  public void Disconnect()
  {

  }

  public bool IsSupportedServerOCO
  {
    get { return true; }
  }

  public bool IsSupportedStopOrders
  {
    get { return true; }
  }

  public bool IsSupportedTradingFunctions
  {
    get { return true; }
  }

  public bool IsConnected
  {
    get { return true; }
  }

  public bool IsConnecting
  {
    get { return allowSimulation; }
  }

  public bool IsDisconnecting
  {
    get { return allowReconnect; }
  }

  public bool IsSupportedRussianMarket
  {
    get { return true; }
  }

  public bool IsSupportedAmericanFutures
  {
    get { return true; }
  }

  public bool IsSupportedAmericanStocks
  {
    get { return true; }
  }

  public bool IsSupportedCrypto
  {
    get { return true; }
  }

  public bool IsSupportedMaxOrderCalculation
  {
    get { return true; }
  }

  /// <summary>
  /// This property only reads and writes the isSynchronized field and starts no stream.
  /// </summary>
  public bool MarketDataStreamEnabled { get => isSynchronized; set => isSynchronized = value; }
  public void SubscribeToMarketData(Security security, SubscriptionType type)
  {

  }

  public void SubscribeToMarketData(IEnumerable<Security> securities, SubscriptionType type)
  {

  }

  public void UnsubscribeFromMarketData(IEnumerable<Security> securities, SubscriptionType type)
  {

  }

  public void SearchSecurities(SecurityFilter filter)
  {

  }

  /// <summary>
  /// Passes the call to the connector mapped to the security. If no connector is mapped, it returns
  /// an empty array instead of null.
  /// </summary>
  public IEnumerable<Portfolio> GetPortfolios(Security security)
  {
    return GetConnectorBySecurity(security)?.GetPortfolios(security) ?? Array.Empty<Portfolio>();
  }

  public IEnumerable<string> GetRoutes(Security security)
  {
    return GetConnectorBySecurity(security)?.GetRoutes(security) ?? Array.Empty<string>();
  }

  /// <summary>
  /// Searches under the orderBook lock and returns the first order whose ExtId matches, or null if
  /// none does.
  /// </summary>
  public Order TryGetOrder(long extId)
  {
    lock (orderBook)
    {
      return orderBook.FirstOrDefault(o => o.ExtId == extId);
    }
  }

  public void UnsubscribeFromMarketData(Security security, SubscriptionType type)
  {

  }

  #endregion

  public void LinkPortfolio(Portfolio portfolio)
  {
    lock (portfolios)
    {
      portfolios.Add(portfolio);
    }

    // The event fires after the lock is released, with a one-element array holding the new
    // portfolio.
    portfoliosAdded?.Invoke(new[] { portfolio });
  }

  public void OnTrade(MyTrade trade)
  {
    // The tracker key is the (AccountID, SecurityId) pair. A trade for an unknown pair is ignored,
    // and its order and position are not updated.
    var connectorKeyPair = accountSecurityTrackers.TryGetValue(new Tuple<string, string>(trade.AccountID, trade.SecurityId));
    if (connectorKeyPair == null)
      return;

    // The tracker processes the trade before anything is published, so the position sent on the
    // last line already includes this trade.
    connectorKeyPair.ProcessTrade(trade);

    UpdateOrders(new[] { trade.Order });
    ProcessTrades(new[] { trade }, null);
    UpdatePositionsCore(new[] { connectorKeyPair.GetPosition() }, null);
  }

  private void ProcessOrderCanceled(Order order)
  {
    // Every tracker that holds the order is visited, so one incoming order can update several
    // mapped orders.
    foreach (var connectorKeyPair in accountSecurityTrackers.Where(a => a.Value.ContainsOrder(order)))
    {
      var newOrder = connectorKeyPair.Value.GetMatchingOrder(order);
      if (newOrder != null)
      {
        UpdateOrder(newOrder);
      }
    }
  }

  private void ProcessOrderUpdate(Order order, string message, bool isRejected)
  {
    foreach (var connectorKeyPair in accountSecurityTrackers.Where(a => a.Value.ContainsOrder(order)))
    {
      var newOrder = connectorKeyPair.Value.GetMatchingOrder(order);
      if (newOrder != null)
      {
        if (isRejected)
          RejectOrder(message, newOrder);
        else
          CancelOrder2(message, newOrder);

      }
    }
  }

  /// <summary>
  /// ApplyTrade may return null. In that case the tracker publishes neither a trade nor a position.
  /// </summary>
  private void ProcessTrade(MyTrade myTrade)
  {
    foreach (var connectorKeyPair in accountSecurityTrackers.Where(a => a.Value.ContainsOrder(myTrade.Order)))
    {
      var newMyTrade = connectorKeyPair.Value.ApplyTrade(myTrade);
      if (newMyTrade != null)
      {
        ProcessTrades(new[] { newMyTrade }, null);
        UpdatePositionsCore(new[] { connectorKeyPair.Value.GetPosition() }, null);
      }
    }
  }

  private void ProcessPositionUpdate(Position balance)
  {
    // The key is a plain concatenation, the same format LoadPortfolios stores from group.AccountId
    // + SecurityId. For example, "A1" + "XYZ" gives "A1XYZ".
    var keyPair = balance.AccountID + balance.SecurityId;
    foreach (var connectorKeyPair in accountSecurityTrackers.Where(a => a.Value.GetAccountSecurityKeys().Contains(keyPair)))
    {
      var connector = connectorKeyPair.Value;
      connector.TrackPosition(balance);
      UpdatePositionsCore(new[] { connector.GetPosition() }, null);
    }
  }

  /// <summary>
  /// Throws on a null position. Returns false when the portfolio has no connector or its connector
  /// does not implement ISupportChangePosition.
  /// </summary>
  public bool CanSetPositionAveragePrice(Position position)
  {
    if (position == null)
      throw new ArgumentNullException(nameof(position));

    if (GetConnectorForPortfolio(position.Portfolio) is ISupportChangePosition supportChangePosition)
      return supportChangePosition.CanSetPositionAveragePrice(position);

    return false;
  }

  public void SetPositionAveragePrice(Position position, decimal averagePrice)
  {
    if (position == null)
      throw new ArgumentNullException(nameof(position));

    // When the connector does not support the change, the call does nothing and reports nothing.
    if (GetConnectorForPortfolio(position.Portfolio) is ISupportChangePosition supportChangePosition)
      supportChangePosition.SetPositionAveragePrice(position, averagePrice);

  }

  private void ReloadState()
  {
    connectorRegistry.StartAll();
    Disconnect3();
  }

  private Portfolio FindPortfolioForGroup(PortfolioGroup portfolioGroup)
  {
    // Returns the first portfolio whose Accounts contains the group, or null.
    return portfolios.FirstOrDefault(portfolio => portfolio.Accounts.Contains(portfolioGroup));
  }

  private string GetConnectorName(IDataFeedConnector connector)
  {
    return connectorNamer.GetDisplayName(connector);
  }

  private void SyncPositions()
  {
    var newPositions = new List<Position>();
    var addedPositions = new List<Position>();
    var changedPositions = new List<Position>();

    // Builds one position for each pair of account state and instrument record. For example, 2
    // accounts and 3 records give 6 positions.
    foreach (var p in accountStates)
    {
      lock (instrumentRecords)
      {
        foreach (var record in instrumentRecords)
        {
          var position = record.ComputeFlatPosition(p.Value.Positions.ToList());
          position.Portfolio = p.Value.GetPortfolio();
          newPositions.Add(position);
        }
      }
    }

    foreach (var position in newPositions)
    {
      lock (knownPositions)
      {
        // Positions are matched on AccountID and SecurityId alone.
        var oldPosition = knownPositions
            .FirstOrDefault(b => b.AccountID == position.AccountID
                                    && b.SecurityId == position.SecurityId);

        if (oldPosition == null)
        {
          knownPositions.Add(position);

          lock (positions)
          {
            positions.Add(position);
          }

          addedPositions.Add(position);
          continue;
        }

        // An existing position counts as changed only if Volume, UnrealizedPnL or AveragePrice
        // differ, so unchanged positions raise no event.
        if (position.Volume == oldPosition.Volume
            && position.UnrealizedPnL == oldPosition.UnrealizedPnL
            && position.AveragePrice == oldPosition.AveragePrice)
          continue;

        // The values are copied into the existing object, so the instance already held in
        // positions and by listeners stays the same.
        oldPosition.Volume = position.Volume;
        oldPosition.AveragePrice = position.AveragePrice;
        oldPosition.UnrealizedPnL = position.UnrealizedPnL;

        changedPositions.Add(oldPosition);
      }
    }

    // Each event is raised once per sync with the whole batch, and only when the batch is not
    // empty.
    if (addedPositions.Count != 0)
      positionsAdded?.Invoke(addedPositions);

    if (changedPositions.Count != 0)
      positionsChangedHandlers?.Invoke(changedPositions);
  }

  /// <summary>
  /// Creates one PositionTracker per AccountID on first request. It returns null for a null
  /// portfolio or when any exception occurs, which is logged at debug level.
  /// </summary>
  private PositionTracker GetOrCreateAccountState(Portfolio portfolio)
  {
    try
    {

      if (portfolio == null)
        return null;

      if (!accountStates.ContainsKey(portfolio.AccountID))
        accountStates.Add(portfolio.AccountID, new PositionTracker(portfolio));

      return accountStates[portfolio.AccountID];
    }
    catch (Exception e)
    {
      this.LogDebug(e.Message);
      return null;
    }
  }

  private void LoadPortfolios()
  {
    // Only portfolios with at least one account are kept. A null Accounts list counts as none,
    // because of the ?. and == true check.
    var loadedPortfolios = portfolioManager.Items
      .Where(portfolio => portfolio.Accounts?.Any() == true)
      .ToArray();

    lock (portfolios)
    {
      portfolios.AddRange(loadedPortfolios);
    }

    portfoliosAdded?.Invoke(loadedPortfolios);

    // All trades are fetched once and then filtered for each account and security pair below.
    var allTrades = orderBook2.GetAllTrades();

    foreach (var portfolio in loadedPortfolios)
    {
      var accountPositions = clock.GetPositionsByAccount(portfolio.AccountID);

      foreach (var position in accountPositions)
      {
        // The factory runs only when the key is missing. An existing tracker keeps its state and
        // still receives the keys and trades below.
        var tracker = accountSecurityTrackers.GetOrAdd(
            new Tuple<string, string>(position.AccountID, position.SecurityId),
            _ => new PositionTracker2(headlessMode, idGenerator, position));

        foreach (var group in portfolio.Accounts)
        {
          // Each account group of the portfolio adds a key, so ProcessPositionUpdate can find this
          // tracker from a balance under any of those accounts.
          tracker.GetAccountSecurityKeys().Add(group.AccountId + position.SecurityId);
        }

        var accountTrades = allTrades
          .Where(t => t.AccountID == position.AccountID && t.SecurityId == position.SecurityId)
          .ToArray();

        tracker.ProcessTrades(accountTrades);
      }

      // Publishes the positions of each portfolio after its trackers have replayed their trades.
      UpdatePositionsCore(accountPositions, null);
    }
  }
}
