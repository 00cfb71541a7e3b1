namespace BRARIVIA.Cqg;

using System.Collections.Generic;
using BRARIVIA.Cqg.Extensions;
using MarketData2;
using OBVENO.DataFeedsCore;
using Order = OBVENO.DataFeedsCore.Order;

/// <summary>
/// The conversions the connector calls, by the names it calls them: the part's <see cref="Adapter"/>
/// does each of them.
/// </summary>
internal static class ConnectorExtensions
{
    /// <summary>Runs the action on the message when the server sent it.</summary>
    public static void CheckAndProcess(this UserSession2.LogonResult message, Action<UserSession2.LogonResult> action) => message.IfNotNull(action);

    /// <inheritdoc cref="CheckAndProcess(UserSession2.LogonResult, Action{UserSession2.LogonResult})"/>
    public static void CheckAndProcess(this UserSession2.LoggedOff message, Action<UserSession2.LoggedOff> action) => message.IfNotNull(action);

    /// <inheritdoc cref="CheckAndProcess(UserSession2.LogonResult, Action{UserSession2.LogonResult})"/>
    public static void CheckAndProcess(this UserSession2.Ping message, Action<UserSession2.Ping> action) => message.IfNotNull(action);

    /// <summary>Runs the action on each message of the list.</summary>
    public static void CheckAndProcess<T>(this List<T> messages, Action<T> action) => messages.ForEach(action);

    public static decimal ToDecimal(this global::Cqg.Decimal value) => Adapter.ToDecimal(value);

    /// <summary>Code, exchange and kind of security of a contract title.</summary>
    public static Tuple<string, string, SecType> DeconstructTitle(this string title) => title.ToISTP();

    /// <summary>The currency of a contract or balance; none for a currency the platform does not know.</summary>
    public static Currencies? DeconstructCurrency(this string currency) =>
        currency.ToCurrencyType() is var value && value != Currencies.None ? value : null;

    /// <summary>The market data a subscription level delivers.</summary>
    public static SubscriptionType DeconstructLevel(this MarketDataSubscription.Level level) => level.ToSubscribeData();

    /// <summary>The subscription level that delivers the market data.</summary>
    public static MarketDataSubscription.Level DecomonsateLevel(this SubscriptionType types) => types.ToMarketDataSubscriptionLevel();

    public static OrderStates TransactionToOrderStates(this Order2.OrderStatus status) => status.ToOrderStates();

    /// <summary>The order as the server takes it.</summary>
    public static Order2.Order Record(this Order order, int accountId, uint contractId) => order.ToOrderParams(accountId, contractId);

    public static Order2.Order.Duration ToCompDuration(this Order order) => order.ToCqg();

    public static long ExpiryTime(this Order order) => order.ToOrderExpirationData();

    public static DateTime? ExpiryTime(this Order2.Order order) => order.ToOrderExpirationData();

    public static OrderTypes Type(this Order2.Order order) => order.ToOrderTypes();

    public static OrderDirections Direction(this Order2.Order order) => order.ToOrderDirections();

    /// <summary>The symbol the server resolves for the filter.</summary>
    public static string DecomposeFilter(this SecurityFilter filter) => filter.ToCqg();
}
