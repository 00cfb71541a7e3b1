using System;
using System.Collections.Generic;
using System.Text;
using BRARIVIA.Cqg.Extensions;
using MarketData2;
using Metadata2;
using Order2;
using TradeRouting2;
using TradingAccount2;
using UserSession2;
using Utils.Common;
using WebAPI2;
using Order = Order2.Order;

namespace Program.Tests.Cqg;

/// <summary>
/// The test-side encoder: the stand-in's answers to the CQG connector, built from the part's own message classes
/// as rules-file lines ("bin:", Latin-1 with \xNN escapes), and the rules of one conversation. The requests are
/// matched by their protobuf bytes (ClientMsg: 1 information requests, 2 trade subscriptions, 3 order requests,
/// 4 market data subscriptions, 100 logon, 102 logoff, 105 demo credentials).
/// </summary>
internal static class CqgFrames
{
	public const string Login = "run-user";
	public const string RefusedLogin = "refused-user";
	public const int AccountId = 101;
	public const uint ContractId = 1;
	public const string BaseTime = "2026-12-13 00:00:00";
	public const string TakenEmail = "taken@example.org";

	/// <summary>Stands in the frames for the 10-digit client order id the connector sends (its ExtId, counted from
	/// the Unix seconds).</summary>
	private const string ClOrderIdMarker = "CLORDERID%";
	private const string OrigClOrderIdMarker = "ORIGORDER%";

	/// <summary>Stands in the frames for a request id the connector sends (a uint of five varint bytes, as its ids
	/// from the Unix seconds are); its varint bytes become the placeholder "id".</summary>
	private const uint RequestIdMarker = uint.MaxValue;

	/// <summary>A server message as a rules line; the markers become the placeholders of the regex groups.</summary>
	public static string Bin(ServerMsg message)
	{
		var line = new StringBuilder("bin:");
		foreach (var c in System.Text.Encoding.Latin1.GetString(message.SerializeProto()))
			line.Append(c == '\\' ? @"\\" : c < 0x20 || c >= 0x7f ? $"\\x{(int)c:x2}" : c.ToString());
		return line.ToString().Replace(ClOrderIdMarker, "{{cl}}").Replace(OrigClOrderIdMarker, "{{orig}}")
			.Replace(@"\x08\xff\xff\xff\xff\x0f", @"\x08{{id}}");
	}

	public static ContractMetadata Contract() => new ContractMetadata
	{
		ContractId = ContractId,
		ContractSymbol = "F.US.EPZ26",
		Title = "E-Mini S&P500Z26",
		Description = "E-Mini S&P 500, December 2026",
		CorrectPriceScale = 0.25,
		TickSize = 0.25,
		TickValue = 12.5,
		LastTradingDate = (long)TimeSpan.FromDays(5).TotalMilliseconds,
		Currency = "USD",
	};

	public static Quote MakeQuote(Quote.Type type, long scaledPrice, decimal volume, long time = 36_000_000) =>
		new Quote { type = (uint)type, ScaledPrice = scaledPrice, Volume = volume.ToCqgDecimal(), QuoteUtcTime = time };

	private static Order PlacedOrder(string clOrderId) => new Order
	{
		AccountId = AccountId,
		ContractId = ContractId,
		ClOrderId = clOrderId,
		order_type = (uint)Order.OrderType.OrderTypeLmt,
		side = (uint)Order.Side.SideBuy,
		duration = (uint)Order.Duration.DurationGtc,
		ScaledLimitPrice = 17996,
		Qty = 2m.ToCqgDecimal(),
		WhenUtcTimestamp = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc),
	};

	/// <summary>The rules of the conversation: logon (refused for <see cref="RefusedLogin"/>), accounts, balance,
	/// the position snapshot with its contract, market data of the contract, an order working and partly filled,
	/// its cancellation, demo credentials, logoff.</summary>
	public static string Rules()
	{
		var lines = new List<string> { "# the CQG connector's conversation (made by tests/Program.Tests/Cqg/CqgFrames.cs)" };
		void Rule(string head, params ServerMsg[] answers)
		{
			lines.Add(head);
			foreach (var answer in answers)
				lines.Add(Bin(answer));
		}

		Rule("@when " + RefusedLogin, new ServerMsg
		{
			LogonResult = new LogonResult { result_code = (uint)LogonResult.ResultCode.ResultCodeFailure, TextMessage = "Invalid user name or password" },
		});
		Rule("@when " + Login, new ServerMsg
		{
			LogonResult = new LogonResult { result_code = (uint)LogonResult.ResultCode.ResultCodeSuccess, BaseTime = BaseTime },
		});

		var accounts = new AccountsReport();
		var series = new SalesSeries { Number = "S1", Name = "Run series" };
		series.Accounts.Add(new Account { AccountId = AccountId, BrokerageAccountId = "B101", Name = "Run account" });
		var brokerage = new Brokerage();
		brokerage.SalesSeries.Add(series);
		accounts.Brokerages.Add(brokerage);
		var accountsMsg = new ServerMsg();
		accountsMsg.InformationReports.Add(new InformationReport { Id = 1, AccountsReport = accounts });
		Rule(@"@match (?s)^\x0a.*\x1a\x00", accountsMsg);

		var balances = new LastStatementBalancesReport();
		balances.Balances.Add(new Balance { AccountId = AccountId, Currency = "USD", balance = 10000 });
		var balancesMsg = new ServerMsg();
		balancesMsg.InformationReports.Add(new InformationReport { Id = 2, status_code = (uint)InformationReport.StatusCode.StatusCodeSubscribed, LastStatementBalancesReport = balances });
		Rule(@"@match (?s)^\x0a.*\x22\x00", balancesMsg);

		// a symbol search (InformationRequest 5): ESZ6, asked as "E-Mini S&P500Z6", resolves to the contract, any other
		// symbol is not found
		var resolved = new ServerMsg();
		resolved.InformationReports.Add(new InformationReport { Id = RequestIdMarker, SymbolResolutionReport = new SymbolResolutionReport { ContractMetadata = Contract() } });
		Rule(@"@match (?s)^\x0a.\x08(?<id>[\x80-\xff]{4}[\x00-\x0f])\x2a.\x0a.E-Mini S&P500Z6", resolved);
		var notFound = new ServerMsg();
		notFound.InformationReports.Add(new InformationReport { Id = RequestIdMarker, status_code = (uint)InformationReport.StatusCode.StatusCodeNotFound });
		Rule(@"@match (?s)^\x0a.\x08(?<id>[\x80-\xff]{4}[\x00-\x0f])\x2a", notFound);

		var position = new PositionStatus { AccountId = AccountId, ContractId = ContractId, IsSnapshot = true, ContractMetadata = Contract() };
		position.OpenPositions.Add(new OpenPosition { Id = 1, Qty = 2m.ToCqgDecimal(), PriceCorrect = 4490.25 });
		position.PurchaseAndSalesGroups.Add(new PurchaseAndSalesGroup { Id = 1, RealizedProfitLoss = 125.5 });
		var positionMsg = new ServerMsg();
		positionMsg.PositionStatuses.Add(position);
		positionMsg.TradeSnapshotCompletions.Add(new TradeSnapshotCompletion { SubscriptionId = 3 });
		Rule(@"@match (?s)^\x12", positionMsg);

		var subscribed = new ServerMsg();
		subscribed.MarketDataSubscriptionStatuses.Add(new MarketDataSubscriptionStatus
		{
			ContractId = ContractId,
			status_code = (uint)MarketDataSubscriptionStatus.StatusCode.StatusCodeSuccess,
			Level = (uint)MarketDataSubscription.Level.LevelTradesBbaDom,
		});
		var data = new RealTimeMarketData { ContractId = ContractId };
		data.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeBestbid, 17995, 12));
		data.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeBestask, 17996, 7));
		data.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeBid, 17995, 12, 0));
		data.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeBid, 17994, 30, 0));
		data.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeAsk, 17996, 7, 0));
		data.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeAsk, 17997, 25, 0));
		data.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeTrade, 17996, 3, 36_000_500));
		data.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeTrade, 17995, 1, 36_001_000));
		var dataMsg = new ServerMsg();
		dataMsg.RealTimeMarketDatas.Add(data);
		var update = new RealTimeMarketData { ContractId = ContractId };
		update.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeAsk, 17996, 0, 36_002_000));
		update.Quotes.Add(MakeQuote(MarketData2.Quote.Type.TypeAsk, 17995, 4, 0));
		var updateMsg = new ServerMsg();
		updateMsg.RealTimeMarketDatas.Add(update);
		Rule(@"@match (?s)^\x22", subscribed, dataMsg, updateMsg);

		// a new order (OrderRequest 2: NewOrder), answered working and then partly filled under its client id
		var working = new Order2.OrderStatus
		{
			Status = (uint)Shared1.OrderStatus.Status.Working,
			OrderId = "ORD-1",
			StatusUtcTimestamp = new DateTime(2026, 12, 13, 10, 0, 1, DateTimeKind.Utc),
			RemainingQty = 2m.ToCqgDecimal(),
			Order = PlacedOrder(ClOrderIdMarker),
		};
		working.TransactionStatuses.Add(new TransactionStatus { Status = (uint)Shared1.TransactionStatus.Status.AckPlace });
		var workingMsg = new ServerMsg();
		workingMsg.OrderStatuses.Add(working);
		var filled = new Order2.OrderStatus
		{
			Status = (uint)Shared1.OrderStatus.Status.Working,
			OrderId = "ORD-1",
			StatusUtcTimestamp = new DateTime(2026, 12, 13, 10, 0, 2, DateTimeKind.Utc),
			RemainingQty = 1m.ToCqgDecimal(),
			Order = PlacedOrder(ClOrderIdMarker),
		};
		var fill = new TransactionStatus { Status = (uint)Shared1.TransactionStatus.Status.Fill };
		fill.Trades.Add(new Trade
		{
			TradeId = "T-1",
			ContractId = ContractId,
			TradeUtcTimestamp = new DateTime(2026, 12, 13, 10, 0, 2, DateTimeKind.Utc),
			ScaledPrice = 17996,
			Qty = 1m.ToCqgDecimal(),
			Side = (uint)Order.Side.SideBuy,
		});
		filled.TransactionStatuses.Add(fill);
		var filledMsg = new ServerMsg();
		filledMsg.OrderStatuses.Add(filled);
		Rule(@"@match (?s)^\x1a.{1,2}\x08[\x80-\xff]*[\x00-\x7f]\x12.*\x1a\x0a(?<cl>\d{10})", workingMsg, filledMsg);

		// its cancellation (OrderRequest 4: CancelOrder), answered cancelled under the original client id
		var cancelled = new Order2.OrderStatus
		{
			Status = (uint)Shared1.OrderStatus.Status.Cancelled,
			OrderId = "ORD-1",
			StatusUtcTimestamp = new DateTime(2026, 12, 13, 10, 0, 3, DateTimeKind.Utc),
			RemainingQty = 1m.ToCqgDecimal(),
			Order = PlacedOrder(ClOrderIdMarker),
		};
		cancelled.TransactionStatuses.Add(new TransactionStatus { Status = (uint)Shared1.TransactionStatus.Status.AckCancel, OrigClOrderId = OrigClOrderIdMarker });
		var cancelledMsg = new ServerMsg();
		cancelledMsg.OrderStatuses.Add(cancelled);
		Rule(@"@match (?s)^\x1a.{1,2}\x08[\x80-\xff]*[\x00-\x7f]\x22.*\x1a\x0a(?<orig>\d{10})\x22\x0a(?<cl>\d{10})", cancelledMsg);

		// demo credentials (ClientMsg 105, on a socket of their own): refused for a taken e-mail, else given
		var taken = new ServerMsg();
		taken.ObtainDemoCredentialsResults.Add(new ObtainDemoCredentialsResult { result_code = (uint)ObtainDemoCredentialsResult.ResultCode.ResultCodeFailure, TextMessage = "E-mail already used" });
		Rule("@when " + TakenEmail, taken);
		var demo = new ServerMsg();
		demo.ObtainDemoCredentialsResults.Add(new ObtainDemoCredentialsResult { UserName = "demo-user", Password = "demo-pass", TextMessage = "created" });
		Rule(@"@match (?s)^\xca\x06", demo);

		Rule(@"@match (?s)^\xb2\x06", new ServerMsg { LoggedOff = new LoggedOff { logoff_reason = (uint)LoggedOff.LogoffReason.LogoffReasonByRequest } });

		return string.Join("\n", lines) + "\n";
	}
}
