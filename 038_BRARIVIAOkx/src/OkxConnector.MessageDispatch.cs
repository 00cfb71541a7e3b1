/*
 * Routes incoming OKX websocket messages to the connector's handlers, subscribes the private
 * account, position and order channels, sends keep-alive pings and opens public sockets.
 * OnWsMessage turns each text frame into a typed message through _okxConverter and switches on its
 * type. Login replies complete the pending task stored for that socket in _loginTasks. Data pushes
 * first drop empty batches, then move to the connector thread before their handlers run. The
 * public and private request limiters pace the subscription, connection and ping sends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Okx.RestMessages;
using BRARIVIA.Okx.WsMessages;
using BRARIVIA.Okx.WsMessages.Pushes;
using Utils.Common;
using Utils.Common.Exceptions;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.Okx
{
	public partial class OkxConnector : AsyncConnector<string, string>
	{
		#region Private

		private async void OnWsMessage(ObvenoWebSocket socket, string json)
		{
			LogCommand(socket, "Message: {0}", new object[] { json });

			// Replies to the plain "ping" frames sent by WaitWsRequestsAsync arrive as bare "pong"
			// text, which is not JSON, so they are skipped before deserialization.
			if (json == "pong")
				return;

			object msg;            
			try
			{				
				msg = JsonConvert.DeserializeObject<object>(json, _okxConverter);
				if (json == null)
				{
					LogWarn(socket, "null");
					return;
				}
			}
			catch (Exception ex)
			{
				LogError(socket, "Deserialization error", ex);
				return;
			}

			switch (msg)
			{
				case WsInfoResponse infoResponse:
					if (infoResponse.Event == "login")
					{
						// TryRemove lets each pending login task complete only once. A login reply
						// for a socket with no pending task is ignored. Code "0" completes the
						// task with the socket; any other code faults it with the server message.
						if (_loginTasks.TryRemove(socket, out var loginTask))
						{
							if (infoResponse.Code == "0")
								loginTask.SetResult(socket);
							else
								loginTask.SetException(new WebException("Login failed: " + infoResponse.Message));
						}
					}
					else if (infoResponse.Event == "error")
					{
						MessageSerializer(socket, infoResponse);
					}
					break;
				case WsInfoEventResponse _:
					break;
				case WsTickPush tick:
					// Handlers run on the connector thread. Empty-batch checks in the cases below
					// come before this switch, so empty pushes skip the thread hop.
					await SwitchToConnectorThreadAsync();
					OnTickPush(tick);
					break;
				case WsOiPush oi:
					await SwitchToConnectorThreadAsync();
					OnOiPush(oi.Oi);
					break;
				case WsBestPush best:
					if (best.Tickers.Length == 0)
						break;
					await SwitchToConnectorThreadAsync();
					// Only the newest ticker in a batch is applied: with three tickers, only
					// Tickers[2] reaches OnBestPush.
					OnBestPush(best.Info.InstId, best.Tickers.Last());
					break;
				case WsMarkPricePush markPrice:
					if (markPrice.Data.Length == 0)
						break;
					var data = markPrice.Data;
					await SwitchToConnectorThreadAsync();
					foreach (var item in data)
					{
						this.ProcessSecurity(item.InstId, s => s.MarkPrice = item.MarkPx.StrToDecimal());
					}
					break;
				case WsDomPush dom:
					await SwitchToConnectorThreadAsync();
					OnDomPush(dom);
					break;
				case WsBalancePush balance:
					if (balance.Balance.Length == 0)
						break;
					// Only the details of the first balance entry are applied.
					var details = balance.Balance[0].Details;
					if (details.Length == 0)
						break;
					await SwitchToConnectorThreadAsync();
					foreach (var b in details)
						ApplyBalance(b);
					break;
				case WsPositionPush position:
					if (position.Positions.Length == 0)
						break;

					// The first push for which CheckDuplciatePositions returns true sets
					// Disconnecting and calls Disconnect under _disconnectionLocker, then still
					// processes its positions. Later such pushes see Disconnecting and break
					// without processing.
					if (CheckDuplciatePositions(position.Positions))
					{
						if (_connectionStatus == OkxConnectionStatus.Disconnecting)
						{
							break;
						}

						_connectionStatus = OkxConnectionStatus.Disconnecting;

						this.LogError("Mode off");

						lock (_disconnectionLocker)
							Disconnect();
					}

					await SwitchToConnectorThreadAsync();
					foreach (var p in position.Positions)
						OnPositionPush(p);
					break;
				case WsOrderPush order:
					if (order.Orders.Length == 0)
						break;
					await SwitchToConnectorThreadAsync();
					foreach (var o in order.Orders)
					{
						// Orders whose InstType is SPOT, FUTURES or empty are skipped. An order
						// with a non-empty TradeId is reported as an own trade before its order
						// update.
						switch (o.InstType)
						{
							case "SPOT":
							case "FUTURES":
							case "":
								continue;
						}

						if (!string.IsNullOrEmpty(o.TradeId))
							OnMyTradePush(o);

						OnOrderPush(o);
					}
					break;
				case WsStopOrderPush algoOrder:
					if (algoOrder.Orders.Length == 0)
						break;
					await SwitchToConnectorThreadAsync();
					foreach (var o in algoOrder.Orders)
					{                            
						switch (o.InstType)
						{
							case "SPOT":
							case "FUTURES":
							case "":
								continue;
						}

						OnOrderPush(o);
					}
					break;
				default:
					LogError(socket, "Unhandled message type: " + msg.GetType().Name, null);
					throw new TypeLoadException("Unhandled message type");
			}
		}

		private async Task SubscribePrivateAsync()
		{
			var sub = new WsSubscriptionRequest
			{
				Operation = "subscribe",
				Args = new List<IWsRequest>
				{
					new WsPrivateSubscription
					{
						Channel = "account"
					},

					new WsPrivateSubscription
					{
						Channel = "positions",
						InstType = "ANY"
					},

					new WsPrivateSubscription
					{
						Channel = "orders",
						InstType = "SWAP"
					},

					new WsPrivateSubscription
					{
						Channel = "orders-algo",
						InstType = "SWAP"
					},
				}
			};

			// Each send waits for one slot from the private limiter.
			await _privateRequestLimiter.WaitAsync(1);
			SendMessage(sub, _privateWebsocket);
		}

		#endregion

		private async void WaitWsRequestsAsync()
		{
			// Each connected public socket waits on WaitWsRequestAsync(true) before it gets its
			// ping.
			var sockets = _websockets.Cache;
			foreach (var item in sockets)            
			{
				if (item.IsConnected)
				{						
					await item.WaitWsRequestAsync(true);
					SendMessage("ping", item);
				}
			}
            
			// The private socket is pinged only while the connector is not disconnecting. Its
			// limiter gets FillQueue(1) here rather than an awaited slot.
			if (!IsDisconnecting && _privateWebsocket.IsConnected)
			{
				_privateRequestLimiter.FillQueue(1);
				SendMessage("ping", _privateWebsocket);
			}
		}

		private async Task InitPublicWs()
		{
			_websockets.Add(new OkxPublicWebsocket(this, 240));

            var publicWs = _websockets[_websockets.Count - 1];
			// Handlers are attached before connecting, so events raised by the connection attempt
			// are not missed.
			publicWs.Connected += OnWebSocketConnected;
			publicWs.Message += OnWsMessage;
			publicWs.Disconnected += OnWsDisconnected;
			publicWs.Error += OnError;
			await _publicRequestLimiter.WaitAsync(1);
			await ConnectWsAsync(publicWs, GetWsUrl(ApiSettings.PublicWsUrl));
		}
	}
}
