using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using BRARIVIA.IQFeed;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.IQFeed;

/// <summary>
/// The IQFeed connector's jobs as the platform drives them (settings, connect, search), and the rules its market
/// data rests on: the client's lines, as the connector queues them, into the platform's trades and depth.
/// The connection itself is not driven here: the client's ports are read from the Windows registry, which this
/// machine has not.
/// </summary>
public sealed class IQFeedConnectorTests
{
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

	private static IQFeedConnector Create(string routerAddress, string path, string login, string password)
	{
		var settings = new IQFeedConnectorSettings { IsMarketDataEnabled = true, RouterAddress = routerAddress, IQConnectPath = path, Login = login };
		var secure = new SecureString();
		foreach (var c in password)
			secure.AppendChar(c);
		settings.Password = secure;
		var connector = (IQFeedConnector)settings.CreateConnector(System.IO.Path.GetTempPath());
		settings.ApplySettings(connector);
		return connector;
	}

	[Theory]
	[InlineData("", "run-login", "run-pass", "Не указан путь для файла запуска клиента")]
	[InlineData("/opt/iqconnect", "", "run-pass", "Логин или пароль подключения не указан")]
	public void Connect_to_the_local_client_without_its_settings_fails_for_good(string path, string login, string password, string message)
	{
		var connector = Create("localhost", path, login, password);
		var errors = new List<Exception>();
		var disconnected = new ManualResetEventSlim();
		connector.Error += errors.Add;
		connector.Disconnected += disconnected.Set;

		connector.Connect();

		Assert.True(disconnected.Wait(Wait));
		var error = Assert.IsType<FatalConnectionErrorEcxeption>(Assert.Single(errors));
		Assert.Equal(message, error.Message);
		Assert.False(connector.IsConnected);
	}

	[Fact]
	public void Search_makes_the_security_the_filter_names()
	{
		var connector = Create("127.0.0.1", "", "run-login", "run-pass");
		var found = new List<Security>();
		var done = new ManualResetEventSlim();
		connector.SearchSecuritiesResult += (_, e, s) =>
		{
			Assert.Null(e);
			found.AddRange(s);
			done.Set();
		};

		connector.SearchSecurities(new SecurityFilter { Code = "SPX.XO", Exchange = "CBOE", Type = SecType.Index });

		Assert.True(done.Wait(Wait));
		var security = Assert.Single(found);
		Assert.Equal(("SPX.XO", "CBOE", "SPX.XO", SecType.Index, 0.01m, 1m),
			(security.Code, security.Exchange, security.Instrument, security.Type, security.TickSize, security.TickCost));
		Assert.Same(security, connector.Securities.Single());
	}

	[Fact]
	public void Level1_and_Level2_lines_become_trades_and_depth_of_the_watched_security()
	{
		var connector = Create("127.0.0.1", "", "run-login", "run-pass");
		var security = new Security { Code = "L:ACCZ4", Type = SecType.Future };
		var trades = new List<Trade>();
		var depths = new List<MarketDepth>();
		connector.NewTrades += trades.AddRange;
		connector.MarketDepthsUpdate += depths.AddRange;

		Process(connector, IqFeedMessageTypes.LookupData, "33,CME,Chicago Mercantile Exchange,34,FUTURE\r\n");
		// The watch is kept though no Level1 session is open to send it to (that throws after the feed is made).
				var sent = Assert.Throws<TargetInvocationException>(() => Subscribe.Invoke(connector, new object[] { security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth }));
		Assert.IsType<InvalidOperationException>(sent.InnerException);

		// The security code's root, month and year digit make the symbol the client is asked for: ZAM.CHA, Z, 2024.
		// The first trade has no price before it: its side stays the enum's default (Between); a lower price is a sell.
		Process(connector, IqFeedMessageTypes.Level1, "Q,ZAM.CHAZ24,4512.25,3,4512.00,7,4512.50,5,12/11/2026,14:30:01.125,a,14:30:01.125,14:30:01.125,0,33,33,33");
		Process(connector, IqFeedMessageTypes.Level1, "Q,ZAM.CHAZ24,4511.75,2,4511.50,4,4512.00,6,12/11/2026,14:30:02,a,14:30:02,14:30:02,0,33,33,33");
		Process(connector, IqFeedMessageTypes.Level1, "Q,OTHERZ24,1.0,1,1,1,1,1,12/11/2026,14:30:02,a,14:30:02,14:30:02,0,33,33,33");
		Process(connector, IqFeedMessageTypes.MarketDepth, "2,ZAM.CHAZ24,MD01,4512.00,4512.50,7,5,14:30:01.100,12/11/2026,0,14:30:01.110,T");

		Assert.Equal(new[] { "Between 3@4512.25 CME 2026-12-11T14:30:01.125", "Sell 2@4511.75 CME 2026-12-11T14:30:02.000" },
			trades.Select(t => $"{t.OrderDirection} {t.Volume}@{t.Price} {t.ECN} {t.Time:yyyy-MM-ddTHH:mm:ss.fff}"));
		Assert.All(trades, t => Assert.Same(security, t.Security));
		Assert.Equal(new[] { "Bid 7@4512.00 14:30:01.100", "Ask 5@4512.50 14:30:01.110" },
			depths.Select(d => $"{d.Type} {d.Volume}@{d.Price} {d.Time:HH:mm:ss.fff}"));
		Assert.All(depths, d => Assert.Same(security, d.Security));
	}

	[Fact]
	public void A_futures_code_without_the_tables_prefix_is_watched_under_its_mapped_symbol()
	{
		var connector = Create("127.0.0.1", "", "run-login", "run-pass");
		var trades = new List<Trade>();
		connector.NewTrades += trades.AddRange;
		Process(connector, IqFeedMessageTypes.LookupData, "33,CME,Chicago Mercantile Exchange,34,FUTURE\r\n");
		// The table holds the root ACC only as "L:ACC"; the watch is made (and throws for want of a Level1 session).
		Assert.Throws<TargetInvocationException>(() => Subscribe.Invoke(connector, new object[] { new Security { Code = "ACCZ4", Type = SecType.Future }, SubscriptionType.TimeAndSales }));

		Process(connector, IqFeedMessageTypes.Level1, "Q,ZAM.CHAZ24,4512.25,3,4512.00,7,4512.50,5,12/11/2026,14:30:01,a,14:30:01,14:30:01,0,33,33,33");

		Assert.Equal((3m, 4512.25m), (Assert.Single(trades).Volume, trades[0].Price));
	}

	[Fact]
	public void A_quote_on_a_market_the_client_did_not_list_gives_no_trade()
	{
		var connector = Create("127.0.0.1", "", "run-login", "run-pass");
		var trades = new List<Trade>();
		connector.NewTrades += trades.AddRange;
				Assert.Throws<TargetInvocationException>(() => Subscribe.Invoke(connector, new object[] { new Security { Code = "L:ACCZ4" }, SubscriptionType.TimeAndSales }));

		Process(connector, IqFeedMessageTypes.Level1, "Q,ZAM.CHAZ24,4512.25,3,4512.00,7,4512.50,5,12/11/2026,14:30:01,a,14:30:01,14:30:01,0,33,33,33");

		Assert.Empty(trades);
	}

	private static readonly MethodInfo Subscribe = typeof(IQFeedConnector).GetMethod("OnSubscribeMarketData",
		BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(Security), typeof(SubscriptionType) })!;

	/// <summary>
	/// A line as the connector queues it from its sessions, processed as its queue processes it.
	/// </summary>
	private static void Process(IQFeedConnector connector, IqFeedMessageTypes type, string line)
	{
		var raw = typeof(IQFeedConnector).Assembly.GetType("RawIqFeedMessage", true)!;
		var message = Activator.CreateInstance(raw, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { type, line }, null);
		typeof(IQFeedConnector).GetMethod("OnProcess", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(connector, new[] { message });
	}
}
