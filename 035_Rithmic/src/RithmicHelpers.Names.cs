/*
 * Every helper is a one-line forward to an extension method or connector method of the same job,
 * so behaviour is changed in those methods, not here. The members fall into groups: connection
 * parameters, order parameters by order type, symbol and exchange translation in both directions,
 * state, type and direction parsing, time and price conversion, and depth building. Nothing here
 * holds state, so the calls can be made in any order.
 */
using System;
using System.Collections.Generic;

using BRARIVIA.Rithmic;
using com.omnesys.rapi;
using OBVENO.DataFeedsCore;

/// <summary>
/// The names the connector calls its helpers by; each is the helper of the same job in RithmicHelpers.cs.
/// </summary>
internal static partial class RithmicHelpers
{
	/// <summary>
	/// The connector builds the parameters itself; the server type, log folder and forceNewMap flag
	/// pass through unchanged.
	/// </summary>
	public static RithmicConnectionParams CreateParams(RithmicConnector connector, RithmicServerType server, string logFolderPath, bool forceNewMap)
		=> connector.CreateConnectionParams(server, logFolderPath, forceNewMap);

	/// <summary>
	/// Each order type has its own builder. All four take the order and the trade route it goes out
	/// on, and the caller picks the one that matches the order's type.
	/// </summary>
	public static LimitOrderParams CreateNew(Order order, string tradeRoute) => order.ToLimitOrderParams(tradeRoute);

	public static MarketOrderParams CreateMarket(Order order, string tradeRoute) => order.ToMarketOrderParams(tradeRoute);

	public static StopMarketOrderParams CreateStop(Order order, string tradeRoute) => order.ToStopMarketOrderParams(tradeRoute);

	public static StopLimitOrderParams CreateStopLimit(Order order, string tradeRoute) => order.ToStopLimitOrderParams(tradeRoute);

	/// <summary>
	/// The symbol goes out through the filter, while the exchange goes out via ToExchangeCode and
	/// comes back via FromExchangeCode, so the two exchange forms must be kept as inverses.
	/// </summary>
	public static string ConvertSymbol(SecurityFilter filter) => filter.ToRithmicSymbol();

	public static string ConvertExchange(string exchange) => exchange.ToExchangeCode();

	public static string GetExchange(string rithmicExchange) => rithmicExchange.FromExchangeCode();

	/// <summary>The security's code as the platform shows it.</summary>
	public static string GetContractCacheKey(string symbol, string exchange) => symbol.ToLocalSymbol(exchange);

	/// <summary>The security's id, "symbol@exchange", as ProcessRefDataMessage registers it.</summary>
	public static string GetSecurityCode(string symbol, string exchange) => symbol.ToSecurityCode(exchange);

	public static SymbolSpec GetSymbolSpec(Security security) => security.ToSymbolSpec();

	public static OrderStates GetOrderState(string status) => status.ToOrderState();

	public static OrderTypes GetOrderType(string orderType) => orderType.ToOrderType();

	public static OrderDirections GetTradeDirection(string buySellType) => buySellType.ToOrderDirection();

	public static DateTime? GetDateTime(string orderDuration) => orderDuration.ToExpiryDate();

	/// <summary>
	/// The time arrives in two parts, seconds and microseconds, and both are passed on to build one
	/// DateTime.
	/// </summary>
	public static DateTime GetTimeFromEpoch(int ssboe, int usecs) => ssboe.ToDateTime(usecs);

	public static decimal CorrectPrice(double price) => price.ToDecimal();

	/// <summary>
	/// Prices come either as a plain double or wrapped in Ignorable; both overloads end in a
	/// decimal.
	/// </summary>
	public static decimal CorrectPrice(Ignorable<double> price) => price.ToDecimal();

	public static MarketDepth ToDepth(AskInfo ask) => ask.ToMarketDepth();

	public static MarketDepth ToDepth(BidInfo bid) => bid.ToMarketDepth();

	/// <summary>
	/// The list, security, filter and converter pass through unchanged to ToMarketDepths.
	/// </summary>
	public static IEnumerable<MarketDepth> ApplyForEach<T>(IEnumerable<T> list, Security security, Func<T, bool> predicate, Func<T, MarketDepth> itemConverter)
		=> list.ToMarketDepths(security, predicate, itemConverter);
}

/// <summary>
/// The demo test rests on IsNotRithmic01 alone.
/// </summary>
internal static class RithmicServerTypeExtensions
{
	/// <summary>Only the Rithmic 01 servers trade live; the paper, test and firms' servers are demo.</summary>
	public static bool IsDemo(this RithmicServerType server) => server.IsNotRithmic01();

	/// <summary>
	/// Gives the same answer as IsDemo for every server.
	/// </summary>
	public static bool IsDemoAccount(this RithmicServerType server) => server.IsDemo();
}
