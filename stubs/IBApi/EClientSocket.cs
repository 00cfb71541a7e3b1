// Stand-in for the IB API client library (IBApi): the client socket. No host program is behind it: it keeps the
// session's contracts, orders, executions and positions itself and answers each request through the wrapper's
// callbacks from what the request carried (connect: next valid id and the account; contract details for the contract
// asked; an order: its status, its resting level in the book, its fills against opposite orders; a cancel: Cancelled).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IBApi
{
	public class EClientSocket
	{
		private readonly ConcurrentQueue<Action<EWrapper>> _answers = new();
		private readonly object _sync = new();
		private readonly Dictionary<string, Contract> _contracts = new();
		private readonly List<(Contract Contract, Order Order, OrderState State, double Filled)> _orders = new();
		private readonly List<(Contract Contract, Execution Execution)> _executions = new();
		private readonly Dictionary<string, (Contract Contract, double Position, double AvgCost, double Realized, double Last)> _positions = new();
		private readonly List<(int ReqId, string LocalSymbol, string Kind)> _streams = new();
		private readonly Dictionary<int, (int Bids, int Asks)> _sentLevels = new();
		private EReaderSignal _signal;
		private bool _connected, _positionsFollowed;
		private string _account;
		private int _clientId, _permId, _execId;
		private double _cash;

		/// <summary>
		/// The signal argument is not kept here, unlike IB's client, which stores it; answers wait
		/// in the queue until EReader.Start attaches a signal.
		/// </summary>
		public EClientSocket(EWrapper wrapper, EReaderSignal signal)
		{
			Wrapper = wrapper;
		}

		internal EWrapper Wrapper { get; }

		internal void Attach(EReaderSignal signal)
		{
			_signal = signal;
			if (!_answers.IsEmpty)
				_signal.issueSignal();
		}

		internal bool TryTake(out Action<EWrapper> answer) => _answers.TryDequeue(out answer);

		private void Answer(Action<EWrapper> answer)
		{
			_answers.Enqueue(answer);
			_signal?.issueSignal();
		}

		public bool IsConnected() => _connected;

		/// <summary>Only this machine can be reached: the account is named after the client id.</summary>
		public void eConnect(string host, int port, int clientId)
		{
			// Nothing is opened: a loopback host and a positive port are all this checks, and
			// nextValidId is always 1, where IB's client connects to TWS or the Gateway, which
			// chooses the id.
			if (host is not ("127.0.0.1" or "localhost") || port <= 0)
			{
				Answer(w => w.error(-1, 502, $"Couldn't connect to {host}:{port}"));
				return;
			}

			_connected = true;
			_clientId = clientId;
			_account = "DU" + clientId.ToString(CultureInfo.InvariantCulture);
			Answer(w => w.nextValidId(1));
			Answer(w => w.managedAccounts(_account));
		}

		public void eDisconnect(bool resetState)
		{
			if (!_connected)
				return;
			_connected = false;
			Answer(w => w.connectionClosed());
		}

		public void Close() => eDisconnect(false);

		/// <summary>
		/// The body is empty here; IB's client sends this on to switch between live, frozen,
		/// delayed and delayed-frozen data.
		/// </summary>
		public void reqMarketDataType(int marketDataType)
		{
		}

		/// <summary>
		/// Any non-empty symbol is taken as a contract and made known, unlike TWS, which answers
		/// error 200 for a contract it cannot find; MinTick and Multiplier here depend on SecType
		/// alone.
		/// </summary>
		public void reqContractDetails(int reqId, Contract contract)
		{
			var code = string.IsNullOrEmpty(contract.LocalSymbol) ? contract.Symbol : contract.LocalSymbol;
			if (string.IsNullOrEmpty(code))
			{
				Answer(w => w.error(reqId, 200, "No security definition has been found for the request"));
				return;
			}

			var known = Known(contract);
			var details = new ContractDetails
			{
				Contract = known,
				MarketName = known.Symbol,
				MinTick = known.SecType == "FUT" ? 0.25 : 0.01,
				TimeZoneId = "UTC",
			};
			Answer(w => w.contractDetails(reqId, details));
			Answer(w => w.contractDetailsEnd(reqId));
		}

		/// <summary>The contract as this session knows it, under a number of its own.</summary>
		private Contract Known(Contract contract)
		{
			var code = string.IsNullOrEmpty(contract.LocalSymbol) ? contract.Symbol : contract.LocalSymbol;
			lock (_sync)
			{
				if (!_contracts.TryGetValue(code, out var known))
				{
					var secType = string.IsNullOrEmpty(contract.SecType) ? "STK" : contract.SecType;
					known = new Contract
					{
						ConId = _contracts.Count + 1,
						LocalSymbol = code,
						Symbol = string.IsNullOrEmpty(contract.Symbol) ? code : contract.Symbol,
						SecType = secType,
						Exchange = string.IsNullOrEmpty(contract.Exchange) ? "SMART" : contract.Exchange,
						Currency = string.IsNullOrEmpty(contract.Currency) ? "USD" : contract.Currency,
						Multiplier = secType == "FUT" ? "50" : null,
					};
					_contracts.Add(code, known);
				}

				return known;
			}
		}

		public void requestFA(int faDataType)
		{
			// One account and no advisor groups: the list of allocations is empty.
			Answer(w => w.receiveFA(faDataType, "<ListOfAllocations></ListOfAllocations>"));
		}

		public void reqPositions()
		{
			lock (_sync)
			{
				_positionsFollowed = true;
				foreach (var p in _positions.Values)
					Answer(w => w.position(_account, p.Contract, p.Position, p.AvgCost));
			}

			Answer(w => w.positionEnd());
		}

		public void reqCompletedOrders(bool apiOnly)
		{
			lock (_sync)
				foreach (var o in _orders.Where(o => o.State.Status is "Filled" or "Cancelled"))
					Answer(w => w.completedOrder(o.Contract, o.Order, o.State));
			Answer(w => w.completedOrdersEnd());
		}

		public void reqAllOpenOrders()
		{
			lock (_sync)
				foreach (var o in _orders.Where(o => o.State.Status == "Submitted"))
					Answer(w => w.openOrder(o.Order.OrderId, o.Contract, o.Order, o.State));
			Answer(w => w.openOrderEnd());
		}

		/// <summary>
		/// The filter is ignored and every execution of the session is sent, where IB's
		/// reqExecutions returns only those that match the filter.
		/// </summary>
		public void reqExecutions(int reqId, ExecutionFilter filter)
		{
			lock (_sync)
				foreach (var e in _executions)
					Answer(w => w.execDetails(reqId, e.Contract, e.Execution));
			Answer(w => w.execDetailsEnd(reqId));
		}

		/// <summary>Of the tags asked, the stand-in knows the cash: what its fills paid and received.</summary>
		public void reqAccountSummary(int reqId, string group, string tags)
		{
			// This answers once, with the two cash tags and the end; IB keeps an account summary
			// request open and sends updates until it is cancelled.
			foreach (var tag in tags.Split(',').Where(t => t is "MarginCurrentCash" or "TotalCashValue"))
			{
				var cash = _cash.ToString(CultureInfo.InvariantCulture);
				Answer(w => w.accountSummary(reqId, _account, tag, cash, "USD"));
			}

			Answer(w => w.accountSummaryEnd(reqId));
		}

		/// <summary>
		/// This gives one answer only, and its daily figure is unrealized plus realized over all
		/// fills; IB's reqPnL stays subscribed and keeps sending updates until cancelPnL.
		/// </summary>
		public void reqPnL(int reqId, string account, string modelCode)
		{
			lock (_sync)
			{
				var positions = _positions.Values.ToArray();
				var unrealized = positions.Sum(p => p.Position * (p.Last - p.AvgCost));
				var realized = positions.Sum(p => p.Realized);
				Answer(w => w.pnl(reqId, unrealized + realized, unrealized, realized));
			}
		}

		public void reqPnLSingle(int reqId, string account, string modelCode, int conId)
		{
			lock (_sync)
			{
				var p = _positions.Values.FirstOrDefault(x => x.Contract.ConId == conId);
				if (p.Contract == null)
				{
					Answer(w => w.error(reqId, 200, $"No position in contract {conId}"));
					return;
				}

				var unrealized = p.Position * (p.Last - p.AvgCost);
				Answer(w => w.pnlSingle(reqId, (int)p.Position, unrealized + p.Realized, unrealized, p.Realized, p.Position * p.Last));
			}
		}

		/// <summary>"Last" streams the session's fills, "BidAsk" its best resting orders.</summary>
		public void reqTickByTickData(int reqId, Contract contract, string tickType, int numberOfTicks, bool ignoreSize)
		{
			lock (_sync)
			{
				_streams.Add((reqId, Known(contract).LocalSymbol, tickType));
				if (tickType == "BidAsk")
					SendBidAsk(reqId, contract.LocalSymbol);
			}
		}

		/// <summary>The book is the session's resting limit orders, a level per price.</summary>
		public void reqMarketDepth(int tickerId, Contract contract, int numRows, bool isSmartDepth, List<TagValue> mktDepthOptions)
		{
			// numRows is ignored and every level is sent, where IB limits the book to that many
			// rows.
			lock (_sync)
			{
				_streams.Add((tickerId, Known(contract).LocalSymbol, "Depth"));
				SendDepth(tickerId, contract.LocalSymbol);
			}
		}

		public void placeOrder(int id, Contract contract, Order order)
		{
			if (order.TotalQuantity <= 0)
			{
				Answer(w => w.error(id, 201, $"Order rejected - reason: quantity {order.TotalQuantity} is not positive"));
				return;
			}

			// The names accepted here are not IB's order type codes, such as MKT, LMT, STP and STP
			// LMT, which this stub rejects.
			if (order.OrderType is not ("Market" or "Limit" or "Stop" or "StopLimit"))
			{
				Answer(w => w.error(id, 201, $"Order rejected - reason: order type '{order.OrderType}' is not supported"));
				return;
			}

			if (order.OrderType is "Limit" or "StopLimit" && order.LmtPrice <= 0)
			{
				Answer(w => w.error(id, 201, $"Order rejected - reason: limit price {order.LmtPrice} is not positive"));
				return;
			}

			lock (_sync)
			{
				var known = Known(contract);
				order.PermId = ++_permId;
				order.ClientId = _clientId;
				var state = new OrderState { Status = "Submitted" };
				_orders.Add((known, order, state, 0));
				Answer(w => w.openOrder(id, known, order, state));
				Answer(w => w.orderStatus(id, "Submitted", 0, order.TotalQuantity, 0, order.PermId, 0, 0, _clientId, "", 0));
				Match(known);
				Refresh(known.LocalSymbol);
			}
		}

		public void cancelOrder(int orderId)
		{
			lock (_sync)
			{
				var index = _orders.FindIndex(o => o.Order.OrderId == orderId && o.State.Status == "Submitted");
				if (index < 0)
				{
					Answer(w => w.error(orderId, 10147, $"OrderId {orderId} that needs to be cancelled is not found."));
					return;
				}

				var o = _orders[index];
				o.State.Status = "Cancelled";
				Answer(w => w.orderStatus(orderId, "Cancelled", o.Filled, o.Order.TotalQuantity - o.Filled, 0, o.Order.PermId, 0, 0, _clientId, "", 0));
				Refresh(o.Contract.LocalSymbol);
			}
		}

		/// <summary>Fills the working orders of the contract that cross each other, at the older order's price.</summary>
		private void Match(Contract contract)
		{
			while (true)
			{
				var working = _orders.Select((o, i) => (o, i)).Where(x => x.o.Contract == contract && x.o.State.Status == "Submitted" && x.o.Order.OrderType is "Market" or "Limit").ToArray();
				var pair = working.SelectMany(a => working.Where(b => b.i > a.i && b.o.Order.Action != a.o.Order.Action && Crosses(a.o.Order, b.o.Order)), (a, b) => (Older: a, Newer: b)).FirstOrDefault();
				if (pair.Older.o.Order == null)
					return;

				var price = pair.Older.o.Order.OrderType == "Limit" ? pair.Older.o.Order.LmtPrice : pair.Newer.o.Order.LmtPrice;
				var quantity = Math.Min(pair.Older.o.Order.TotalQuantity - pair.Older.o.Filled, pair.Newer.o.Order.TotalQuantity - pair.Newer.o.Filled);
				Fill(pair.Older.i, price, quantity);
				Fill(pair.Newer.i, price, quantity);
				foreach (var s in _streams.Where(s => s.LocalSymbol == contract.LocalSymbol && s.Kind == "Last"))
					Answer(w => w.tickByTickAllLast(s.ReqId, 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), price, (int)quantity));
			}
		}

		private static bool Crosses(Order a, Order b)
		{
			var buy = a.Action == "BUY" ? a : b;
			var sell = a.Action == "BUY" ? b : a;
			if (buy.OrderType == "Market" && sell.OrderType == "Market")
				return false;
			return buy.OrderType == "Market" || sell.OrderType == "Market" || buy.LmtPrice >= sell.LmtPrice;
		}

		private void Fill(int index, double price, double quantity)
		{
			var o = _orders[index];
			o.Filled += quantity;
			_orders[index] = o;
			var remaining = o.Order.TotalQuantity - o.Filled;
			if (remaining == 0)
				o.State.Status = "Filled";

			var signed = o.Order.Action == "BUY" ? quantity : -quantity;
			_cash -= signed * price;
			var execution = new Execution
			{
				OrderId = o.Order.OrderId,
				PermId = o.Order.PermId,
				ExecId = (++_execId).ToString(CultureInfo.InvariantCulture),
				Time = DateTime.Now.ToString("yyyyMMdd  HH:mm:ss", CultureInfo.InvariantCulture),
				AcctNumber = _account,
				Side = o.Order.Action == "BUY" ? "BOT" : "SLD",
				Shares = quantity,
				Price = price,
			};
			_executions.Add((o.Contract, execution));
			Answer(w => w.execDetails(-1, o.Contract, execution));
			// The avgFillPrice argument carries this fill's price, not the average over the
			// order's fills that IB reports.
			Answer(w => w.orderStatus(o.Order.OrderId, o.State.Status, o.Filled, remaining, price, o.Order.PermId, 0, price, _clientId, "", 0));

			_positions.TryGetValue(o.Contract.LocalSymbol, out var p);
			var position = p.Position + signed;
			var realized = p.Realized;
			var avgCost = p.AvgCost;
			if (p.Position != 0 && Math.Sign(p.Position) != Math.Sign(signed))
				realized += Math.Min(Math.Abs(signed), Math.Abs(p.Position)) * (price - p.AvgCost) * Math.Sign(p.Position);
			if (position == 0)
				avgCost = 0;
			else if (Math.Sign(position) != Math.Sign(p.Position))
				avgCost = price;
			else if (Math.Abs(position) > Math.Abs(p.Position))
				avgCost = (p.Position * p.AvgCost + signed * price) / position;
			_positions[o.Contract.LocalSymbol] = (o.Contract, position, avgCost, realized, price);
			if (_positionsFollowed)
				Answer(w => w.position(_account, o.Contract, position, avgCost));
		}

		private void Refresh(string localSymbol)
		{
			foreach (var s in _streams.Where(s => s.LocalSymbol == localSymbol))
			{
				if (s.Kind == "BidAsk")
					SendBidAsk(s.ReqId, localSymbol);
				else if (s.Kind == "Depth")
					SendDepth(s.ReqId, localSymbol);
			}
		}

		private (double Price, double Size)[] Levels(string localSymbol, string action)
		{
			var levels = _orders
				.Where(o => o.Contract.LocalSymbol == localSymbol && o.State.Status == "Submitted" && o.Order.OrderType == "Limit" && o.Order.Action == action)
				.GroupBy(o => o.Order.LmtPrice, o => o.Order.TotalQuantity - o.Filled)
				.Select(g => (Price: g.Key, Size: g.Sum()));
			return (action == "BUY" ? levels.OrderByDescending(l => l.Price) : levels.OrderBy(l => l.Price)).ToArray();
		}

		private void SendBidAsk(int reqId, string localSymbol)
		{
			var bid = Levels(localSymbol, "BUY").FirstOrDefault();
			var ask = Levels(localSymbol, "SELL").FirstOrDefault();
			Answer(w => w.tickByTickBidAsk(reqId, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), bid.Price, ask.Price, (int)bid.Size, (int)ask.Size));
		}

		/// <summary>Side 1 is the bids, 0 the asks; a level is inserted (0), updated (1) or deleted (2) at its position.</summary>
		private void SendDepth(int tickerId, string localSymbol)
		{
			_sentLevels.TryGetValue(tickerId, out var sent);
			var bids = Levels(localSymbol, "BUY");
			var asks = Levels(localSymbol, "SELL");
			SendSide(tickerId, 1, bids, sent.Bids);
			SendSide(tickerId, 0, asks, sent.Asks);
			_sentLevels[tickerId] = (bids.Length, asks.Length);
		}

		private void SendSide(int tickerId, int side, (double Price, double Size)[] levels, int sent)
		{
			for (var i = 0; i < levels.Length; i++)
			{
				var (position, operation, level) = (i, i < sent ? 1 : 0, levels[i]);
				Answer(w => w.updateMktDepth(tickerId, position, operation, side, level.Price, (int)level.Size));
			}

			for (var i = levels.Length; i < sent; i++)
			{
				var position = i;
				Answer(w => w.updateMktDepth(tickerId, position, 2, side, 0, 0));
			}
		}
	}
}
