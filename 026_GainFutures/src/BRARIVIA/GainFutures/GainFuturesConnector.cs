namespace BRARIVIA.GainFutures
{
	using System;
	using System.Net;
	using System.Security;

	using GF.Api;

	using OBVENO.DataFeedsCore;

	using Utils.Common;
	using Utils.Common.Network;

	/// <summary>
	/// The Gain Futures connection: the GF API's client, made by GFClientFactory (its socket connector is
	/// ProtoConnector), logs in to the settings' server; the user's accounts become the portfolios.
	/// </summary>
	public sealed class GainFuturesConnector : BaseConnector<object, string, string>
	{
		private IGFClient _client;

		public EndPoint EndPoint { get; set; }

		public string Login { get; set; }

		public SecureString Password { get; set; }

		protected override void OnConnect()
		{
			base.OnConnect();

			var client = GFClientFactory.CreateClient();
			client.LoggedIn += () => OnLoggedIn(client);
			client.LoginFailed += message => OnConnectionLost(client, new Exception(message), false);
			client.Disconnected += message => OnConnectionLost(client, new Exception(message), true);
			_client = client;

			client.Connect(EndPoint.GetAddress(), EndPoint.GetPort(), Login, Password.ToSimpleString());
		}

		protected override void OnDisconnect()
		{
			var client = _client;
			_client = null;
			client?.Disconnect();
			OnDisconnected(false);
		}

		private void OnLoggedIn(IGFClient client)
		{
			if (client != _client)
				return;

			foreach (var account in client.Accounts)
				ProcessPortfolio(account.Spec, account.Spec, account, (a, p) => p.Data = a);

			OnConnected();
		}

		/// <summary>A refused login ends the connection; a connection lost after it reconnects.</summary>
		private void OnConnectionLost(IGFClient client, Exception error, bool reconnect)
		{
			if (client != _client)
				return;

			_client = null;
			RaiseError(error);
			OnDisconnected(reconnect);
		}
	}
}
