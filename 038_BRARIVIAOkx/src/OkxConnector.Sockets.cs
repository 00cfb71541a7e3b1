/*
 * Drives the connector's websockets: a dropped socket reconnects only while the connection is
 * working, shutdown stops every cached socket before the private one, pushed balances are applied
 * on the connector thread, and login sends one signed request per session.
 */
namespace BRARIVIA.Okx;

using System.Collections.Generic;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Okx.WsMessages;
using BRARIVIA.Okx.WsMessages.Pushes;

using Utils.Common.Logging;
using Utils.Common.Network;

public partial class OkxConnector : AsyncConnector<string, string>
{
	async void Start_(ObvenoWebSocket websocket)
	{
		// Reconnecting is skipped while disconnecting or not yet working, so a socket closed
		// during shutdown stays closed.
		if (!this.IsConnected || this.IsDisconnecting || this._connectionStatus != OkxConnectionStatus.Working)
			return;
		await ConnectWsAsync(websocket, websocket.Url);
	}

	private async Task StopWebSocketsAsync()
	{
		foreach (var item in this._websockets.Cache)
			await item.StopAsync();
		await this._privateWebsocket.StopAsync();
	}

	private async void ProcessBalances(IEnumerable<BalanceInfo> balances)
	{
		// Each ApplyBalance call runs after switching to the connector thread.
		await this.SwitchToConnectorThreadAsync();
		//处理余额信息
		foreach (var item in balances)
			this.ApplyBalance(item);
	}

	private async void Login(ObvenoWebSocket socket)
	{
		// Returns early when already logged in, so no second request is sent.
		if (this.IsLoggedIn())
			return;

		this.LogDebug($"Login successful: url={socket.Url}");

		// Item1 is the timestamp sent with the request; Item2 is the signature.
		var login = CreateSignature(this.ApiSettings.Secret);
		var ws = new WsLoginRequest();
		ws.Accounts = [new AccountData { 
					ApiKey = this.ApiSettings.Key, 
					Timestamp = login.Item1.ToString(), 
					Passphrase =  this.ApiSettings.PassPhrase,
					Sign = login.Item2}];

		await this.loginSemaphore.WaitAsync(1);
		this.SendLoginRequest(ws, socket);
		await this.WaitForLoginAsync();
	}

	public IEnumerable<ObvenoWebSocket> GetWebSockets()
	{
		// Yielded lazily, with the private socket always first.
		yield return this._privateWebsocket;
		foreach (var s in this._websockets)
			yield return s;
	}
}
