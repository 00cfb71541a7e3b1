/*
 * Turns exchange pushes into connector state and runs the connection sequence. Market pushes
 * update security tick sizes on the connector thread. Hedged rows also pass each security to
 * Subscribe. Trade reports become MyTrade objects scaled by the per-product values in _productIds.
 * REST wallet data fills the account portfolio. OnConnect builds the HTTP client, loads products,
 * fetches account data unless in demo mode, and opens the websockets; any failure is stored in
 * _connectionError and handed to HandleConnectionFailed.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Localization;
using BRARIVIA.Phemex.Common;
using BRARIVIA.Phemex.Messages.Common;
using BRARIVIA.Phemex.RestMessages;
using BRARIVIA.Phemex.WsMessages.Common;
using BRARIVIA.Phemex.WsMessages.Pushes;
using Utils.Common.Extensions;
using Utils.Common.Logging;
using Security = OBVENO.DataFeedsCore.Security;
using MyTrade = OBVENO.DataFeedsCore.MyTrade;

namespace BRARIVIA.Phemex
{
	public partial class PhemexConnector : AsyncConnector<string, string>
	{
		async Task HandleMarket24PushMessage(WsMarket24Push push)
		{
			var market24h = push.Market24h;
			var symbol = market24h.Symbol;
			// The push values are read first; the security update then runs on the connector
			// thread.
			await SwitchToConnectorThreadAsync();
			ProcessSecurity(symbol, security =>
				{
					// A null tick size in the push keeps the security's current tick size.
					security.TickSize = market24h.TickSize ?? security.TickSize;
				});
		}
		
		async Task HandleMarket24HedgedPushMessage(WsMarket24HedgedPush push)
		{
			// An empty data array returns before any thread switch.
			if (push.Data.Length == 0)
				return;

			await SwitchToConnectorThreadAsync();

			for (var i = 0; i < push.Data.Length; i++)
			{
				var row = push.Data[i];
				// The first cell of each row is cast to the symbol, which is used both for the
				// security and for the _productIds lookup.
				var symbol = (string)row[0];
				ProcessSecurity(symbol, security =>
				{
					// The tick size falls back to the security's current one when the
					// product has no tick size.
					security.TickSize = _productIds[symbol].tickSize ?? security.TickSize;
					Subscribe?.Invoke(security);
				});
			}
		}

		void HandleTradePush(ContractExecutionReport exec)
		{
			// Only reports whose status and type both equal "Trade" become trades.
			if (exec.ExecStatus != "Trade" || exec.ExecType != "Trade")
				return;

			var instrumentScales = _productIds[exec.Symbol];
			TaskHelper.RunSafe(() =>
			{
				var accountId = _userId;
				// Raw exchange integers are multiplied by the product scales. TransactTimeNs
				// counts nanoseconds since the Unix epoch, and dividing by 100 gives .NET ticks;
				// for example, 1,000,000,000 ns becomes 10,000,000 ticks, which is one second
				// after the epoch.
				var trade = new MyTrade
				{
					Portfolio = Portfolios.FirstOrDefault(x => x.AccountID == accountId),
					OrderDirection = exec.Side == "Buy" ? OrderDirections.Buy : OrderDirections.Sell,
					Price = exec.ExecPriceEp * instrumentScales.priceScale,
					SecurityId = exec.Symbol,
					Security = GetSecurity(exec.Symbol),
					Time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(exec.TransactTimeNs / 100),
					Comment = exec.Stat.ToString(),
					OrderId = exec.OrderId,
					OrderTransactionId = exec.CurrOrderSeqNum,
					Id = exec.ExecId,
					Volume = exec.ExecQty * instrumentScales.contractScale,
					Commission = exec.CumFeeRv * instrumentScales.quoteScale,
					UserInfo = exec.PosSide
				};

				// When no portfolio matches the account, one is created with zero balances in the
				// report's currency and attached to the trade.
				if (trade.Portfolio == null)
				{
					ProcessPortfolio(accountId, exec.Currency, portfolio =>
					{
						portfolio.Balance = 0;
						portfolio.BalanceAvailable = 0;
						portfolio.DepoName = exec.Currency;
						portfolio.Currency = ParseCurrency(exec.Currency);
						trade.Portfolio = portfolio;
					}, out _);
				}

				// While _queuedTrades exists, trades are held there instead of being processed at
				// once.
				if(_queuedTrades != null)
					_queuedTrades.Enqueue(trade);
				else
					ProcessTrade(trade);
			});
		}

		async Task HandleUserAccountPosition()
		{
			var restResponse = await GetTradeAccountWalletsAsync();
			// A response without data changes no portfolio and raises no events.
			if (restResponse.Data == null)
				return;

			await SwitchToConnectorThreadAsync();
			foreach (var perpSubaccount in restResponse.Data)
			{
				// Every wallet entry writes into the same portfolio keyed by _userId and
				// _currency, so with several entries the last one's values remain.
				ProcessPortfolio(_userId, _currency, portfolio =>
				{
					portfolio.DepoName = _currency;
					portfolio.Currency = ParseCurrency(_currency);
					portfolio.Balance = perpSubaccount.Balance;
					portfolio.OpenPnL = perpSubaccount.UnrealizedPnL;
					portfolio.ClosedPnL = perpSubaccount.RealizedPnL;
					portfolio.BlockedMargin = perpSubaccount.OrderCost;
				}, out _);
			}

			// These events are raised only after all entries are applied.
			OnPortfolioReceived();
			OnPositionsReceived();
			
			Subscribe?.Invoke(CreateFakeSecurity());
		}

		protected override async void OnConnect()
		{
			_connectionError = null;
			_connectionStatus = BRARIVIA.Phemex.Common.PhemexConnectionStatus.Connecting;
			var http = new HttpClient
			{
				Timeout = TimeSpan.FromSeconds(30),
			};
			http.BaseAddress = new Uri(UseTestnet ? _config.TestnetApiUrl : _config.ApiUrl);
			_httpClient = http;
			prepare_websocket();

			try
			{
				await LoadProductsAsync();
				await SwitchToConnectorThreadAsync();

				if (!IsDemo)
					await RequestAccountDataAsync();

				// Sockets are opened only when none are connected or connecting; otherwise the
				// existing ones are kept and the status still becomes Working.
				if (_publicSockets.All(ws => !ws.IsConnected && !ws.IsConnecting)
				    && !_privateSocket.IsConnected && !_privateSocket.IsConnecting)
				{
					// With no public sockets yet, CreateWsConnection creates them; otherwise each
					// existing one is reconnected in turn.
					if (_publicSockets.Count == 0)
					{
						await CreateWsConnection();
					}
					else
					{
						foreach (var websocket in _publicSockets)
							await ConnectWebsocketAsync(websocket);
					}

					if (!IsDemo)
					{
						await ConnectWebsocketAsync(_privateSocket);
						SendHearBeat();
					}
				}

				_connectionStatus = BRARIVIA.Phemex.Common.PhemexConnectionStatus.Working;
				OnConnected();
			}
			catch (HttpRequestException e)
			{
				_connectionError = e;
				// A Forbidden response waits one second without logging, while other HTTP errors
				// are logged; both pass the forbidden flag on.
				var forbidden = e.StatusCode == HttpStatusCode.Forbidden;
				if (forbidden)
					await Task.Delay(1000);
				else
					LoggerHelper.LogError(this, Locale.d(-679685830), e, true);
				HandleConnectionFailed(forbidden);
			}
			catch (Exception ex)
			{
				_connectionError = ex;
				HandleConnectionFailed(false);
				LoggerHelper.LogError(this, Locale.d(-679685830), ex, true);
			}
		}
	}
}
