/*
 * Runs RenvaTiaConnector against a local StandIn server. Connected creates the connector from its
 * settings, replaces its private HTTP client with one whose handler sends every request to the
 * server's loopback port, and waits for Connected. The tests then check what the connector listed,
 * along with the HTTP lines and socket messages the server recorded, and decode base64 frames as
 * protobuf ClientRequestMsg to check the fields of order inserts and removals. Each test owns its
 * server through using, so the server is disposed when the test ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using BRARIVIA.RenvaTia;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.RenvaTia;

/// <summary>
/// The RenvaTia connector run as the platform runs it: its settings create it and apply themselves, then
/// Connect, against the loopback stand-in. Its login address is fixed in the connector (a name that does not
/// resolve here), so the test hands its HTTP client a handler that sends the request to the stand-in instead,
/// with the stand-in's port in the query, which the stand-in's answer names as the socket's address.
/// </summary>
public sealed class RenvaTiaConnectorTests
{
	/// <summary>
	/// This folder is passed to every StandIn the tests create.
	/// </summary>
	private const string Folder = "RenvaTia/stand-in";

	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

	private sealed class ToStandIn(int port) : DelegatingHandler(new HttpClientHandler())
	{
		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// Only the path of the original address is kept; the host, the port and any query are
			// replaced, and the port is also sent as a query parameter.
			request.RequestUri = new Uri($"http://127.0.0.1:{port}{request.RequestUri.AbsolutePath}?port={port}");
			return base.SendAsync(request, cancellationToken);
		}
	}

	private static RenvaTiaConnector Connected(StandIn server)
	{
		var settings = new RenvaTiaConnectorSettings { Login = "run-login", Password = Secure("run-pass") };
		var connector = (RenvaTiaConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		// The client is replaced after ApplySettings and before Connect, so the login request
		// already goes to the local server; if the field name does not match, GetField returns
		// null and the call fails.
		typeof(RenvaTiaConnector).GetField("_httpClient", BindingFlags.NonPublic | BindingFlags.Instance)
			.SetValue(connector, new HttpClient(new ToStandIn(server.Port)));
		var connected = new ManualResetEventSlim();
		connector.Connected += connected.Set;
		connector.Connect();
		Assert.True(connected.Wait(Wait));
		return connector;
	}

	[Fact]
	public void Connect_logs_in_with_the_token_and_loads_symbols_contracts_and_the_working_orders()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);

		// The login is expected as a POST to /authentication/token with the port query and a JSON
		// body holding the login and environment 0.
		Assert.Contains(server.ReceivedHttp, l => l.StartsWith("POST /authentication/token?port=") && l.Contains(" <- {") && l.Contains("\"login\":\"run-login\"") && l.Contains("\"environment\":0"));
		WaitUntil(() => connector.Securities.Count() == 2);
		Assert.Equal(new[] { "ESZ4-CME", "NQH5-CME" }, connector.Securities.Select(s => s.Code).OrderBy(c => c));
		WaitUntil(() => connector.Orders.Any());
		var order = connector.Orders.Single();
		// Order 500 is the working order the server reports at connect.
		Assert.Equal(("500", OrderDirections.Sell, 3m, 5010.25m, OrderStates.Active, "Julia_7"),
			(order.Id, order.Direction, order.QuantityToFill, order.Price, order.State, order.AccountID));
		connector.Disconnect();
	}

	[Fact]
	public void A_limit_order_goes_out_with_the_account_the_contract_id_and_a_signed_quantity_and_a_cancel_of_the_working_order_ends_it()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		WaitUntil(() => connector.Orders.Any() && connector.Securities.Any(s => s.Code == "ESZ4-CME") && connector.Portfolios.Any());
		// The balance message: account 7 with 25000.
		var portfolio = connector.Portfolios.Single();
		Assert.Equal(("Julia_7", 7L, 25000m), (portfolio.AccountID, portfolio.UserId, portfolio.Balance));
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "ESZ4-CME"),
			Portfolio = portfolio,
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Limit,
			QuantityToFill = 2m,
			Price = 5000.5m,
		};

		connector.RegisterOrder(order);
		WaitUntil(() => server.Received.Any(m => m.StartsWith("b64:M")));
		// the insert: Order (6) / OrderInsert (1): price 5000.5, account 7, contract 55, limit, quantity +2
		var insert = server.Received.Where(m => m.StartsWith("b64:")).Select(m => Convert.FromBase64String(m.Substring(4))).Single(b => b[0] == 0x32);
		var sent = ProtoBuf.Serializer.Deserialize<PropTradingProtocol.ClientRequestMsg>(new MemoryStream(insert)).Orders.Single().OrderInsert;
		// SeqClientId carries the order's ExtId, and the quantity is 2 for this buy.
		Assert.Equal((5000.5, 7L, 55L, PropTradingProtocol.OrderTypeEnum.Limit, 2, (int)order.ExtId), (sent.Price, sent.AccNumber, sent.ContractId, sent.OrderType, sent.Quantity, sent.SeqClientId));

		var working = connector.Orders.Single(o => o.Id == "500");
		// The order cancelled is the working order 500 from the connect, not the one just
		// registered.
		connector.CancelOrder(working);
		WaitUntil(() => working.State == OrderStates.Done);
		// The removal is taken as the last 0x32 frame, sent after the insert, and it names server
		// id 500 and account 7.
		var remove = server.Received.Where(m => m.StartsWith("b64:")).Select(m => Convert.FromBase64String(m.Substring(4))).Last(b => b[0] == 0x32);
		var removed = ProtoBuf.Serializer.Deserialize<PropTradingProtocol.ClientRequestMsg>(new MemoryStream(remove)).Orders.Single().OrderRemove;
		Assert.Equal((500L, 7L), (removed.OrgServerId, removed.AccNumber));
		connector.Disconnect();
	}

	[Fact]
	public void A_stop_limit_order_goes_out_with_its_trigger_as_the_price_and_its_own_price_as_the_limit()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		WaitUntil(() => connector.Securities.Any(s => s.Code == "ESZ4-CME") && connector.Portfolios.Any());
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "ESZ4-CME"),
			Portfolio = connector.Portfolios.Single(),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.StopLimit,
			QuantityToFill = 1m,
			TriggerPrice = 5020m,
			Price = 5021.5m,
		};

		connector.RegisterOrder(order);
		WaitUntil(() => server.Received.Any(m => m.StartsWith("b64:M")));
		var insert = server.Received.Where(m => m.StartsWith("b64:")).Select(m => Convert.FromBase64String(m.Substring(4))).Single(b => b[0] == 0x32);
		var sent = ProtoBuf.Serializer.Deserialize<PropTradingProtocol.ClientRequestMsg>(new MemoryStream(insert)).Orders.Single().OrderInsert;
		// For a stop-limit order the trigger 5020 travels as Price and the order's own price
		// 5021.5 travels as LimitPrice.
		Assert.Equal((PropTradingProtocol.OrderTypeEnum.StopLimit, 5020.0, 5021.5), (sent.OrderType, sent.Price, sent.LimitPrice));
		connector.Disconnect();
	}

	[Fact]
	public void An_order_for_a_symbol_without_a_contract_id_fails_before_anything_is_sent()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var failed = new System.Collections.Concurrent.BlockingCollection<string>();
		connector.OrdersRegisterFailed += (error, _) => failed.Add(error);
		WaitUntil(() => connector.Securities.Any(s => s.Code == "NQH5-CME") && connector.Portfolios.Any());
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "NQH5-CME"),
			Portfolio = connector.Portfolios.First(),
			Direction = OrderDirections.Sell,
			Type = OrderTypes.Market,
			QuantityToFill = 1m,
		};

		connector.RegisterOrder(order);

		Assert.True(failed.TryTake(out var error, Wait));
		// NQH5-CME is listed, yet the failure names it as lacking a contract id, and no frame
		// starting with b64:M reaches the server.
		Assert.Contains("Failed to retrieve the contract ID data from server for subscription to trading events for NQH5-CME", error);
		Assert.DoesNotContain(server.Received, m => m.StartsWith("b64:M"));
		connector.Disconnect();
	}

	private static SecureString Secure(string text)
	{
		var secure = new SecureString();
		// Builds the password as a SecureString one character at a time.
		foreach (var c in text)
			secure.AppendChar(c);
		return secure;
	}

	private static void WaitUntil(Func<bool> condition)
	{
		// Polls every 20 ms and fails with "timed out" once the fifteen-second Wait has passed.
		var until = DateTime.UtcNow + Wait;
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < until, "timed out");
			Thread.Sleep(20);
		}
	}
}
