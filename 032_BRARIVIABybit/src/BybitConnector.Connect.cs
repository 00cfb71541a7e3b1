/*
 * Connects the Bybit connector and loads account state. OnConnect resets the error and status,
 * opens a session, loads symbols, opens three websockets in parallel and loads wallets. It then
 * marks the connection Working, subscribes two sockets to private streams and waits on background
 * refreshes. The order refresh walks the securities with a delay between each and stops once the
 * status leaves Working, so connectionStatus and connectionCancellation are shared between
 * OnConnect and that loop. Margin changes choose between a leverage-only call and a mode switch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Rebate;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRARIVIA.Bybit.Messages;
using BRARIVIA.Bybit.Models;
using BRARIVIA.Bybit.Panels;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Localization.Attributes;
using Utils.Common.Logging;
using Utils.Common.Network;
using Debug = System.Diagnostics.Debug;

namespace BRARIVIA.Bybit
{
	public partial class BybitConnector : AsyncConnector<string, string>, ILiquidationFeed, IRebateProvider
	{
		/// <summary>
		/// Follows the cursor of each page until a page is empty or has no cursor; for example,
		/// pages of 50, 50 and 20 orders with cursors A, B and null give 120 orders from three
		/// requests.
		/// </summary>
		private async Task<BybitOrder[]> FetchOrdersAsync(string secCode)
		{
			string next = null;
			var orders = new List<BybitOrder>();
			while (true)
			{
				var page = await RequestOrdersPageAsync(secCode, next).ConfigureAwait(false);
				if (page.Data == null || page.Data.Length == 0)
					break;
				orders.AddRange(page.Data);
				if (page.Cursor == null)
					break;
				next = page.Cursor;
			}
			return orders.ToArray();
		}
		protected override async void OnConnect()
		{
			ApplyEndpoints();
			lastError = null;
			domLength = DomLength;
			connectionStatus = BybitConnectionStatus.Connecting;
			HandleConnect();
			var websocketsTasks = new List<Task>();
			try
			{
				await this.SwitchToConnectorThreadAsync();
				// Refuses to connect while any of the three sockets is still open, so an earlier
				// session must be closed first.
				if (dataWebSocket.IsConnected || publicLinearSocket.IsConnected || privateLinearSocket.IsConnected)
					throw new InvalidOperationException("Can't connect as there are open websocket connection left");

				connectionCancellation?.Dispose();
				// A fresh token source for each connection; the order refresh loop uses its token
				// for the delay between securities.
				connectionCancellation = new CancellationTokenSource();
				await InitializeSessionAsync();
				await InitializeSessionAsync();
				RunHeartbeatAsync();
				SymbolInfo[] symbols = await RequestSymbolsAsync();
				ProcessSymbols(symbols);
				websocketsTasks.Add(ConnectSocketAsync(dataWebSocket, WebsocketUrl));
				websocketsTasks.Add(ConnectSocketAsync(publicLinearSocket, WebsocketUrlUsdtPublic));
				websocketsTasks.Add(ConnectSocketAsync(privateLinearSocket, WebsocketUrlUsdtPrivate));

				await Task.WhenAll(websocketsTasks);

				// Wallets are requested only after all three sockets have connected; a socket
				// failure goes to the catch before OnConnected runs.
				Dictionary<string, BybitWallet> wallets = await RequestWalletsAsync(null);
				ProcessWallets(wallets);
				OnConnected();
				connectionStatus = BybitConnectionStatus.Working;

				// Status is set to Working before these tasks start, because the order refresh
				// loop breaks as soon as it sees any other status.
				websocketsTasks.Add(RefreshInstrumentsAsync());
				websocketsTasks.Add(RefreshRiskLimitsAsync());
				websocketsTasks.Add(RequestApiKeyAsync());
				var websockets = new[] { dataWebSocket, privateLinearSocket };
				foreach (ObvenoWebSocket ws in websockets)
				{
					SendPayload(BybitWsSubscribe.Positions(true), ws);
					SendPayload(BybitWsSubscribe.Executions(true), ws);
					SendPayload(BybitWsSubscribe.Orders(true), ws);
					SendPayload(BybitWsSubscribe.StopOrders(true), ws);
					SendPayload(BybitWsSubscribe.Wallet(true), ws);
				}
				await Task.WhenAll(websocketsTasks);
			}
			catch (Exception err)
			{
				// Reading each task's Exception marks its fault as observed, so other failed tasks
				// do not surface later as unobserved exceptions.
				foreach (Task task in websocketsTasks)
				{
					_ = task?.Exception;
				}
				lastError = err;
				CloseConnectionsAsync(false);
				this.LogError("Connect failed", err, true);
			}
		}
		public async Task<BybitPositionInfo[]> RequestPositionStatusAsync()
		{
			var positions = await RequestPositionsAsync().ConfigureAwait(false);

			// Keeps only the values of the returned pairs.
			return positions.Select(p => p.Value).ToArray();
		}
		private async Task RefreshRiskLimitsAsync()
		{
			await Task.Yield();
			var updatesTasks = new List<Task>();
			try
			{
				foreach (Security sec in Securities)
				{
					updatesTasks.Add(FetchOrdersAsync(sec.Code).ContinueWith(HandleOrdersAsync));
					updatesTasks.Add(RequestStopOrdersAsync(sec.Code).ContinueWith(HandleOrdersAsync));
					// Waits 300 ms between securities in test mode and 150 ms otherwise; a
					// cancelled token throws here and the catch logs it.
					await Task.Delay(TestMode ? 300 : 150, connectionCancellation?.Token ?? CancellationToken.None);
					if (connectionStatus != BybitConnectionStatus.Working)
						break;
				}
			}
			catch (Exception e)
			{
				this.LogError("Failed to update orders", e, true);
				foreach (Task task in updatesTasks)
				{
					// Returning true for every inner exception marks the faults of already failed
					// tasks as observed.
					task.Exception?.Handle(_ => true);
				}
			}
		}
		private async Task ChangeMarginParametersAsync(Position position, decimal? leverage, bool? isolated)
		{
			// Missing arguments fall back to the position's current risk settings; if neither
			// gives a value, the method throws.
			bool? isIsolated = isolated ?? position.Risk?.IsIsolated;
			decimal? newLeverage = leverage ?? position.Risk?.Leverage;

			if (!newLeverage.HasValue)
			{
				var error = $"Failed to update position {position} as its leverage was null";
				this.LogError(error);

				throw new InvalidOperationException(error);
			}

			if (!isIsolated.HasValue)
			{
				var error = $"Failed to update position {position} as its isolarion was null";
				this.LogError(error);

				throw new InvalidOperationException(error);
			}
			try
			{
				// With an unchanged margin mode only the leverage is sent; otherwise the mode
				// switch gets the new leverage in both leverage arguments.
				if (position.Risk?.IsIsolated == isIsolated)
				{
					await ChangeLeverageAsync(position.Security.ConnectorId, newLeverage.Value);
				}
				else
				{
					await SwitchMarginModeAsync(position.Security.ConnectorId, isIsolated.Value, newLeverage.Value, newLeverage.Value);
				}
			}
			catch (BybitRestApiException e)
			{
				// REST errors reach callers wrapped as ExchangeException.
				throw new ExchangeException(e);
			}
		}
	}
}
