/*
 * Holds small helper classes, each keeping one or two captured values and exposing a predicate, a
 * factory or an event handler for the rest of TradingFeedConnector, plus one public method that
 * resets a portfolio through the connector that owns it. The filters compare portfolios by account
 * ID, and orders, portfolios and securities either by reference or by instrument name.
 * ConnectorEventRelay tags each event from one feed connector with that connector and passes it to
 * the outer connector. DelegateCache has static delegate fields and one shared instance whose
 * stateless predicates and selectors read connectors, portfolios and orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Utils.Common;
using Utils.Common.Logging;

using OBVENO.DataFeedsCore;
using OBVENO.Types;

internal sealed partial class TradingFeedConnector : BaseLoggerSource, IDataFeedSession, IDataFeedHost, IDataFeedConnector, ILoggerSource, IPortfolioSymbols, IFeedResolver, ISecurityResolver, IPortfolioLinker, ITradeHandler, IOrderProcessor, ISupportChangePosition
{
	/// <summary>
	/// A null portfolio throws before any connector lookup. The direct cast throws
	/// InvalidCastException if the resolved connector does not implement ISupportResetPortfolio.
	/// </summary>
	public async Task RefreshPortfolioAsync(Portfolio portfolio)
	{
		if (portfolio == null)
			throw new ArgumentNullException("portfolio");

		await ((ISupportResetPortfolio) GetConnectorForPortfolio(portfolio)).ResetPortfolio(portfolio);
	}

	private sealed partial class OrderMatchFilter
	{
		/// <summary>
		/// Casting both sides to object forces a reference comparison, so only the exact
		/// TargetOrder instance matches, even if Order defines its own equality.
		/// </summary>
		internal bool IsTargetOrder(Pair<Order, Order> pair)
			=> (object) pair.Second == (object) TargetOrder;
	}

	private sealed class PositionSubscriptionFactory
	{
		public Position TargetPosition;
		public PortfolioContext Context;

		/// <summary>
		/// The key is ignored, so each call builds a new tracker for TargetPosition using the
		/// owner's headless flag and ID generator.
		/// </summary>
		internal PositionTracker2 CreateSubscription(Tuple<string, string> key)
			=> new PositionTracker2(Context.Owner.headlessMode, Context.Owner.idGenerator, TargetPosition);

		/// <summary>
		/// Both the account ID and the security ID must match. A trade on the same security in
		/// another account is rejected.
		/// </summary>
		internal bool IsSameAccountTrade(MyTrade trade)
			=> trade.AccountID == Context.TargetPortfolio.AccountID && trade.SecurityId == TargetPosition.SecurityId;
	}

	private sealed class InstrumentSubscription
	{
		public TradingFeedConnector Connector;
		public HedgeFlattener Subscription;

		internal bool MatchesInstrument(HedgeFlattener other)
			=> other.Instrument == Subscription.Instrument;

		/// <summary>
		/// The tick list is ignored, so every batch of ticks re-checks triggered orders on this
		/// subscription's position book.
		/// </summary>
		internal void OnTicks(List<Tick> ticks)
			=> Connector.ActivateTriggeredOrders(Subscription.positionBook);

		/// <summary>
		/// Both arguments are ignored, so the refresh runs the same check as OnTicks.
		/// </summary>
		internal void OnRefresh(int first, int second)
			=> Connector.ActivateTriggeredOrders(Subscription.positionBook);
	}

	private sealed class AccountGroupFilter
	{
		public PortfolioGroup AccountGroup;

		internal bool MatchesAccountGroup(Portfolio portfolio)
			=> portfolio.AccountID == AccountGroup.AccountId;
	}

	private sealed class AccountGroupSelector
	{
		public PortfolioGroup AccountGroup;

		internal bool MatchesSelectedAccountGroup(Portfolio portfolio)
			=> portfolio.AccountID == AccountGroup.AccountId;
	}

	private sealed class PositionFilter
	{
		public Position TargetPosition;

		/// <summary>
		/// The instrument is compared with ==, but the portfolio is compared by reference, so a
		/// separate Portfolio object with equal data does not match.
		/// </summary>
		internal bool MatchesPosition(Position position)
			=> position.Security.Instrument == TargetPosition.Security.Instrument
			   && (object) position.Portfolio == (object) TargetPosition.Portfolio;
	}

	private sealed class AccountFilter
	{
		public PortfolioGroup AccountGroup;

		internal bool MatchesAccount(Portfolio portfolio)
			=> portfolio.AccountID == AccountGroup.AccountId;
	}

	private sealed class OcoGroupResult
	{
		public Pair<Order, Order> OrderPair;

		internal bool IsFirstOrder(Order order)
			=> (object) order == (object) OrderPair.First;
	}

	private sealed class SearchContext
	{
		public IDataFeedConnector Connector;
		public SearchRequest FilterHub;

		internal void OnSecuritiesLoaded(SecurityFilter filter, Exception error, IEnumerable<Security> securities)
		{
			// Results for a filter other than the request's current one are dropped, so a late
			// reply from an older search cannot overwrite a newer one.
			if ((object) FilterHub.Filter != (object) filter)
				return;

			// The sequence is materialized once because it is then counted, passed to handlers and
			// read again for its first item.
			Security[] loaded = securities as Security[] ?? securities.ToArray();

			// The error is passed on so callers can tell a failed load from an empty result.
			FilterHub.Owner.searchSecuritiesResult?.Invoke(FilterHub.Filter, error, loaded);

			// Only a successful search with exactly one hit subscribes automatically. One result
			// subscribes to all data types, while zero or three results only raise the result
			// event.
			if (error == null && loaded.Count() == 1)
				Connector.SubscribeToMarketData(loaded.First(), SubscriptionType.All);
		}
	}

	private sealed class SecurityOrderFilter
	{
		public Security Security;

		internal bool MatchesSecurityOrder(Order order)
		{
			// Only active stop-limit orders on this exact Security instance are considered.
			// Everything else returns false at once.
			if (order.State != OrderStates.Active || order.Type != OrderTypes.StopLimit || (object) order.Security != (object) Security)
				return false;

			// The order matches when its price lies outside the security's limits. With MinPrice
			// 90 and MaxPrice 110, a price of 115 or 85 matches, while 110 does not, because the
			// bounds themselves count as inside.
			return order.Price > Security.MaxPrice || order.Price < Security.MinPrice;
		}
	}

	private sealed class NamedOrderFilter
	{
		public SpreadSeries NamedItem;
		public Func<Order, bool> Predicate;

		/// <summary>
		/// Matches active orders whose security's instrument equals NamedItem.Name.
		/// </summary>
		internal bool MatchesNamedOrder(Order order)
			=> order.State == OrderStates.Active && order.Security.Instrument == NamedItem.Name;
	}

	private sealed class OrderSubscriptionFilter
	{
		public Order Order;

		/// <summary>
		/// The key is ignored. Any tracker that holds the captured order matches.
		/// </summary>
		internal bool MatchesOrderSubscription(KeyValuePair<Tuple<string, string>, PositionTracker2> pair)
			=> pair.Value.ContainsOrder(Order);
	}

	private sealed class SecondOrderSubscriptionFilter
	{
		public Order Order;

		internal bool MatchesSecondOrderSubscription(KeyValuePair<Tuple<string, string>, PositionTracker2> pair)
			=> pair.Value.ContainsOrder(Order);
	}

	private sealed class OtherSecurityFilter
	{
		public Security Security;
		public Func<KeyValuePair<IDataFeedConnector, Security>, bool> Predicate;

		/// <summary>
		/// Keeps pairs whose security is a different object from the captured one.
		/// </summary>
		internal bool IsOtherSecurity(KeyValuePair<IDataFeedConnector, Security> pair)
			=> (object) pair.Value != (object) Security;
	}

	private sealed class OrderModifyContext
	{
		public TradingFeedConnector Connector;
		public Order Order;

		/// <summary>
		/// The key is ignored, and the new tracker is built from the order's own portfolio and
		/// security.
		/// </summary>
		internal PositionTracker2 CreateOrderSubscription(Tuple<string, string> key)
			=> new PositionTracker2(Connector.headlessMode, Connector.idGenerator, Order.Portfolio, Order.Security);
	}

	[Serializable]
	private sealed class DelegateCache
	{
		public static Func<IDataFeedConnector, bool> IsTradingSupportedConnector;
		public static Func<Portfolio, bool> HasAccountsPortfolio;
		public static Func<IDataFeedConnector, bool> IsConnectedConnector;
		public static Func<Portfolio, string> AccountIdSelector;
		public static Func<IDataFeedConnector, bool> IsRussianMarketConnector;
		public static Func<IDataFeedConnector, bool> IsAmericanFuturesConnector;
		public static Func<IDataFeedConnector, bool> IsMarketDataStreamEnabledConnector;
		public static Func<KeyValuePair<IDataFeedConnector, Security>, IDataFeedConnector> ConnectorFromPair;
		public static Func<Portfolio, bool> IsUnlockedPortfolio;
		public static Func<IDataFeedConnector, bool> IsConnectorActive;
		public static Func<Order, bool> OrderStateFilter;
		public static Func<Order, Portfolio> OrderPortfolioSelector;
		public static Func<IDataFeedConnector, List<Security>> ConnectorSecuritiesSelector;
		public static Func<Portfolio, bool> HasAccountsPortfolioCheck;

		public static readonly DelegateCache Instance = new DelegateCache();

		internal bool IsTradingSupported(IDataFeedConnector connector)
			=> connector.IsSupportedTradingFunctions;

		internal bool HasAccounts(Portfolio portfolio)
			=> portfolio.Accounts.Count > 0;

		internal bool IsConnected2(IDataFeedConnector connector)
			=> connector.IsConnected;

		internal string GetAccountId(Portfolio portfolio)
			=> portfolio.AccountID;

		/// <summary>
		/// All three flags must be true: Russian market support, an active connection and an
		/// enabled market data stream.
		/// </summary>
		internal bool IsRussianMarketReady(IDataFeedConnector connector)
			=> connector.IsSupportedRussianMarket && connector.IsConnected && connector.MarketDataStreamEnabled;

		/// <summary>
		/// Works like the Russian market check, but requires American futures support.
		/// </summary>
		internal bool IsAmericanFuturesReady(IDataFeedConnector connector)
			=> connector.IsSupportedAmericanFutures && connector.IsConnected && connector.MarketDataStreamEnabled;

		internal bool IsConnectedOnly(IDataFeedConnector connector)
			=> connector.IsConnected;

		internal IDataFeedConnector GetConnector(KeyValuePair<IDataFeedConnector, Security> pair)
			=> pair.Key;

		/// <summary>
		/// The object cast makes this a plain reference null check that skips any overloaded
		/// operator.
		/// </summary>
		internal bool IsPortfolioPresent(Portfolio portfolio)
			=> (object) portfolio != null;

		internal bool IsConnectorPresent(IDataFeedConnector connector)
			=> (object) connector != null;

		/// <summary>
		/// An order counts when Status() returns anything other than its type's default value.
		/// </summary>
		internal bool HasStatus(Order order)
			=> order.Status() != default;

		internal Portfolio GetPortfolio(Order order)
			=> order.Portfolio;

		/// <summary>
		/// The connector argument is ignored. Each call returns a new empty list.
		/// </summary>
		internal List<Security> CreateSecurityList(IDataFeedConnector connector)
			=> new List<Security>();

		/// <summary>
		/// A portfolio passes only when it has at least one account and is not locked.
		/// </summary>
		internal bool IsUnlockedWithAccounts(Portfolio portfolio)
			=> portfolio.Accounts.Count > 0 && !portfolio.IsLocked;
	}

	private sealed class AccountGroupMatcher
	{
		public PortfolioGroup AccountGroup;

		internal bool IsInAccountGroup(Portfolio portfolio)
			=> portfolio.AccountID == AccountGroup.AccountId;
	}

	private sealed class TickHandler
	{
		public InstrumentFeed Instrument;
		public TradingFeedConnector Connector;

		internal void ForwardTicks(List<Tick> ticks)
			=> Connector.ProcessTicksForStopOrders(ticks, Instrument);
	}

	private sealed class ConnectorEventRelay
	{
		public TradingFeedConnector Connector;
		public IDataFeedConnector Connector2;

		/// <summary>
		/// Calls Disconnect3 first, then the added-connector handlers. After that, the connector is
		/// registered with every instrument feed that already exists.
		/// </summary>
		internal void OnConnect()
		{
			Connector.Disconnect3();
			Connector.connectorAddedHandlers?.Invoke(Connector2);

			foreach (InstrumentFeed feed in Connector.instrumentProvider.Instruments)
				feed.RegisterConnector(Connector2);
		}

		/// <summary>
		/// An exception from Disconnect3 or from a disconnect handler is logged at debug level and
		/// swallowed, so it never reaches the code that raised the event.
		/// </summary>
		internal void RaiseConnected()
		{
			try
			{
				Connector.Disconnect3();
				Connector.connectorDisconnected?.Invoke(Connector2);
			}
			catch (Exception error)
			{
				LoggerHelper.LogDebug(Connector, error.Message);
			}
		}

		internal void OnTradesLoaded(IEnumerable<MyTrade> trades)
			=> Connector.ProcessTrades(trades, Connector2);

		internal void OnPortfoliosLoaded(IEnumerable<Portfolio> portfolios)
			=> Connector.UpdatePortfolios(portfolios, Connector2);

		internal void OnPortfoliosUpdated(IEnumerable<Portfolio> portfolios)
			=> Connector.RaisePortfoliosRefreshed(portfolios, Connector2);

		internal void OnPositionsLoaded(IEnumerable<Position> positions)
			=> Connector.UpdatePositions(positions, Connector2);

		internal void OnPositionsUpdated(IEnumerable<Position> positions)
			=> Connector.UpdatePositionsCore(positions, Connector2);

		internal void OnSecuritiesUpdated(IEnumerable<Security> securities)
			=> Connector.RegisterSecurities(securities, Connector2);

		internal void OnNews(News news)
			=> Connector.newNews?.Invoke(news);

		internal void OnSecurityUpdated(Security security)
			=> Connector.CheckSecurityOrders(security, Connector2);

		internal void OnError(Exception error)
			=> Connector.connectorError?.Invoke(Connector2, error.Message);

		/// <summary>
		/// Forwards the updated portfolio to RemovePortfolio, together with the source connector.
		/// </summary>
		internal void OnPortfolioUpdated(Portfolio portfolio)
			=> Connector.RemovePortfolio(Connector2, portfolio);
	}

	private sealed class CancelOrdersHelper
	{
		public List<string> CancelOrderIds;
		public List<Order> Orders2;
		public TradingFeedConnector Connector;

		/// <summary>
		/// A new matcher is made for each order. The order matches if any ID in CancelOrderIds
		/// matches it, so an empty list always gives false.
		/// </summary>
		internal bool IsInCancelList(Order order)
		{
			OcoGroupMatcher matcher = new OcoGroupMatcher();
			matcher.TargetOrder = order;
			return CancelOrderIds.Any(matcher.MatchesOcoGroup);
		}

		internal void CancelOrders()
		{
			// Only orders still active are cancelled. Orders in any other state are skipped
			// silently.
			foreach (Order order in Orders2)
			{
				if (order.State != OrderStates.Active)
					continue;

				Connector.CancelOrder(order);
			}
		}
	}

	private sealed partial class SecurityHolder
	{
		public Security Security;
	}
}
