/*
 * Runs the Bittrex connector against a StandIn server that serves its REST API and SignalR hub.
 * Create builds the connector through its settings, then points its API and feed addresses at the
 * server's port. Connect retries one failed hub start. Connected also waits until the securities,
 * the open order and both positions have loaded. Tests check signatures against Sign, which
 * recomputes the HMAC-SHA512 with the test secret. They also read the server's logged WebSocket
 * and HTTP lines to see what the connector sent.
 */
extern alias bittrex;

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using bittrex::BRARIVIA.Bittrex;
using Newtonsoft.Json.Linq;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.Bittrex;

/// <summary>
/// The Bittrex connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect, against the loopback stand-in, which serves its REST API and its SignalR hub
/// (Bittrex/stand-in). The addresses are no setting: the test sets the connector's own BittrexApi and BittrexFeed.
/// </summary>
public sealed class BittrexConnectorTests
{
	/// <summary>
	/// Relative to the test binaries' directory; StandIn passes it to the server as the folder it
	/// answers from.
	/// </summary>
	private const string Folder = "Bittrex/stand-in";

	/// <summary>
	/// Limit for each WaitUntil and for the search result, so a missing answer fails instead of
	/// hanging.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	/// <summary>
	/// Null in gives null out, which lets the missing-key test build a connector with no key at
	/// all.
	/// </summary>
	private static SecureString Secure(string text)
	{
		if (text == null)
			return null;
		var secure = new SecureString();
		foreach (var c in text)
			secure.AppendChar(c);
		return secure;
	}

	/// <summary>
	/// Defaults to run-key; the refusal test passes refused-key or null.
	/// </summary>
	private static BittrexConnector Create(StandIn server, string key = "run-key")
	{
		var settings = new BitTrexConnectorSettings { IsMarketDataEnabled = true, Key = Secure(key), Secret = Secure("run-secret") };
		var connector = (BittrexConnector)settings.CreateConnector(Path.GetTempPath());
		settings.ApplySettings(connector);
		// Assigned after ApplySettings. The API sits under /api, so its requests show up as
		// /api/v1.1 paths in the server log. The feed is the server root, where /signalr/negotiate
		// is requested.
		connector.BittrexApi = $"http://127.0.0.1:{server.Port}/api";
		connector.BittrexFeed = $"http://127.0.0.1:{server.Port}";
		return connector;
	}

	/// <summary>
	/// Connects, once more where the hub's transport never started: WebSocket4Net now and then opens the TCP
	/// connection and sends no handshake (about one connect in forty here), and the connector then reports the
	/// hub's "stopped before it could be started" once the negotiated transport timeout has passed, or the
	/// transport's error and the long polling fallback's 404 (the stand-in serves the hub over WebSockets only).
	/// </summary>
	private static ConcurrentQueue<Exception> Connect(BittrexConnector connector)
	{
		// Hooked before Connect so no early error is missed; the queue is returned so callers can
		// inspect what both attempts reported.
		var errors = new ConcurrentQueue<Exception>();
		connector.Error += errors.Enqueue;
		connector.Connect();
		// Stops waiting once the connector is connected, or once it has stopped connecting with at
		// least one error queued.
		WaitUntil(() => connector.IsConnected || !connector.IsConnecting && errors.Any());
		// Retries only when every error is null, a cancellation or SignalR's HttpClientException.
		// A refused key's AuthenticationException is outside that list, so it comes back without a
		// second attempt.
		if (!connector.IsConnected && errors.All(e => e is null or OperationCanceledException or Microsoft.AspNet.SignalR.Client.HttpClientException))
		{
			// the failed attempt stops its hub client right after reporting the error
			Thread.Sleep(500);
			connector.Connect();
			// The first attempt's errors are still in the queue, so the second attempt counts as
			// failed only after one more error (Count over 1).
			WaitUntil(() => connector.IsConnected || !connector.IsConnecting && errors.Count > 1);
		}

		return errors;
	}

	private static BittrexConnector Connected(StandIn server)
	{
		var connector = Create(server);
		Connect(connector);
		Assert.True(connector.IsConnected);
		// Later tests rely on these being in place: BTC-LTC among the securities, the earlier open
		// order, and the two balance positions.
		WaitUntil(() => connector.Securities.Any(s => s.Code == "BTC-LTC") && connector.Orders.Any() && connector.Positions.Count() == 2);
		return connector;
	}

	/// <summary>
	/// Polls every 50 ms until the condition holds or Wait passes, then asserts it once more.
	/// </summary>
	private static void WaitUntil(Func<bool> condition)
	{
		var until = DateTime.UtcNow + Wait;
		while (!condition() && DateTime.UtcNow < until)
			Thread.Sleep(50);
		Assert.True(condition());
	}

	/// <summary>
	/// Lower-case hex of HMAC-SHA512 keyed with the test secret; it serves both the hub challenge
	/// and the private request URIs.
	/// </summary>
	private static string Sign(string text) =>
		Convert.ToHexString(HMACSHA512.HashData(Encoding.UTF8.GetBytes("run-secret"), Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

	[Fact]
	public void Connect_signs_in_on_the_hub_and_signs_the_private_requests()
	{
		using var server = new StandIn(Folder);

		var connector = Connected(server);

		var authenticate = JObject.Parse(server.Received.Single(m => m.Contains("\"M\":\"Authenticate\"")));
		// The Authenticate call carries the key and the signed challenge, in that order.
		Assert.Equal(new[] { "run-key", Sign("run-challenge") }, authenticate["A"].Values<string>());
		var balances = server.ReceivedHttp.First(l => l.StartsWith("GET /api/v1.1/account/getbalances?apikey=run-key&nonce="));
		var uri = $"http://127.0.0.1:{server.Port}" + balances.Substring(4, balances.IndexOf(" <- ") - 4);
		Assert.Contains("apisign: " + Sign(uri), balances);
		// The trailing space in the prefix matches the public markets request, which carries no
		// query and must carry no signature.
		Assert.DoesNotContain("apisign", server.ReceivedHttp.First(l => l.StartsWith("GET /api/v1.1/public/getmarkets ")));
		connector.Disconnect();
	}

	[Fact]
	public void Markets_become_the_securities_with_the_summaries_tick_and_an_unknown_security_is_not_found()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var results = new BlockingCollection<Security[]>();
		connector.SearchSecuritiesResult += (f, e, s) => results.Add(s.ToArray());

		var eth = connector.Securities.Single(s => s.Code == "BTC-ETH");
		var ltc = connector.Securities.Single(s => s.Code == "BTC-LTC");
		Assert.Equal(("BTC-ETH", "BITTREX", 0.0001m, 0.001m), (eth.Instrument, eth.Exchange, eth.TickSize, eth.LotSize));
		// BTC-LTC's tick differs from BTC-ETH's, so each security takes the tick of its own market
		// summary.
		Assert.Equal((0.00000001m, 0.1m), (ltc.TickSize, ltc.LotSize));

		connector.SearchSecurities(new SecurityFilter { Code = "BTC-XYZ" });
		// An unknown code still gets a search answer, with no securities in it.
		Assert.True(results.TryTake(out var unknown, Wait));
		Assert.Empty(unknown);
		connector.Disconnect();
	}

	[Fact]
	public void Trades_and_depth_of_a_subscribed_security_and_the_best_prices_of_the_summaries()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var trades = new ConcurrentQueue<Trade>();
		var depths = new ConcurrentQueue<string>();
		var best = new ConcurrentQueue<string>();
		connector.NewTrades += t => { foreach (var x in t) trades.Enqueue(x); };
		// Levels are kept in the order the connector reports them, so the expected string lists
		// the ask before the two bids.
		connector.MarketDepthsUpdate += d => depths.Enqueue(string.Join(", ", d.Select(x => $"{x.Type} {x.Volume}@{x.Price}")));
		connector.BestBidAskUpdates += d => best.Enqueue($"{d.Security.Code} {d.Type} {d.Price}");

		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "BTC-ETH"), SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);

		// Two trades and one book are expected from the subscription before any value is checked.
		WaitUntil(() => trades.Count == 2 && depths.Count == 1);
		// The book is asked for with a QueryExchangeState call naming the market.
		Assert.Contains(server.Received, m => m.Contains("\"M\":\"QueryExchangeState\",\"A\":[\"BTC-ETH\"]"));
		Assert.Equal(new[] { (101L, TradeDirection.Buy, 0.5m, 0.0301m), (102L, TradeDirection.Sell, 0.75m, 0.0302m) },
			trades.Select(t => (t.Id, t.OrderDirection, t.Volume, t.Price)));
		// Converted to UTC so the check holds in any local time zone.
		Assert.Equal(new DateTime(2025, 12, 13, 10, 0, 0, DateTimeKind.Utc), trades.First().Time.ToUniversalTime());
		Assert.Equal("Ask 1.25@0.0302, Bid 2.5@0.03, Bid 4@0.0299", depths.Single());
		// The best prices come from the summaries, separately from the trades and book, so they
		// get a wait of their own.
		WaitUntil(() => best.Count == 2);
		Assert.Equal(new[] { "BTC-ETH Bid 0.0301", "BTC-ETH Ask 0.0302" }, best);
		connector.Disconnect();
	}

	[Fact]
	public void The_portfolio_and_a_position_per_currency_follow_the_balances_and_their_push()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		Assert.Equal(("BITTREX", Currencies.USD), (connector.Portfolios.Single().AccountID, connector.Portfolios.Single().Currency));
		// One position per currency balance, with codes such as BITTREX:BTC; the strings are
		// sorted so the check does not depend on listing order.
		Assert.Equal(new[] { "BITTREX:BTC 1.5", "BITTREX:ETH 10" }, connector.Positions.Select(p => $"{p.Security.Code} {p.Volume}").OrderBy(p => p));

		// the account's pushes follow the first market data subscription
		connector.SubscribeToMarketData(connector.Securities.Single(s => s.Code == "BTC-ETH"), SubscriptionType.TimeAndSales);

		// The balance push lowers BTC from 1.5 to 1.45 and leaves ETH at 10.
		WaitUntil(() => connector.Positions.Any(p => p.Volume == 1.45m));
		Assert.Equal(new[] { "BITTREX:BTC 1.45", "BITTREX:ETH 10" }, connector.Positions.Select(p => $"{p.Security.Code} {p.Volume}").OrderBy(p => p));
		connector.Disconnect();
	}

	[Fact]
	public void An_open_order_is_followed_by_its_deltas_and_an_order_is_placed_and_cancelled()
	{
		using var server = new StandIn(Folder);
		var connector = Connected(server);
		var myTrades = new ConcurrentQueue<MyTrade>();
		connector.NewMyTrades += t => { foreach (var x in t) myTrades.Enqueue(x); };
		var eth = connector.Securities.Single(s => s.Code == "BTC-ETH");
		var earlier = connector.Orders.Single();
		Assert.Equal(("order-9001", OrderDirections.Buy, 2m, 2m, OrderStates.Active), (earlier.Id, earlier.Direction, earlier.QuantityToFill, earlier.Unfilled, earlier.State));

		connector.SubscribeToMarketData(eth, SubscriptionType.TimeAndSales);
		WaitUntil(() => myTrades.Count == 1);
		// The trade's Id is the order id followed by a colon and a number. Its 0.5 volume takes
		// Unfilled from 2 to 1.5, checked next on the same order object.
		Assert.Equal(("order-9001:1.5", 0.5m, 0.01495m), (myTrades.Single().Id, myTrades.Single().Volume, myTrades.Single().Price));
		Assert.Equal(1.5m, earlier.Unfilled);

		var order = new Order { Security = eth, Portfolio = connector.Portfolios.Single(), Direction = OrderDirections.Buy, Type = OrderTypes.Limit, QuantityToFill = 0.5m, Price = 0.0295m };
		connector.RegisterOrder(order);
		// The order object itself turns Active once the placing request has been answered, and
		// gets the id the server returned.
		WaitUntil(() => order.State == OrderStates.Active);
		Assert.Equal(("order-run-1", 0.5m), (order.Id, order.Unfilled));
		// The whole query is checked except the nonce, which changes on every request.
		Assert.Contains(server.HttpRequests, r => r.StartsWith("GET /api/v1.1/market/buylimit?apikey=run-key&nonce=") && r.EndsWith("&market=BTC-ETH&quantity=0.5&rate=0.0295"));

		connector.CancelOrder(order);
		WaitUntil(() => order.State == OrderStates.Done);
		// Cancellation goes by the server's id for the order (uuid), not by a local id.
		Assert.Contains(server.HttpRequests, r => r.StartsWith("GET /api/v1.1/market/cancel?") && r.EndsWith("&uuid=order-run-1"));
		connector.Disconnect();
	}

	[Fact]
	public void A_refused_key_ends_the_connection_with_the_hubs_refusal_and_a_missing_key_is_refused_before_any_request()
	{
		using var server = new StandIn(Folder);
		var refused = Create(server, "refused-key");

		var errors = Connect(refused);

		// Connect does not retry this error, so the queue holds the refusal from the single
		// attempt.
		Assert.Contains(errors, e => e is System.Security.Authentication.AuthenticationException);
		Assert.False(refused.IsConnected);

		// Counts hub negotiations, to show that the missing key stops the connection before any
		// request.
		int Negotiations() => server.ReceivedHttp.Count(r => r.StartsWith("GET /signalr/negotiate"));
		var negotiations = Negotiations();
		var missing = Create(server, null);
		var missingErrors = new ConcurrentQueue<Exception>();
		missing.Error += missingErrors.Enqueue;
		missing.Connect();
		WaitUntil(() => missingErrors.Any());
		// The null key is reported as an ArgumentNullException for apiKey, and the negotiation
		// count below stays the same.
		Assert.Equal("apiKey", ((ArgumentNullException)missingErrors.Single()).ParamName);
		Assert.Equal(negotiations, Negotiations());
	}
}
