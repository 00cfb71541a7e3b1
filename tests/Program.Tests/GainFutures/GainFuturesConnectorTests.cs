using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.GainFutures;
using GF.Api.Impl;
using GF.Net;
using GF.ProtoSharp;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.GainFutures;

// 021 shows its own global LoginRequest to the tests; this one is the GF API's
using LoginRequest = GF.Api.Impl.LoginRequest;

/// <summary>
/// The Gain Futures connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and
/// apply themselves (127.0.0.1), then Connect, through the GF API stand-in to a loopback server in the test that
/// answers the login as the GFServer stand-in does.
/// </summary>
public sealed class GainFuturesConnectorTests : IDisposable
{
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
	private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
	private readonly ConcurrentQueue<LoginRequest> _logins = new ConcurrentQueue<LoginRequest>();

	public GainFuturesConnectorTests()
	{
		_listener.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				Socket socket;
				try
				{
					socket = await _listener.AcceptSocketAsync();
				}
				catch (Exception)
				{
					return;
				}

				_ = Task.Run(() => Serve(socket));
			}
		});
	}

	public void Dispose() => _listener.Stop();

	private void Serve(Socket socket)
	{
		using var packets = new PacketSocket(socket);
		var login = JsonSerializer.Deserialize<LoginRequest>(packets.Read().AsSpan(4));
		_logins.Enqueue(login);
		var response = login.Password == "run-pass"
			? new LoginResponse { Success = true, Accounts = { new AccountData { Id = 1001, Spec = "RUN-GF-1" }, new AccountData { Id = 1002, Spec = "RUN-GF-2" } } }
			: new LoginResponse { Success = false, Error = "Invalid user name or password" };
		packets.Write(SerializeMsg<LoginResponse>.Serialize(response));
		while (packets.Read() != null)
		{
		}
	}

	private IDataFeedConnector Create(string password, int? port = null)
	{
		var secure = new SecureString();
		foreach (var c in password)
			secure.AppendChar(c);
		var settings = new GainFuturesConnectorSettings
		{
			EndPoint = new IPEndPoint(IPAddress.Loopback, port ?? ((IPEndPoint)_listener.LocalEndpoint).Port),
			Login = "run-user",
			Password = secure,
		};
		var connector = settings.CreateConnector(System.IO.Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	[Fact]
	public void Connect_logs_in_with_the_settings_and_the_users_accounts_become_portfolios()
	{
		var connector = Create("run-pass");
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;

		connector.Connect();

		Assert.True(connected.Wait(Wait));
		var login = Assert.Single(_logins);
		Assert.Equal(("run-user", "run-pass"), (login.UserName, login.Password));
		Assert.Equal(new[] { "RUN-GF-1", "RUN-GF-2" }, connector.Portfolios.Select(p => p.AccountID).OrderBy(a => a));
		Assert.Equal(1001, ((GF.Api.IAccount)connector.Portfolios.Single(p => p.AccountID == "RUN-GF-1").Data).Id);

		var disconnected = new ManualResetEventSlim();
		connector.Disconnected += disconnected.Set;
		connector.Disconnect();
		Assert.True(disconnected.Wait(Wait));
		Assert.False(connector.IsConnected);
	}

	[Fact]
	public void A_refused_login_and_a_server_not_listening_end_the_connection_with_their_reason()
	{
		using var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		var closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();

		foreach (var (connector, expected) in new[] { (Create("wrong"), "Invalid user name or password"), (Create("run-pass", closedPort), "Connection refused") })
		{
			var errors = new BlockingCollection<Exception>();
			var disconnected = new ManualResetEventSlim();
			connector.Error += errors.Add;
			connector.Disconnected += disconnected.Set;

			connector.Connect();

			Assert.True(errors.TryTake(out var error, Wait));
			Assert.StartsWith(expected, error.Message);
			Assert.True(disconnected.Wait(Wait));
			Assert.False(connector.IsConnected);
			Assert.Empty(connector.Portfolios);
		}
	}
}
