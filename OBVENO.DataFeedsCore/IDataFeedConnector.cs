/*
 * Most requests here return nothing, so their outcomes can only reach the caller through the
 * events declared alongside them, several of which carry whole batches as sequences. The
 * connection state is read through IsConnected, IsConnecting and IsDisconnecting. The collection
 * properties expose the securities, portfolios, positions, orders and fills the connector holds.
 * The IsSupported flags describe what a given connector offers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utils.Common.Logging;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// What the platform asks of a connection to an exchange or broker: connection, securities,
    /// market data, orders, portfolios and positions, and the events it reports them with.
    /// </summary>
    public interface IDataFeedConnector : ILoggerSource
    {
        event Action Connected;

        event Action Disconnected;

        event Action<Exception> Error;

        /// <summary>
        /// Carries the filter together with an exception and a sequence of securities, so a handler
        /// can match a result to the SearchSecurities call that caused it.
        /// </summary>
        event Action<SecurityFilter, Exception, IEnumerable<Security>> SearchSecuritiesResult;

        event Action<Security, Exception> RegisterSecurityResult;

        event Action<IEnumerable<Security>> NewSecurities;

        event Action<Security> SecurityChanged;

        event Action<News> NewNews;

        event Action<MarketDepth> BestBidAskUpdates;

        event Action<IEnumerable<MarketDepth>> MarketDepthsUpdate;

        event Action<IEnumerable<Trade>> NewTrades;

        event Action<IEnumerable<Order>> NewOrders;

        event Action<Order> OrderChanged;

        event Action<string, Order> OrdersRegisterFailed;

        event Action<string, Order> OrdersCancelFailed;

        event Action<Order, Order, string> OrderModifyFailed;

        event Action<IEnumerable<MyTrade>> NewMyTrades;

        event Action<IEnumerable<Portfolio>> NewPortfolios;

        event Action<IEnumerable<Portfolio>> PortfoliosChanged;

        event Action<IEnumerable<Position>> NewPositions;

        event Action<IEnumerable<Position>> PositionsChanged;

        bool IsConnected { get; }

        /// <summary>
        /// Both transitional states sit beside IsConnected, so a caller can tell a connection in
        /// progress from one that is up or down.
        /// </summary>
        bool IsConnecting { get; }

        bool IsDisconnecting { get; }

        bool IsSupportedServerOCO { get; }

        bool IsSupportedStopOrders { get; }

        bool IsSupportedTradingFunctions { get; }

        bool IsSupportedRussianMarket { get; }

        bool IsSupportedAmericanFutures { get; }

        bool IsSupportedAmericanStocks { get; }

        bool IsSupportedCrypto { get; }

        bool IsSupportedMaxOrderCalculation { get; }

        /// <summary>When false, market data is not passed on to the platform.</summary>
        bool MarketDataStreamEnabled { get; set; }

        string DataPath { get; set; }

        IEnumerable<Security> Securities { get; }

        IEnumerable<Portfolio> Portfolios { get; }

        IEnumerable<Position> Positions { get; }

        IEnumerable<Order> Orders { get; }

        IEnumerable<MyTrade> MyTrades { get; }

        void Connect();

        void Disconnect();

        void SearchSecurities(SecurityFilter filter);

        /// <summary>
        /// SubscriptionType can combine several kinds of data; Extensions.GetFlags splits such a
        /// value into its single-bit kinds.
        /// </summary>
        void SubscribeToMarketData(Security security, SubscriptionType subscriptionTypes);

        /// <summary>
        /// A batch counterpart of the single-security overload, taking the same combined
        /// subscription types.
        /// </summary>
        void SubscribeToMarketData(IEnumerable<Security> securities, SubscriptionType subscriptionTypes);

        void UnsubscribeFromMarketData(Security security, SubscriptionType subscriptionTypes);

        void UnsubscribeFromMarketData(IEnumerable<Security> securities, SubscriptionType subscriptionTypes);

        void RegisterOrder(Order order);

        void RegisterOrders(IEnumerable<Order> orders);

        void CancelOrder(Order order);

        void ModifyOrder(Order order, Order neworder);

        Order TryGetOrder(long extId);

        void ClosePosition(Position position);

        void ClosePositions(Portfolio portfolio);

        IEnumerable<Portfolio> GetPortfolios(Security security);

        IEnumerable<string> GetRoutes(Security security);

        ISecurityTradingOptions GetSecurityTradingOptions(Security security);

        /// <summary>
        /// Since detailing is an out parameter, every implementation must assign it, even when
        /// giveDetailing is false.
        /// </summary>
        decimal? CalcOrderCost(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice, decimal volume, out object detailing, bool giveDetailing = false);

        /// <summary>
        /// A nullable result, so an implementation can return no volume instead of a number.
        /// </summary>
        decimal? CalcMaxOrderVolume(OrderTypes orderType, Position position, OrderDirections direction, decimal? limitPrice);

        /// <summary>
        /// Unlike the other calculations, this returns a plain decimal, and limitPrice is optional.
        /// </summary>
        decimal ConvertCurrency(Security security, string currencyFrom, string currencyTo, decimal volume, decimal? limitPrice = default);

        decimal? CalcLiquidationPrice(Position position, decimal margin);

        (decimal? min, decimal? max) CalcIsolatedMarginChangeRange(Position position);

        /// <summary>
        /// Both isolated and leverage are optional and default to null.
        /// </summary>
        Task ChangeMarginParametersAsync(Position position, bool? isolated = default, decimal? leverage = default);

        Task ChangeIsolatedMarginAsync(Position position, decimal value);
    }
}
