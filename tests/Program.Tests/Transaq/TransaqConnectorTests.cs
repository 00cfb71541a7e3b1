/*
 * Hands Transaq XML messages straight to the connector through FedConnector, which calls the
 * protected OnProcess, so no connection or server is involved. Each test subscribes to the
 * connector's events, feeds messages in a fixed order and checks what was raised. Orders, trades
 * and quotes name their security only by secid, so a securities message is fed first. The last two
 * tests call FeedExtensions.ToOrderState and DepthBook directly.
 */
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Transaq;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Xunit;

namespace Program.Tests.Transaq;

/// <summary>The connector's jobs, run with the XML messages of a run's input: securities, orders, own trades, the book, errors.</summary>
public sealed class TransaqConnectorTests
{
	/// <summary>
	/// The subclass exists only to reach OnProcess, the connector's handler for one raw message.
	/// </summary>
	private sealed class FedConnector : TransaqConnector
	{
		public void Feed(string xml) => this.OnProcess(xml);
	}

	[Fact]
	public void Messages_become_the_platforms_securities_orders_trades_and_depth()
	{
		var connector = new FedConnector();
		var securities = new List<Security>();
		var orders = new List<Order>();
		var myTrades = new List<MyTrade>();
		var depths = new List<MarketDepth>();
		connector.NewSecurities += s => securities.AddRange(s);
		connector.NewOrders += o => orders.AddRange(o);
		connector.NewMyTrades += t => myTrades.AddRange(t);
		connector.MarketDepthsUpdate += d => depths.AddRange(d);

		// Secid 7 becomes SBER on TQBR, with a step of 0.01 and a lot of 10. Later messages refer
		// to it only by that secid.
		connector.Feed("<securities><security secid=\"7\" active=\"true\"><seccode>SBER</seccode><board>TQBR</board><shortname>Сбербанк</shortname><minstep>0.01</minstep><lotsize>10</lotsize><point_cost>1</point_cost></security></securities>");
		// The transactionid 5123 becomes the order's ExtId, while orderno 900 is the number the
		// trade below refers to.
		connector.Feed("<orders><order transactionid=\"5123\"><orderno>900</orderno><secid>7</secid><client>C1</client><status>active</status><buysell>S</buysell><price>250.5</price><quantity>3</quantity><balance>3</balance></order></orders>");
		// The trade names orderno 900, and the assert on trade.Order.ExtId being 5123 proves it
		// was linked to the order above. The ?? 0 turns a missing link into a failed comparison
		// instead of a null reference.
		connector.Feed("<trades><trade><secid>7</secid><tradeno>77</tradeno><orderno>900</orderno><client>C1</client><buysell>S</buysell><time>13.12.2026 10:00:00</time><price>250.5</price><quantity>2</quantity></trade></trades>");
		// A quote with buy becomes a Bid and a quote with sell becomes an Ask, in the order the
		// quotes appear.
		connector.Feed("<quotes><quote secid=\"7\"><price>250.4</price><buy>5</buy></quote><quote secid=\"7\"><price>250.6</price><sell>4</sell></quote></quotes>");

		var sber = Assert.Single(securities);
		Assert.Equal(("SBER", "TQBR", SecType.Stock, 0.01m, 10m), (sber.Code, sber.Exchange, sber.Type, sber.TickSize, sber.LotSize));
		var order = Assert.Single(orders);
		Assert.Equal((5123L, OrderStates.Active, OrderDirections.Sell, OrderTypes.Limit, 250.5m, 3m), (order.ExtId, order.State, order.Direction, order.Type, order.Price, order.QuantityToFill));
		var trade = Assert.Single(myTrades);
		Assert.Equal((5123L, 250.5m, 2m), (trade.Order?.ExtId ?? 0, trade.Price, trade.Volume));
		Assert.Equal(new[] { (MarketDataType.Bid, 250.4m, 5m), (MarketDataType.Ask, 250.6m, 4m) }, depths.Select(d => (d.Type, d.Price, d.Volume)));
	}

	[Fact]
	public void A_futures_expiry_months_ahead_becomes_the_securitys_expiration()
	{
		var connector = new FedConnector();
		var securities = new List<Security>();
		connector.NewSecurities += s => securities.AddRange(s);
		// The expiry is taken from today's date, so it is always 180 days ahead whenever the test
		// runs. It is written in the feed's dd.MM.yyyy form.
		var expiry = System.DateTime.Today.AddDays(180);

		connector.Feed($"<securities><security secid=\"9\"><seccode>SiU7</seccode><board>FUT</board><expdate>{expiry:dd.MM.yyyy}</expdate></security></securities>");

		// Today has no time part, so the parsed date must equal it exactly.
		Assert.Equal(expiry, Assert.Single(securities).Expiration);
	}

	[Fact]
	public void A_refused_transaction_fails_its_order()
	{
		var connector = new FedConnector();
		var changed = new List<OrderStates>();
		connector.OrderChanged += o => changed.Add(o.State);
		connector.Feed("<securities><security secid=\"7\"><seccode>SBER</seccode><board>TQBR</board></security></securities>");
		connector.Feed("<orders><order transactionid=\"42\"><orderno>1</orderno><secid>7</secid><client>C1</client><status>active</status><price>1</price><quantity>1</quantity></order></orders>");
		// The processed reply carries an error for transactionid 42, the one the order above was
		// reported with, so that order's last reported state must be Failed.
		connector.Feed("<processed transactionid=\"42\" error=\"Недостаточно средств\" />");

		Assert.Equal(OrderStates.Failed, changed.Last());
	}

	[Fact]
	public void An_accepted_transaction_binds_the_servers_reports_to_the_order()
	{
		var connector = new FedConnector();
		var orders = new List<Order>();
		connector.NewOrders += o => orders.AddRange(o);
		connector.Feed("<securities><security secid=\"7\"><seccode>SBER</seccode><board>TQBR</board></security></securities>");
		// Here the processed reply arrives before any order report. Its extid 31, and not the
		// transactionid 880, ends up as the ExtId of the order that the later report binds to.
		connector.Feed("<processed transactionid=\"880\" extid=\"31\" />");
		connector.Feed("<orders><order transactionid=\"880\"><orderno>2</orderno><secid>7</secid><client>C1</client><status>matched</status><price>1</price><quantity>1</quantity></order></orders>");

		var order = Assert.Single(orders);
		// The status "matched" maps to None, as the status theory below also shows.
		Assert.Equal((31L, OrderStates.None), (order.ExtId, order.State));
	}

	[Fact]
	public void An_own_trade_keeps_the_time_the_server_gives()
	{
		var connector = new FedConnector();
		var myTrades = new List<MyTrade>();
		connector.NewMyTrades += t => myTrades.AddRange(t);
		connector.Feed("<securities><security secid=\"7\"><seccode>SBER</seccode><board>TQBR</board></security></securities>");
		connector.Feed("<trades><trade><secid>7</secid><tradeno>77</tradeno><orderno>900</orderno><client>C1</client><buysell>B</buysell><time>13.12.2026 10:00:00</time><price>250.5</price><quantity>2</quantity></trade></trades>");

		// The time is compared as written in the message, so the connector must not shift it to
		// another time zone.
		Assert.Equal(new System.DateTime(2026, 12, 13, 10, 0, 0), Assert.Single(myTrades).Time);
	}

	[Fact]
	public void A_level_that_changes_side_leaves_its_earlier_update_as_it_was_delivered()
	{
		var connector = new FedConnector();
		var depths = new List<MarketDepth>();
		connector.MarketDepthsUpdate += d => depths.AddRange(d);
		connector.Feed("<securities><security secid=\"7\"><seccode>SBER</seccode><board>TQBR</board></security></securities>");
		connector.Feed("<quotes><quote secid=\"7\"><price>250.5</price><buy>5</buy></quote></quotes>");
		connector.Feed("<quotes><quote secid=\"7\"><price>250.5</price><sell>3</sell></quote></quotes>");

		// Price 250.5 moves from the bid side to the ask side. The expected sequence is the
		// original Bid 5 unchanged, then a Bid of 0 clearing the old side, then Ask 3.
		Assert.Equal(new[] { (MarketDataType.Bid, 5m), (MarketDataType.Bid, 0m), (MarketDataType.Ask, 3m) }, depths.Select(d => (d.Type, d.Volume)));
	}

	/// <summary>
	/// The theory pins one state for each status. Note that reject_cancel maps to Active, since the
	/// order is still live, and matched maps to None.
	/// </summary>
	[Theory]
	[InlineData("active", OrderStates.Active)]
	[InlineData("matched", OrderStates.None)]
	[InlineData("ok", OrderStates.Done)]
	[InlineData("cancelled", OrderStates.Done)]
	[InlineData("rejected", OrderStates.Failed)]
	[InlineData("reject_cancel", OrderStates.Active)]
	public void Order_status_maps_to_the_platforms_state(string status, OrderStates expected)
		=> Assert.Equal(expected, FeedExtensions.ToOrderState(status));

	[Fact]
	public void A_moved_level_clears_its_old_side_and_a_minus_one_deletes_it()
	{
		// Going by the asserts, ApplyUpdate takes the security id, time, price, buy volume and
		// sell volume: (5, 0) gives a bid and (0, 3) gives an ask.
		var book = new DepthBook();
		var time = new System.DateTime(2026, 12, 13, 10, 0, 0);
		book.ApplyUpdate(7, time, 100m, 5, 0);
		// Draining the first snapshot means the next call yields only what changed after it.
		book.EnumerateSnapshots().ToArray();
		book.ApplyUpdate(7, time, 100m, 0, 3);

		// A snapshot is one tuple per security id, here id 7, with its changed levels.
		var moved = Assert.Single(book.EnumerateSnapshots());
		Assert.Equal(7, moved.Item1);
		Assert.Equal(new[] { (MarketDataType.Bid, 0m), (MarketDataType.Ask, 3m) }, moved.Item2.Select(d => (d.Type, d.Volume)));

		// A -1 deletes the level at 100, now an ask, which is reported as Ask 0. The -1 at 101, a
		// price never set, adds nothing, so the snapshot holds one entry.
		book.ApplyUpdate(7, time, 100m, -1, 0);
		book.ApplyUpdate(7, time, 101m, -1, 0);
		var deleted = Assert.Single(book.EnumerateSnapshots());
		Assert.Equal(new[] { (MarketDataType.Ask, 0m) }, deleted.Item2.Select(d => (d.Type, d.Volume)));
	}
}
