using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BRARIVIA.Binance;
using BRARIVIA.Binance.Common;
using BRARIVIA.Binance.Rest.Commands;
using BRARIVIA.Binance.Rest.Common;
using BRARIVIA.Binance.Rest.Model.TradingRules;
using BRARIVIA.Binance.SystemMessages;
using OBVENO.DataFeedsCore;
using Program.Tests.Bitmex;
using Xunit;
using OrderTypes = OBVENO.DataFeedsCore.OrderTypes;

namespace Program.Tests.Binance;

/// <summary>
/// The rules the Binance connector's jobs rest on: its stream messages into the platform's orders and positions,
/// the depth book's merging of snapshots and updates, the order-state mapping, and its error paths.
/// </summary>
public sealed class BinanceRulesTests
{
	private const string Folder = "Binance/stand-in";

	/// <summary>
	/// ResetStates is given this id in lowercase below and still resets this security's book.
	/// </summary>
	private static readonly Security Btc = new Security { SecurityId = "BTCUSDT@BINANCEFUTURES", Code = "BTCUSDT" };

	private static MarketDepth Level(MarketDataType side, decimal price, decimal volume) =>
		new MarketDepth { Security = Btc, Type = side, Price = price, Volume = volume };

	private static string[] Text(IEnumerable<MarketDepth> levels) => levels.Select(l => $"{l.Type} {l.Volume}@{l.Price}").ToArray();

	/// <summary>
	/// The parser is set to the futures API before it parses, so the text is read as a futures
	/// user-stream message.
	/// </summary>
	private static BaseResponse UserStream(string json)
	{
		var channel = new StreamMessage();
		channel.SetApiType(ApiTypes.Futures);
		return channel.Parse(json);
	}

	/// <summary>
	/// Every report is a SELL with price 61000, stop price 62000, cumulative fill 0 and exchange id
	/// 9100. The caller picks the client id, type, execution, status, quantity and last fill.
	/// </summary>
	private static string OrderReport(string clientId, string type, string execution, string status, string quantity, string lastFilled) =>
		"{\"e\":\"ORDER_TRADE_UPDATE\",\"E\":1765620005000,\"T\":1765620005000,\"o\":{\"s\":\"BTCUSDT\",\"c\":\"" + clientId + "\",\"S\":\"SELL\",\"o\":\"" + type +
		"\",\"f\":\"GTC\",\"q\":\"" + quantity + "\",\"p\":\"61000.0\",\"ap\":\"0\",\"sp\":\"62000.0\",\"x\":\"" + execution + "\",\"X\":\"" + status +
		"\",\"i\":9100,\"l\":\"" + lastFilled + "\",\"z\":\"0\",\"L\":\"61000.0\",\"T\":1765620005000,\"t\":0,\"m\":false,\"R\":false}}";

	[Fact]
	public void Depth_updates_before_the_snapshot_wait_for_it_those_it_covers_are_dropped_and_later_ones_apply()
	{
		var merger = new MarketDepthMerger();

		// Update 999 arrives before any snapshot, so nothing is returned and it is held back.
		// Snapshot 1000 covers 999, so the held bid of 5 is dropped and only the snapshot's levels
		// come back. Update 1001 is newer and applies; volume 0 means the ask at 101 is removed.
		var queued = merger.MergeDepth(Btc, 999, Array.Empty<MarketDepth>(), new[] { Level(MarketDataType.Bid, 100m, 5m) }, false);
		var snapshot = merger.MergeDepth(Btc, 1000, new[] { Level(MarketDataType.Bid, 100m, 3m), Level(MarketDataType.Ask, 101m, 4m) }, Array.Empty<MarketDepth>(), true);
		var update = merger.MergeDepth(Btc, 1001, Array.Empty<MarketDepth>(), new[] { Level(MarketDataType.Ask, 101m, 0m) }, false);

		Assert.Empty(queued);
		Assert.Equal(new[] { "Bid 3@100", "Ask 4@101" }, Text(snapshot));
		Assert.Equal(new[] { "Ask 0@101" }, Text(update));
	}

	[Fact]
	public void A_depth_update_newer_than_the_snapshot_that_came_before_it_applies_with_the_snapshot()
	{
		var merger = new MarketDepthMerger();

		// This update is numbered 1001, above the later snapshot's 1000, so it is returned right
		// after the snapshot's own levels.
		merger.MergeDepth(Btc, 1001, Array.Empty<MarketDepth>(), new[] { Level(MarketDataType.Bid, 99m, 2m) }, false);
		var snapshot = merger.MergeDepth(Btc, 1000, new[] { Level(MarketDataType.Bid, 100m, 3m) }, Array.Empty<MarketDepth>(), true);

		Assert.Equal(new[] { "Bid 3@100", "Bid 2@99" }, Text(snapshot));
	}

	[Fact]
	public void After_a_reset_the_old_levels_the_new_snapshot_lacks_or_moves_to_the_other_side_are_removed_first()
	{
		var merger = new MarketDepthMerger();
		merger.MergeDepth(Btc, 1000, new[] { Level(MarketDataType.Bid, 100m, 3m), Level(MarketDataType.Bid, 99m, 1m) }, Array.Empty<MarketDepth>(), true);

		// After the reset, the book still holds the bids at 100 and 99. The new snapshot lists 100
		// only as an ask. So both old bids are sent with volume 0 (99, then 100) before the new
		// ask.
		merger.ResetStates(new[] { "btcusdt@binancefutures" });
		var snapshot = merger.MergeDepth(Btc, 2000, new[] { Level(MarketDataType.Ask, 100m, 2m) }, Array.Empty<MarketDepth>(), true);

		Assert.Equal(new[] { "Bid 0@99", "Bid 0@100", "Ask 2@100" }, Text(snapshot));
	}

	[Fact]
	public void Exchange_order_statuses_map_to_the_platforms_order_states()
	{
		// Every value of the enum is mapped, so a status added to OrderStatuses makes the
		// dictionaries differ, or ToOrderState throw, until the status is listed here.
		var states = Enum.GetValues<OrderStatuses>().ToDictionary(s => s, s => s.ToOrderState());

		Assert.Equal(new Dictionary<OrderStatuses, OrderStates>
		{
			[OrderStatuses.New] = OrderStates.Active,
			[OrderStatuses.PartiallyFilled] = OrderStates.Active,
			[OrderStatuses.Filled] = OrderStates.Done,
			[OrderStatuses.Canceled] = OrderStates.Done,
			[OrderStatuses.PendingCancel] = OrderStates.Active,
			[OrderStatuses.Rejected] = OrderStates.Failed,
			[OrderStatuses.Expired] = OrderStates.Done,
		}, states);
	}

	[Fact]
	public void A_client_order_id_gives_back_the_order_number_without_the_accounts_broker_prefix()
	{
		// Each API type strips its own prefix. A text without the futures prefix gives null.
		Assert.Equal(123L, "x-hAJA7Gid123".ToExtId(ApiTypes.Futures));
		Assert.Equal(456L, "x-IUiGZark456".ToExtId(ApiTypes.Spot));
		Assert.Null("none".ToExtId(ApiTypes.Futures));
	}

	[Fact]
	public void Order_reports_lower_the_unfilled_by_the_last_fill_and_an_expired_stop_without_expiry_stays_active()
	{
		using var server = new StandIn(Folder);
		var connector = new ConnectorWithAnswers();
		BinanceConnectorTests.Connected(server, connector);
		BinanceConnectorTests.WaitUntil(() => connector.Orders.Count() == 2);

		connector.Answer(UserStream(OrderReport("x-hAJA7Gid9200", "LIMIT", "NEW", "NEW", "0.010", "0")));
		// The second report of 9200 has a last fill of 0.004, so its unfilled goes from 0.010 to
		// 0.006. It stays Active as partially filled.
		connector.Answer(UserStream(OrderReport("x-hAJA7Gid9200", "LIMIT", "TRADE", "PARTIALLY_FILLED", "0.010", "0.004")));
		// An expired STOP_MARKET stays Active as a Stop with its trigger from "sp" (62000). An
		// expired LIMIT is Done.
		connector.Answer(UserStream(OrderReport("x-hAJA7Gid9201", "STOP_MARKET", "EXPIRED", "EXPIRED", "0.010", "0")));
		connector.Answer(UserStream(OrderReport("x-hAJA7Gid9202", "LIMIT", "EXPIRED", "EXPIRED", "0.010", "0")));

		BinanceConnectorTests.WaitUntil(() => connector.Orders.Count() == 5);
		// Ids from 9200 select only the injected orders. Sorting puts them in the order 9200,
		// 9201, 9202.
		var orders = connector.Orders.Where(o => o.ExtId >= 9200).OrderBy(o => o.ExtId).ToArray();
		Assert.Equal(new[]
		{
			(OrderStates.Active, 0.006m, OrderTypes.Limit),
			(OrderStates.Active, 0.010m, OrderTypes.Stop),
			(OrderStates.Done, 0.010m, OrderTypes.Limit),
		}, orders.Select(o => (o.State, o.Unfilled, o.Type)));
		Assert.Equal(62000m, orders[1].TriggerPrice);
		Assert.All(orders, o => Assert.Equal(OrderDirections.Sell, o.Direction));
		connector.Disconnect();
	}

	[Fact]
	public void A_position_update_of_the_stream_takes_its_margins_from_the_leverage_bracket()
	{
		using var server = new StandIn(Folder);
		var connector = new ConnectorWithAnswers();
		BinanceConnectorTests.Connected(server, connector);
		BinanceConnectorTests.WaitUntil(() => connector.Positions.Any(p => p.Volume == 0.010m) && connector.Orders.Count() == 2);

		// The update has two entries: BOTH at -0.100, isolated with wallet 400, and a LONG entry
		// of 1. The assertions below expect the LONG entry to add no second position.
		connector.Answer(UserStream("""{"e":"ACCOUNT_UPDATE","E":1765620006000,"T":1765620006000,"a":{"m":"ORDER","P":[{"s":"BTCUSDT","pa":"-0.100","ep":"60000.0","cr":"0","up":"0","mt":"isolated","iw":"400.0","ps":"BOTH"},{"s":"BTCUSDT","pa":"1","ep":"1","mt":"cross","iw":"0","ps":"LONG"}]}}"""));

		BinanceConnectorTests.WaitUntil(() => connector.Positions.Single().Risk?.IsIsolated == true);
		var position = connector.Positions.Single();
		var risk = position.Risk;
		Assert.Equal((-0.100m, 60000m), (position.Volume, position.AveragePrice));
		// Notional 6000 falls in the first bracket (cap 50000, ratio 0.004, cum 0): maintenance 24; at 20x the
		// initial margin is 300; isolated, so the liquidation price is (400 - (-0.1 × 60000)) / (0.1 × 0.004 + 0.1).
		Assert.Equal((true, 400m, 300m, 24m), ((bool)risk.IsIsolated, (decimal)risk.Margin, (decimal)risk.InitialMargin, (decimal)risk.MaintenanceMargin));
		// The numerator is 400 + 6000 = 6400 and the denominator is 0.0004 + 0.1 = 0.1004.
		Assert.Equal(6400m / 0.1004m, (decimal)risk.LiquidationPrice);
		connector.Disconnect();
	}

	[Fact]
	public void An_error_answer_fails_a_pending_order_and_is_a_refused_cancel_of_a_done_one()
	{
		using var server = new StandIn(Folder);
		var connector = new ConnectorWithAnswers();
		BinanceConnectorTests.Connected(server, connector);
		var failed = new BlockingCollection<(string, Order)>();
		var cancelFailed = new BlockingCollection<(string, Order)>();
		connector.OrdersRegisterFailed += (m, o) => failed.Add((m, o));
		connector.OrdersCancelFailed += (m, o) => cancelFailed.Add((m, o));
		// Waiting until 9001 is Done means the second error answer concerns an order that has
		// already finished.
		BinanceConnectorTests.WaitUntil(() => connector.Orders.Any(o => o.ExtId == 9001 && o.State == OrderStates.Done));
		var order = new Order
		{
			Security = connector.Securities.Single(s => s.Code == "BTCUSDT"),
			Portfolio = connector.Portfolios.Single(),
			Direction = OrderDirections.Buy,
			Type = OrderTypes.Limit,
			QuantityToFill = 0.002m,
			Price = 59500m,
		};
		connector.RegisterOrder(order);

		// Both answers carry the Order command type and name their order through Data. The order's
		// state decides which event fires: the new order is still pending, so it is a register
		// failure; 9001 is done, so it is a refused cancel.
		connector.Answer(new ErrorResponse { Code = -2019, Message = "Margin is insufficient.", CommandType = CommandType.Order, Data = order.ExtId, ApiType = ApiTypes.Futures });
		connector.Answer(new ErrorResponse { Code = -2011, Message = "Unknown order sent.", CommandType = CommandType.Order, Data = 9001L, ApiType = ApiTypes.Futures });

		Assert.True(failed.TryTake(out var error, TimeSpan.FromSeconds(10)));
		Assert.Equal(("Margin is insufficient.", order.ExtId, OrderStates.Failed), (error.Item1, error.Item2.ExtId, error.Item2.State));
		Assert.True(cancelFailed.TryTake(out var refused, TimeSpan.FromSeconds(10)));
		Assert.Equal(("Unknown order sent.", 9001L, OrderStates.Done), (refused.Item1, refused.Item2.ExtId, refused.Item2.State));
		// This check shows that the -2011 answer was not also reported as a register failure.
		Assert.Empty(failed);
		connector.Disconnect();
	}

	[Fact]
	public async Task A_request_without_an_answer_comes_back_as_an_error_of_its_command()
	{
		using var server = new StandIn(Folder);
		using var client = new BinanceRestClient($"http://127.0.0.1:{server.Port}", "test-key", "test-secret");

		// UserData comes back as the error's Data, and the Margin API type routes the request to
		// the sapi margin path.
		var response = await client.SendCommand(new CancelOrder { Symbol = "BTCUSDT", OrderId = 1, UserData = 77L }, ApiTypes.Margin);

		var error = Assert.IsType<ErrorResponse>(response);
		Assert.Equal((404, "Not Found", CommandType.Order, (object)77L, ApiTypes.Margin, MessageChannelTypes.Error), (error.Code, error.Message, error.CommandType, error.Data, error.ApiType, error.ChannelType));
		Assert.Contains(server.HttpRequests, r => r.StartsWith("DELETE //sapi/v1/margin/order?symbol=BTCUSDT&orderId=1&timestamp="));
	}

	[Fact]
	public void Only_ban_and_too_many_requests_answers_are_rate_limit_answers()
	{
		var manager = new RateLimitManager();
		// Only Futures gets a limiter. The 429 on Futures is handled and the 400 on Spot returns
		// quietly, but a 400 on Futures throws.
		manager.AddLimiter(ApiTypes.Futures, new RateLimit { RateLimitType = RateLimitTypes.Requests, Interval = LimitIntervals.Minute, Limit = 2400 });

		manager.HandleRateLimitResponse(ApiTypes.Futures, new ErrorResponse { Code = 429 });
		manager.HandleRateLimitResponse(ApiTypes.Spot, new ErrorResponse { Code = 400 });

		Assert.Throws<ArgumentOutOfRangeException>(() => manager.HandleRateLimitResponse(ApiTypes.Futures, new ErrorResponse { Code = 400 }));
	}

	[Fact]
	public void Market_stream_messages_are_told_apart_by_the_end_of_their_stream_name_and_another_is_refused()
	{
		var channel = new StreamSubscription();
		channel.SetApiType(ApiTypes.Futures);

		// The part of the stream name after "/" picks the message type: "markPrice" is read as a
		// MarkPriceMessage. The next lines show that kline_1m and a name ending in "@aggTrade" are
		// refused with ArgumentOutOfRangeException.
		var mark = channel.Parse("""{"stream":"btcusdt/markPrice","data":{"e":"markPriceUpdate","E":1765620002300,"s":"BTCUSDT","p":"60000.05","i":"60001.00","P":"60000.50","r":"0.0001","T":1765641600000}}""");

		var message = Assert.IsType<BRARIVIA.Binance.WebSocket.Model.MarkPriceMessage>(mark);
		Assert.Equal((MessageChannelTypes.MarkPrice, ApiTypes.Futures, 60000.05m, 60001.00m), (message.ChannelType, message.ApiType, message.Data.MarkPrice, message.Data.IndexPrice));
		Assert.Throws<ArgumentOutOfRangeException>(() => channel.Parse("""{"stream":"btcusdt/kline_1m","data":{}}"""));
		Assert.Throws<ArgumentOutOfRangeException>(() => channel.Parse("""{"stream":"btcusdt@aggTrade","data":{}}"""));
	}

	/// <summary>The connector, with a way to hand it a message as its streams and REST client do.</summary>
	private sealed class ConnectorWithAnswers : BinanceConnector
	{
		/// <summary>
		/// Enqueue is the connector's own queue entry point, and messages are handled
		/// asynchronously. That is why the tests use WaitUntil after calling Answer.
		/// </summary>
		public void Answer(BaseResponse message) => Enqueue(message);
	}
}
