/*
 * Starts the connector's sockets and session, loads account state, then routes each socket message
 * to subscription, authentication or push handling. StartConnection runs its steps in a fixed
 * order on the connector thread and shares connectionStatus, lastException and subscribedIds with
 * the message handler. A startup failure, or an unsupported or unauthorized message, records the
 * exception and schedules a reconnect.
 */
namespace BRARIVIA.Whitebit
{
	using System;
	using System.Threading;

	using OBVENO.DataFeedsCore;

	using BRARIVIA.Whitebit.WsMessages;
	using BRARIVIA.Whitebit.WsMessages.Pushes;

	using Utils.Common.Logging;
	using Utils.Common.Network;

	using Task = System.Threading.Tasks.Task;

	public partial class WhitebitConnector : AsyncConnector<string, string>
	{
		private async void StartConnection()
		{
			lastException = null;
			connectionStatus = WhitebitConnectionStatus.Connecting;
			ConnectInternal();
			cancellationSource = new CancellationTokenSource();

			try
			{
				await SwitchToConnectorThreadAsync();
				await PrepareSessionAsync();

				subscribedIds.Clear();

				// Sockets are started only when the orders socket is neither connected nor
				// connecting, so a repeated start does not open them twice.
				if (!ordersSocket.IsConnected && !ordersSocket.IsConnecting)
				{
					await StartSocketAsync(ordersSocket);
					await StartSocketAsync(marketDataSocket);

					if (ApiSettings.Key != ResourceStrings.GetString(-1222491686))
						await StartSocketAsync(privateSocket);
				}

				// Authentication and account loading run only when the API key differs from this
				// resource string. Otherwise startup goes straight to Working.
				if (ApiSettings.Key != ResourceStrings.GetString(-1222491686))
				{
					await OnAuthenticate();

					var balances = await GetBalancesAsync(ResourceStrings.GetString(-1222491680));
					await UpdatePortfolioBalancesAsync(balances);

					var prices = await GetMarketPricesAsync();
					await UpdatePortfolioBalancesAsync(prices);

					await LoadInstrumentsAsync();
					await FetchOrdersAsync();
					await UpdateCollateralAsync(leverage);
					await ProcessPositionsAsync();

					RunReconnectLoop();
					await CloseSessionAsync();
					SendSubscriptionRequests();
				}

				// Reached only if no step threw. On failure, the status stays Connecting.
				connectionStatus = WhitebitConnectionStatus.Working;
				OnConnected();
			}
			catch (Exception e)
			{
				lastException = e;
				ScheduleReconnectAsync(false);
				LoggerHelper.LogError(this, ResourceStrings.GetString(-1222491763), e, true);
			}
		}

		private async Task ProcessPositionsAsync()
		{
			var positions = await GetOpenPositionsAsync();

			// Positions are fetched first. The switch makes ProcessPositionUpdate run on the
			// connector thread.
			await SwitchToConnectorThreadAsync();

			foreach (RestMessages.PositionInfo position in positions)
			{
				ProcessPositionUpdate(position);
			}
		}

		private async Task SubscribeAsync(Security security, SubscriptionType subscriptionType)
		{
			subscribedIds.Add(security.Code);
			UpdateSubscriptionAsync(security, subscriptionType, true);
		}

		private async void OnSocketMessage(ObvenoWebSocket socket, string message)
		{
			LogSocketDebug(socket, string.Concat(ResourceStrings.GetString(-1222488433), message));

			try
			{
				object msg = WhitebitExtensions.DeserializeMessage(message, jsonConverter);

				if (msg == null)
				{
					LogSocketWarning(socket, string.Concat(ResourceStrings.GetString(-1222488431), message));
					return;
				}

				if (msg is WsSubResult<SubResult> subResult)
				{
					HandleSubscriptionResult(socket, subResult);
				}
				else if (msg is WsSubResult<string> authResult)
				{
					// Only a reply with Id 0 completes a pending authentication, handing over the
					// socket. Clearing the source makes later Id 0 replies do nothing.
					if (authResult.Id == 0 && authTaskSource != null)
					{
						authTaskSource.SetResult(socket);
						authTaskSource = null;
					}
				}
				else if (msg is WsPush push)
				{
					await WsClientOnEvent(push);
				}
			}
			catch (NotSupportedException e)
			{
				connectionStatus = WhitebitConnectionStatus.Disconnecting;
				lastException = e;
				ScheduleReconnectAsync(false);
				LoggerHelper.LogError(this, ResourceStrings.GetString(-1222488505), e, true);
			}
			catch (UnauthorizedAccessException e)
			{
				connectionStatus = WhitebitConnectionStatus.Disconnecting;
				lastException = e;
				ScheduleReconnectAsync(false);
			}
			catch (Exception e)
			{
				LogSocketError(socket, ResourceStrings.GetString(-1222488465), e);
			}
		}
	}
}
