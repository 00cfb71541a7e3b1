/*
 * Sends order and subscription traffic for a Whitebit connector. Placing and cancelling orders go
 * through REST calls, and any response carrying an error code becomes an HttpRequestException.
 * Subscriptions and authorization are sent as WebSocket requests on separate sockets. Subscribe
 * waits on the shared rateLimiter first, and trade requests carry the shared subscribedIds
 * collection. OnAuthenticate must get a WebSocket token before it sends "authorize" on
 * privateSocket.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Whitebit.Common;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.WsMessages;
using Utils.Common;

namespace BRARIVIA.Whitebit;

public partial class WhitebitConnector : AsyncConnector<string, string>
{
	/// <summary>
	/// Cancels by market code and order Id; a null Id is sent as an empty string, and extId is not
	/// used.
	/// </summary>
	protected override async Task OnCancelOrderAsync(Order order, long extId)
	{
		if (order.Security == null)
			throw new NullReferenceException($"Order security is null: {order}");

		var request = new CancelOrderRequest
		{
			Market = order.Security.Code,
			OrderId = order.Id ?? string.Empty
		};

		// ContinueWith yields a task whose result is the task from CancelOrderAsync; .Result
		// unwraps the outer task, and the inner one is awaited.
		var response = await Task.Delay(1).ContinueWith(_ => CancelOrderAsync(request)).Result;

		// A non-null Code marks a failed request; a null Code means success.
		if (response.Code != null)
		{
			var error = response.GetErrorString();
			throw new HttpRequestException($"Error occured requesting new order: {error}\n{order}");
		}
	}

	private async void Subscribe(Security security, SubscriptionType subscriptionType, bool subscribe)
	{
		var code = security.Code;
		await rateLimiter.WaitAsync(1);

		foreach (var type in subscriptionType.GetFlags())
		{
			// MarketDepth and BestQuotes both map to "depth", so when both flags are set
			// MarketDepth is skipped to send a single request. For example,
			// Trades|MarketDepth|BestQuotes with subscribe=true sends "trades_subscribe" and one
			// "depth_subscribe".
			if (type == SubscriptionType.MarketDepth && (subscriptionType & SubscriptionType.BestQuotes) == SubscriptionType.BestQuotes)
				continue;

			// Method is the base name plus a suffix, so Trades with subscribe=false gives
			// "trades_unsubscribe". Trade requests list every id in subscribedIds, not only this
			// security's code. A depth unsubscribe sends no parameters.
			var request = new WsRequest
			{
				Method = (type switch
				{
					SubscriptionType.None => throw new ArgumentOutOfRangeException("subscriptionType", type, "Subscription type is not specified"),
					SubscriptionType.Trades => "trades",
					SubscriptionType.MarketDepth or SubscriptionType.BestQuotes => "depth",
					_ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
				}) + (subscribe ? "_subscribe" : "_unsubscribe"),
				Parameters = type switch
				{
					SubscriptionType.None => throw new ArgumentOutOfRangeException("subscriptionType", type, "Subscription type is not specified"),
					SubscriptionType.Trades => subscribedIds.ToArray(),
					SubscriptionType.MarketDepth or SubscriptionType.BestQuotes => subscribe
						? new object[] { code, 50, "0", true }
						: Array.Empty<object>(),
					_ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
				}
			};

			// Trade requests go on ordersSocket; depth requests go on marketDataSocket.
			SendRequest(request, type == SubscriptionType.Trades ? ordersSocket : marketDataSocket);
		}
	}

	private async Task OnAuthenticate()
	{
		var wsToken = await GetWsTokenAsync("balanceSpot");
		// The two listed codes get fixed messages, and any other non-null code throws with the
		// server's message. Only a null code reaches the authorize request.
		switch (wsToken.Code)
		{
			case "-32043":
				throw new UnauthorizedAccessException("You do not have permission to the requested method.");
			case "-32110":
				throw new UnauthorizedAccessException("Request is not authorized.");
			case not null:
				throw new UnauthorizedAccessException($"Invalid reponse code: {wsToken.Message}");
		}

		SendRequest(new WsRequest(10000)
		{
			Method = "authorize",
			Parameters = new object[]
			{
				wsToken.Token,
				"public"
			}
		}, privateSocket);
	}

	public override async Task PlaceOrder(Order order)
	{
		// The order counts as margin unless the account id contains "Spot"; this is an ordinal,
		// case-sensitive match.
		var isMargin = !order.Portfolio.AccountID.Contains("Spot");
		await Task.Delay(1);

		// Each supported branch overwrites this default; unsupported types throw before the check
		// below.
		var result = new PlaceOrderResponse();
		switch (order.Type)
		{
			case OrderTypes.Market:
				var marketOrder = new PlaceMarketRequest(isMargin)
				{
					Market = order.Security.Code,
					Side = order.Direction == OrderDirections.Buy ? "buy" : "sell",
					Amount = order.QuantityToFill.ToString(CultureInfo.InvariantCulture),
					ClientId = $"ID-{order.ExtId}"
				};

				result = await PlaceOrderAsync(marketOrder);
				break;
			case OrderTypes.Limit:
				// PostOnly is read only when ExtendedOptions is set, and it must then be a
				// WhitebitLimitOrderFlags.
				var limitOrder = new PlaceLimitRequest(isMargin)
				{
					Market = order.Security.Code,
					Side = order.Direction == OrderDirections.Buy ? "buy" : "sell",
					Amount = order.QuantityToFill.ToString(CultureInfo.InvariantCulture),
					ClientOrderId = $"ID-{order.ExtId}",
					Price = order.Price.ToString(CultureInfo.InvariantCulture),
					PostOnly = order.ExtendedOptions != null && ((WhitebitLimitOrderFlags)order.ExtendedOptions).PostOnly
				};

				result = await PlaceOrderAsync(limitOrder);
				break;
			case OrderTypes.Stop:
				// For a buy stop, the quantity is converted from base into quote currency; a sell
				// keeps the base quantity.
				var amount = order.Direction == OrderDirections.Buy
					? OnConvertCurrency(order.Security, order.Security.BaseCurrency, order.Security.QuoteCurrency,
						order.QuantityToFill)
					: order.QuantityToFill;

				// On spot the amount is truncated down to a whole multiple of the tick size. For
				// example, 12.757 with a tick of 0.01 becomes 12.75. A margin amount is sent as it is.
				amount = isMargin ? amount : decimal.Truncate(amount / order.Security.TickSize) * order.Security.TickSize;
				var stopOrder = new PlaceStopOrderRequest(isMargin)
				{
					Market = order.Security.Code,
					Side = order.Direction == OrderDirections.Buy ? "buy" : "sell",
					Amount = amount.ToString(CultureInfo.InvariantCulture),
					ClientId = $"ID-{order.ExtId}",
					ActivationPrice = order.TriggerPrice.ToString(CultureInfo.InvariantCulture),
				};

				result = await PlaceOrderAsync(stopOrder);
				break;
			case OrderTypes.StopLimit:
				var stopLimitOrder = new PlaceStopLimitOrderRequest(isMargin)
				{
					Market = order.Security.Code,
					Side = order.Direction == OrderDirections.Buy ? "buy" : "sell",
					Amount = order.QuantityToFill.ToString(CultureInfo.InvariantCulture),
					ClientId = $"ID-{order.ExtId}",
					ActivationPrice = order.TriggerPrice.ToString(CultureInfo.InvariantCulture),
					Price = order.Price.ToString(CultureInfo.InvariantCulture)
				};

				result = await PlaceOrderAsync(stopLimitOrder);
				break;
			// MarketAmount, MarketToLimit and any other type are rejected.
			case OrderTypes.MarketAmount:
			case OrderTypes.MarketToLimit:
			default:
				throw new ArgumentOutOfRangeException();
		}

		// This is the same error convention as in cancellation: a non-null Code throws, with the
		// order appended to the message.
		if (result.Code != null)
		{
			var error = result.GetErrorString();
			throw new HttpRequestException($"Error occured requesting new order: {error}\n{order}");
		}
	}
}
