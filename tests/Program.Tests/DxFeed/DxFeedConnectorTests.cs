/*
 * Runs the dxFeed connector end to end, the way its settings create and connect it. A local HTTP
 * server answers the token, instrument-profile and candle requests from a fixture folder. The feed
 * is read from an events file named in the endpoint. Each fact starts its own server, copies the
 * marker file into a fresh data folder, and waits up to ten seconds for Connected or Disconnected,
 * so a refused login still returns. The facts then check the requests the server logged and what
 * the connector raised.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.DxFeed;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;

namespace Program.Tests.DxFeed;

/// <summary>
/// The dxFeed connector run as the platform (and examples/ConnectorRun) runs it: its settings create it and apply
/// themselves, then Connect. The token and the instrument-profile and candle downloads come from the loopback
/// stand-in, the feed from the dxFeed API stand-in reading the run's events (examples/ConnectorRun/runs/dxfeed).
/// </summary>
public sealed class DxFeedConnectorTests
{
	/// <summary>
	/// Relative to the test output folder. It holds events.txt, the data marker file, and what the
	/// server answers with.
	/// </summary>
	private const string Folder = "DxFeed/stand-in";

	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	private static DxFeedConnectorSettings Settings(StandIn server, string authPath = "")
	{
		// The password is built one character at a time into a SecureString, the form the settings
		// take.
		var password = new SecureString();
		foreach (var c in "run-pass")
			password.AppendChar(c);
		return new DxFeedConnectorSettings
		{
			IsMarketDataEnabled = true,
			EndPoint = new DnsEndPoint(Path.Combine(AppContext.BaseDirectory, Folder, "events.txt"), 7300),
			AuthEndPoint = $"http://127.0.0.1:{server.Port}{authPath}",
			Login = "run-user",
			Password = password,
			IpfEndPoint = $"http://127.0.0.1:{server.Port}/ipf",
			CandleDataEndPoint = $"http://127.0.0.1:{server.Port}/candles",
		};
	}

	/// <summary>As ConnectorManager does after its licence check; the data folder holds the unpacked-natives mark.</summary>
	private static DxFeedConnector Connect(StandIn server, string authPath = "", ConcurrentQueue<string> errors = null)
	{
		// Each connect gets its own temporary folder, so two connectors in one test do not share
		// data.
		var data = Directory.CreateTempSubdirectory("dxfeed").FullName;
		File.Copy(Path.Combine(AppContext.BaseDirectory, Folder, "data", "ProcessedByBRARIVIA.txt"), Path.Combine(data, "ProcessedByBRARIVIA.txt"));
		var connector = (DxFeedConnector)Settings(server, authPath).CreateConnector(data);
		var done = new ManualResetEventSlim();
		// Either event releases the wait, so Connect returns the connector whether or not it
		// connected; callers check IsConnected.
		connector.Connected += done.Set;
		connector.Disconnected += done.Set;
		// errors is optional, and when it is null the error texts are dropped.
		connector.Error += e => errors?.Enqueue(e.Message);
		connector.Connect();
		Assert.True(done.Wait(Wait));
		return connector;
	}

	private static Security Subscribed(DxFeedConnector connector, string code, SubscriptionType types)
	{
		var security = connector.Securities.Single(s => s.Code == code);
		connector.SubscribeToMarketData(security, types);
		return security;
	}

	[Fact]
	public void Connect_takes_a_token_logs_in_with_it_and_makes_securities_of_the_instrument_profiles()
	{
		using var server = new StandIn(Folder);

		var connector = Connect(server);

		Assert.True(connector.IsConnected);
		Assert.Equal(new[] { "us_futures", "cme" }, connector.AvailableFeeds);
		// The server logs each request as its first line, an arrow, and its body. Login posts the
		// settings' login as JSON.
		Assert.Contains(server.ReceivedHttp, l => l.StartsWith("POST /webservice/presentation/authorization <- ") && l.Contains("\"login\":\"run-user\""));
		// The token from the authorization reply is passed on in the profile download's query.
		Assert.Contains(server.ReceivedHttp, l => l.StartsWith("GET /ipf?") && l.Contains("run-token"));
		// the profile of a type the connector does not trade is left out; the multiplier makes the tick cost
		var es = connector.Securities.OrderBy(s => s.Code).ToArray();
		Assert.Equal(new[] { "ESZ6", "NQZ6" }, es.Select(s => s.Code));
		// TickCost 12.5 comes from the profile's multiplier applied to the 0.25 tick size.
		Assert.Equal(("CME", SecType.Future, 0.25m, 12.5m, "E-mini S&P 500 Dec 2026"), (es[0].Exchange, es[0].Type, es[0].TickSize, es[0].TickCost, es[0].Instrument));
	}

	[Fact]
	public void Subscribing_market_data_brings_the_trades_the_best_bid_and_ask_and_the_price_level_book()
	{
		using var server = new StandIn(Folder);
		var connector = Connect(server);
		var trades = new ConcurrentQueue<Trade>();
		var best = new ConcurrentQueue<string>();
		var depth = new ConcurrentQueue<string>();
		connector.NewTrades += ts => { foreach (var t in ts) trades.Enqueue(t); };
		connector.BestBidAskUpdates += d => best.Enqueue($"{d.Type} {d.Volume}@{d.Price}");
		connector.MarketDepthsUpdate += ds => { foreach (var d in ds) depth.Enqueue($"{d.Type} {d.Volume}@{d.Price}"); };

		Subscribed(connector, "ESZ6", SubscriptionType.Ticks | SubscriptionType.MarketDepth);

		// Waits for all three streams to reach their expected counts, since they arrive on
		// separate events.
		Assert.True(SpinWait.SpinUntil(() => trades.Count == 2 && depth.Count == 11 && best.Count == 4, Wait));
		// the invalid tick is dropped; the open interest of the summary rides on the trades
		Assert.Equal(new[] { "Buy 2@6050 oi=2150000", "Sell 3@6050 oi=2150000" }, trades.Select(t => $"{t.OrderDirection} {t.Volume}@{t.Price} oi={t.OpenInterest}"));
		// Each quote gives two best-price updates, one for the bid and one for the ask.
		Assert.Equal(new[] { "Bid 12@6049.75", "Ask 9@6050", "Bid 4@6050", "Ask 7@6050.25" }, best);
		// the book, then what the second state removed (zero), added and changed
		Assert.Equal(new[] { "Bid 0@6049.25", "Ask 0@6050", "Bid 4@6050", "Bid 15@6049.75", "Ask 7@6050.25" }, depth.Skip(6));
	}

	[Fact]
	public void Candles_come_from_the_download_as_a_snapshot_then_live_from_the_feed()
	{
		using var server = new StandIn(Folder);
		var connector = Connect(server);
		var security = connector.Securities.Single(s => s.Code == "ESZ6");
		decimal[] snapshot = null;
		OuterCandles live = null;
		connector.CandlesSnapshot += (_, c) => snapshot = c.Candles.Select(x => x.ClosePrice).ToArray();
		connector.NewCandles += (_, c) => live = c;

		Assert.Equal(2, connector.Contracts.Count);
		var request = new OuterCandlesRequest(DateTime.UtcNow.AddDays(-1), security, 0, CandleTypes.TimeFrame, 1, 7);
		connector.RequestCandles(request);

		// Waiting for the live candle is enough, because by then the snapshot has already been
		// set.
		Assert.True(SpinWait.SpinUntil(() => live != null, Wait));
		Assert.Equal(new[] { 6045.75m, 6049.75m }, snapshot);
		Assert.Equal((6050m, 6050.25m, 3), (live.Candles[0].OpenPrice, live.Candles[0].ClosePrice, live.Candles[0].Ticks));
		// The candle download asks for gzip and names the symbol in its query.
		Assert.Contains(server.HttpRequests, r => r.StartsWith("GET /candles?compression=gzip&symbol=ESZ6"));
	}

	[Fact]
	public void A_token_the_feed_refuses_ends_the_connection_with_the_refusal_and_an_unknown_security_is_not_found()
	{
		using var server = new StandIn(Folder);

		var errors = new ConcurrentQueue<string>();
		// The refused connector is made first. Connect still returns because Disconnected also
		// ends the wait.
		var refused = Connect(server, "/expired", errors);
		var connector = Connect(server);
		Exception searchError = null;
		var searched = new ManualResetEventSlim();
		connector.SearchSecuritiesResult += (_, e, _) => { searchError = e; searched.Set(); };
		// NQH7 is not among the profiles, so the search reports an error with the text "not
		// found".
		connector.SearchSecurities(new SecurityFilter { Code = "NQH7" });

		Assert.False(refused.IsConnected);
		Assert.Equal(new[] { "Connection refused by remote host" }, errors);
		Assert.True(searched.Wait(Wait));
		Assert.Equal("not found", searchError?.Message);
	}
}
