using System;
using BRARIVIA.Bittrex.SignalR.Model;
using OBVENO.DataFeedsCore;

/// <summary>
/// The exchange's values in the platform's terms.
/// </summary>
internal static class BittrexExtensions
{
	/// <summary>
	/// The side of an order from its type ("LIMIT_BUY", "LIMIT_SELL").
	/// </summary>
	public static OrderDirections ToOrderDirection(this IOrderDetails order) =>
		order.OrderType != null && order.OrderType.ToUpperInvariant().Contains("BUY") ? OrderDirections.Buy : OrderDirections.Sell;

	/// <summary>
	/// A book level of the given side; a removed level has no volume.
	/// </summary>
	public static MarketDepth ToMarketDepth(this OrderBookEntry entry, MarketDataType type, DateTime time, Security security) =>
		new MarketDepth
		{
			Security = security,
			Type = type,
			Price = entry.Rate,
			Volume = entry.Type == OrderBookEntryTypes.Remove ? decimal.Zero : entry.Quantity,
			Time = time,
		};

	public static TradeDirection ToTradeDirection(this BRARIVIA.Bittrex.SignalR.Model.OrderTypes type) =>
		type == BRARIVIA.Bittrex.SignalR.Model.OrderTypes.Buy ? TradeDirection.Buy : TradeDirection.Sell;
}

/// <summary>
/// Helpers the part's SignalR transport calls.
/// </summary>
internal static class TaskExtensions
{
	public static System.Threading.Tasks.Task FromException(Exception exception) => System.Threading.Tasks.Task.FromException(exception);
}

internal static class ExceptionClassifier
{
	/// <summary>
	/// Whether the exception is a cancellation, alone or wrapped.
	/// </summary>
	public static bool IsCancellation(Exception exception) =>
		exception is OperationCanceledException
		|| exception is AggregateException aggregate && aggregate.Flatten().InnerExceptions.Count > 0 && aggregate.Flatten().InnerExceptions[0] is OperationCanceledException
		|| exception?.InnerException is OperationCanceledException;
}

/// <summary>
/// The hub connection's HTTP client: the SignalR client's own.
/// </summary>
internal sealed class SignalRHttpClient : Microsoft.AspNet.SignalR.Client.Http.DefaultHttpClient
{
}
