/*
 * Connects the FTX connector and keeps its account state current. OnConnect loads markets, futures
 * and funding rates over REST, opens the websocket, loads the account, balances, positions and
 * orders in turn, and then starts three refresh loops, each with its own cancellation token
 * source. WebsocketOnMessage turns each socket message into a typed response and routes it to a
 * processing method. Every REST call goes through SendRequestAsync, which waits on the public or
 * private limiter first. Each handler awaits SwitchToConnectorThreadAsync before it touches
 * connector state, so processing runs on the connector thread.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OBVENO.DataFeedsCore;
using Utils.Common.Network;
using BRARIVIA.Ftx.Messages;
using BRARIVIA.Ftx.Messages.RestMessages;
using Utils.Common.Logging;

namespace BRARIVIA.Ftx
{
	/// <summary>
	/// The rest of <see cref="FtxConnector"/> that BRARIVIA.Ftx.cs calls and no file held: the connection's course,
	/// the websocket's messages and the REST requests.
	/// </summary>
	public partial class FtxConnector
	{
		/// <summary>
		/// Period of the account refresh (balances and positions).
		/// </summary>
		private static readonly TimeSpan AccountRefreshPeriod = TimeSpan.FromSeconds(10);

		/// <summary>
		/// Loads markets, futures and funding rates, opens the websocket (login, orders and fills channels), then
		/// loads the account, balances, positions and orders, and starts the refresh tasks.
		/// </summary>
		protected override async void OnConnect()
		{
			base.OnConnect();

			// New token sources are made on every connect, before any request, so the loops
			// started at the end read tokens that belong to this connection.
			_accountRefreshTokenSource = new CancellationTokenSource();
			_stopOrdersRefreshTokenSource = new CancellationTokenSource();
			_leverageRefreshTokenSource = new CancellationTokenSource();

			try
			{
				ValidateApiSettings(ApiSettings);
				// Connecting is set only after validation passes; if validation throws, the catch
				// block still moves the status through Disconnecting to Offline.
				_connectionStatus = FtxConnectionStatus.Connecting;

				var markets = await SendRequestAsync<FtxMarketsResponse>(HttpMethod.Get, "markets", false);
				ProcessMarkets(markets.Markets);

				var futures = await SendRequestAsync<FtxFuturesResponse>(HttpMethod.Get, "futures", false);
				ProcessFuturesInfo(futures.Futures);

				var rates = await SendRequestAsync<FtxFundingRatesResponse>(HttpMethod.Get, "funding_rates", false);
				ProcessFundingRates(rates.Rates);

				await StartWebsocketConnection("private", true);
				// Everything after the socket opens runs on the connector thread.
				await SwitchToConnectorThreadAsync();

				var account = await SendGetAccountInfoAsync();
				// A failed account reply is not an error: leverage and initial margin rate keep
				// their earlier values and the connection goes on.
				if (account.Success)
				{
					_leverage = account.Info.Leverage;
					_initialMarginRate = account.Info.InitialMarginRequirement;
				}

				// These calls run one after another. An unsuccessful reply is only logged and does
				// not stop the connect; only a thrown exception reaches the catch block.
				await RequestWalletBalances();
				await RefreshPositionsRiskAsync();
				await RequestPositions();
				await RequestOrders();
				await RequestStopOrders();

				_connectionStatus = FtxConnectionStatus.Working;
				OnConnected();

				// The loops are started without awaiting. RunAccountRefreshAsync catches its own
				// exceptions.
				_ = RunAccountRefreshAsync();
				_ = RunStopOrdersRefreshAsync();
				_ = RunLeverageRefreshAsync();
			}
			catch (Exception ex)
			{
				// The thread is switched first so that logging, the socket stop and the status
				// changes all happen on the connector thread.
				await SwitchToConnectorThreadAsync();
				LoggerHelper.LogError(this, "Error happened while connecting", ex, true);
				_connectionStatus = FtxConnectionStatus.Disconnecting;
				_websocket.Stop();
				RaiseError(ex);
				_connectionStatus = FtxConnectionStatus.Offline;
				OnDisconnected(false);
			}
		}

		/// <summary>
		/// Handles one websocket message: pong, error or info, the subscription answers and the channels' data.
		/// </summary>
		private async void WebsocketOnMessage(ObvenoWebSocket websocket, string message)
		{
			await SwitchToConnectorThreadAsync();

			try
			{
				// Pongs are matched as a substring before any JSON parsing, so they cost no
				// deserialization and only refresh _lastPing.
				if (message.Contains("\"pong\""))
				{
					_lastPing = DateTime.UtcNow;
					return;
				}

				// _jsonConverter picks the concrete type. A type that no case matches is dropped
				// without a log.
				var response = JsonConvert.DeserializeObject<object>(message, _jsonConverter);

				switch (response)
				{
					case FtxWsError error:
						ProcessWebsocketError(error);
						break;
					case FtxTradesResponse trades:
						ProcessTrades(trades);
						// The last trade sets the last price. The length check is needed because
						// Last() throws on an empty array.
						if (trades.Data.Length > 0)
							ProcessLastPrice(trades.Data.Last(), trades.Market);
						break;
					case FtxDomResponse dom:
						ProcessDom(dom);
						break;
					case FtxBidAskResponse bidAsk:
						ProcessBidAsk(bidAsk.Market, bidAsk.Data);
						break;
					case FtxOrderResponse order:
						ProcessOrderStateResponse(order.Data, null);
						break;
					case FtxTradeResponse fill:
						ProcessMyTradeResponse(fill);
						break;
					// This case must stay last. Every data response derives from FtxWsResponse
					// through FtxSubscriptionsResponse, so placed earlier it would catch those
					// messages too.
					case FtxWsResponse answer:
						// The orders channel is subscribed after the login: its answer tells that the socket is in.
						if (answer.Type == "subscribed" && answer.Channel == "orders")
							_websocketConnectionSource?.TrySetResult(websocket);
						break;
				}
			}
			catch (Exception ex)
			{
				// The error is logged together with the raw message and not rethrown, so one bad
				// message does not stop the ones after it.
				LogWebsocketError(websocket, "Error happened while processing websocket message " + message, ex);
			}
		}

		private async Task RunAccountRefreshAsync()
		{
			try
			{
				while (!_accountRefreshTokenSource.Token.IsCancellationRequested)
				{
					// The first refresh comes only after a full 10-second period, because
					// OnConnect has just loaded the same data. Cancelling during the delay throws
					// TaskCanceledException, which is logged as info.
					await Task.Delay(AccountRefreshPeriod, _accountRefreshTokenSource.Token);
					await RequestWalletBalances();
					await RequestPositions();
				}
			}
			catch (TaskCanceledException ex)
			{
				LoggerHelper.LogInfo(this, "Account refresh stopped: {0}", ex.Message);
			}
			catch (Exception ex)
			{
				// Any other exception ends the loop for good. It is logged but not restarted here.
				LoggerHelper.LogError(this, "Error happened while refreshing account {0}", ex.Message);
			}
		}

		private async Task RequestWalletBalances()
		{
			var response = await SendRequestAsync<FtxWalletResponse>(HttpMethod.Get, "wallet/balances", true);
			await SwitchToConnectorThreadAsync();

			// A failed reply leaves the balances as they were and only logs the error.
			if (response.Success)
				ProcessWalletsBalances(response.Wallets);
			else
				LoggerHelper.LogError(this, "Error happened while getting balances {0}", response.Error);
		}

		private async Task RequestPositions()
		{
			var response = await SendRequestAsync<FtxPositionsResponse>(HttpMethod.Get, "positions", true);
			await SwitchToConnectorThreadAsync();

			if (!response.Success)
			{
				LoggerHelper.LogError(this, "Error happened while getting positions {0}", response.Error);
				return;
			}

			foreach (var position in response.Positions)
				ProcessPositionInformationResponse(position);
		}

		private async Task RequestOrders()
		{
			var response = await SendRequestAsync<FtxRestOrdersResponse>(HttpMethod.Get, "orders", true);
			await SwitchToConnectorThreadAsync();

			if (!response.Success)
			{
				LoggerHelper.LogError(this, "Error happened while getting orders {0}", response.Error);
				return;
			}

			foreach (var order in response.Orders)
				ProcessOrderStateResponse(order, null);
		}

		private async Task RequestStopOrders()
		{
			var response = await SendRequestAsync<FtxRestTriggerOrdersResponse>(HttpMethod.Get, "conditional_orders", true);
			await SwitchToConnectorThreadAsync();

			// The whole list of conditional orders goes to ProcessStopOrderBook at once, unlike
			// open orders, which are processed one by one.
			if (response.Success)
				ProcessStopOrderBook(response.Orders);
			else
				LoggerHelper.LogError(this, "Error happened while getting stop orders {0}", response.Error);
		}

		private Task<FtxAccountResponse> SendGetAccountInfoAsync()
		{
			return SendRequestAsync<FtxAccountResponse>(HttpMethod.Get, "account", true);
		}

		/// <remarks>retryUntilFilled and isLargeOrder are what the caller knows of the order; no limit here depends on them.</remarks>
		private Task<FtxPostOrderResponse> SendPostOrderAsync(string json, bool retryUntilFilled, bool isLargeOrder)
		{
			return SendRequestAsync<FtxPostOrderResponse>(HttpMethod.Post, "orders", true, json);
		}

		private Task<FtxPostTriggerOrderResponse> SendPostTriggerOrderAsync(string json, bool retryUntilFilled, bool isLargeOrder)
		{
			return SendRequestAsync<FtxPostTriggerOrderResponse>(HttpMethod.Post, "conditional_orders", true, json);
		}

		/// <param name="orderPath">The order's id with its leading slash.</param>
		private Task<FtxWebResponse> SendDeleteOrder(string orderPath, bool isStopOrder, bool retryUntilFilled, bool isLargeOrder)
		{
			// For example, orderPath "/123" gives "orders/123", or "conditional_orders/123" when
			// isStopOrder is true.
			return SendRequestAsync<FtxWebResponse>(HttpMethod.Delete, (isStopOrder ? "conditional_orders" : "orders") + orderPath, true);
		}

		/// <summary>
		/// Waits for the limiter of the request's kind (public or private), then sends it.
		/// </summary>
		private async Task<T> SendRequestAsync<T>(HttpMethod method, string methodName, bool isPrivate, string jsonContent = null)
		{
			// Every request waits under OperationType.Misc, whatever its method. For example, GET
			// "markets" uses _restLimiter, while POST "orders" uses _privateRestLimiter.
			await (isPrivate ? _privateRestLimiter : _restLimiter).WaitAsync(OperationType.Misc);
			return await SendMessageAsync<T>(method, methodName, isPrivate, jsonContent);
		}
	}
}
