// Stand-in for the SmartCOM3 COM library (SmartCOM3Lib): the server session. No broker is behind it: it lists the
// instruments of its symbols file (SmartCOM3Lib.symbols.csv beside it), keeps the session's accounts (one per market
// of those instruments, named after the login), orders, trades and positions, and answers each call through its
// events, from what the call carried, on a thread of its own as a COM server does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace SmartCOM3Lib
{
	public delegate void AddParamsRecordHandler(string pcSymbol, DateTime stDateTime, double nOpen, double nHigh, double nLow, double nClose,
		double nLast, double nVolume, double nSize, double nBid, double nAsk, double nBidSize, double nAskSize, double nOpenInt, double nGoBuy,
		double nGoSell, double nGoBase, double nGoBaseBacked, double nHighLimit, double nLowLimit, int nTradingStatus, double nVolatility,
		double nTheorPrice);

	public class StServerClass
	{
		private sealed class Instrument
		{
			public string Symbol, Description, Code, Currency, Isin, Exchange;
			public int Precision, LotSize;
			public double PointCost, StepPrice, PriceMax, PriceMin, Last;
			public DateTime Expiration;
		}

		private sealed class WorkingOrder
		{
			public string Account, Symbol, MyNo, OrderNo;
			public StOrder_Action Action;
			public StOrder_Type Type;
			public StOrder_Validity Validity;
			public StOrder_State State;
			public double Price, Quantity, Stop, Filled;
		}

		private readonly BlockingCollection<Action> _events = new();
		private readonly object _sync = new();
		private readonly List<Instrument> _instruments = new();
		private readonly List<WorkingOrder> _orders = new();
		private readonly List<(string Account, string Symbol, DateTime Time, double Price, double Quantity, string TradeNo, StOrder_Action Action, string OrderNo)> _trades = new();
		private readonly Dictionary<(string Account, string Symbol), (double Quantity, double AvgPrice, double Realized)> _positions = new();
		/// <summary>
		/// Each account's cash starts at zero and moves only by its fills, with no broker funds,
		/// margin or commission behind it, unlike a real account.
		/// </summary>
		private readonly Dictionary<string, double> _cash = new();
		private readonly HashSet<string> _tickListeners = new(), _bidAskListeners = new(), _portfolioListeners = new();
		private string _login;
		private int _orderNo, _tradeNo;

		public StServerClass()
		{
			var file = Path.Combine(AppContext.BaseDirectory, "SmartCOM3Lib.symbols.csv");
			foreach (var line in File.ReadLines(file).Where(l => l.Length > 0 && l[0] != '#'))
			{
				var f = line.Split(';');
				_instruments.Add(new Instrument
				{
					Symbol = f[0], Description = f[1], Code = f[2], Currency = f[3],
					Precision = int.Parse(f[4], CultureInfo.InvariantCulture), LotSize = int.Parse(f[5], CultureInfo.InvariantCulture),
					PointCost = double.Parse(f[6], CultureInfo.InvariantCulture), StepPrice = double.Parse(f[7], CultureInfo.InvariantCulture),
					Isin = f[8], Exchange = f[9], Expiration = DateTime.Parse(f[10], CultureInfo.InvariantCulture),
					PriceMax = double.Parse(f[11], CultureInfo.InvariantCulture), PriceMin = double.Parse(f[12], CultureInfo.InvariantCulture),
				});
			}

			new Thread(() => { foreach (var raise in _events.GetConsumingEnumerable()) raise(); }) { IsBackground = true, Name = "SmartCOM3Lib" }.Start();
		}

		public event Action ConfirmConnect;
		public event Action<string> Disconnect;
		public event Action<int, int, string, string, StPortfolioStatus> AddAccountRecord;
		public event Action<string, double, double, double, double> AddCashLimitRecord;
		public event Action<string, string, double, double, double> AddPositionRecord;
		public event Action<int, int, string, string, string, string, int, int, double, double, string, string, DateTime, double, double> AddSymbolsRecord;
		public event Action<string, DateTime, double, double, string, StOrder_Action> AddLastDealReportRecord;
		public event Action<int, int, string, string, StOrder_State, StOrder_Action, StOrder_Type, StOrder_Validity, double, double, double, double, DateTime, string, string, int> AddOrdersRecord;
		public event Action<int, string> OrderCommand;
		public event Action<int, string, string> PlaceOrderError;
		public event Action<string> MoveMissOrderError;
		public event Action<string> CancelMissOrderError;
		public event Action<int, int, string, string, DateTime, double, double, string, StOrder_Action, string> AddTradesRecord;
		public event Action<string, int, int, double, double, double, double> AddQuotesRecord;
		public event AddParamsRecordHandler AddParamsRecord;

		private void Raise(Action raise) => _events.Add(raise);

		/// <summary>Only this machine's server can be reached, and only with a login and a password.</summary>
		public void connect(string ip, ushort port, string login, string password)
		{
			if (ip is not ("127.0.0.1" or "localhost"))
			{
				Raise(() => Disconnect?.Invoke($"Cannot reach the server {ip}:{port}"));
				return;
			}

			// Any non-empty login and password are accepted here, whereas the real library has the
			// broker's server check them.
			if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
			{
				Raise(() => Disconnect?.Invoke("Wrong login or password"));
				return;
			}

			_login = login;
			Raise(() => ConfirmConnect?.Invoke());
		}

		public void disconnect() => Raise(() => Disconnect?.Invoke("Disconnected by the client"));

		public void GetSymbols()
		{
			for (var i = 0; i < _instruments.Count; i++)
			{
				var (index, s) = (i, _instruments[i]);
				Raise(() => AddSymbolsRecord?.Invoke(index, _instruments.Count, s.Symbol, s.Description, s.Code, s.Currency, s.Precision, s.LotSize,
					s.PointCost, s.StepPrice, s.Isin, s.Exchange, s.Expiration, s.PriceMax, s.PriceMin));
			}
		}

		/// <summary>An account a market: the login, then the market's name.</summary>
		public void GetPrortfolioList()
		{
			var markets = _instruments.Select(s => s.Exchange).Distinct().ToArray();
			foreach (var market in markets)
				Raise(() => AddAccountRecord?.Invoke(0, markets.Length, $"{_login}-{market}", market, StPortfolioStatus.StPortfolioStatus_Broker));
		}

		public void ListenPortfolio(string account)
		{
			lock (_sync)
			{
				_portfolioListeners.Add(account);
				SendPortfolio(account);
				foreach (var p in _positions.Where(p => p.Key.Account == account).ToArray())
					SendPosition(p.Key);
			}
		}

		public void GetMyOrders(int onlyActive, string account)
		{
			lock (_sync)
			{
				// The onlyActive argument is ignored: every order of the account is sent, whatever
				// its state, whereas the real library sends only the working ones when it is set.
				var orders = _orders.Where(o => o.Account == account).ToArray();
				for (var i = 0; i < orders.Length; i++)
					SendOrder(orders[i], i, orders.Length);
			}
		}

		public void GetMyTrades(string account)
		{
			lock (_sync)
			{
				var trades = _trades.Where(t => t.Account == account).ToArray();
				for (var i = 0; i < trades.Length; i++)
				{
					var (index, t) = (i, trades[i]);
					Raise(() => AddTradesRecord?.Invoke(index, trades.Length, t.Account, t.Symbol, t.Time, t.Price, t.Quantity, t.TradeNo, t.Action, t.OrderNo));
				}
			}
		}

		public void ListenTicks(string symbol)
		{
			lock (_sync)
				_tickListeners.Add(symbol);
		}

		public void CancelTicks(string symbol)
		{
			lock (_sync)
				_tickListeners.Remove(symbol);
		}

		public void ListenBidAsks(string symbol)
		{
			lock (_sync)
			{
				_bidAskListeners.Add(symbol);
				SendBook(symbol);
			}
		}

		public void CancelBidAsks(string symbol)
		{
			lock (_sync)
				_bidAskListeners.Remove(symbol);
		}

		/// <summary>The instrument's parameters: its price limits, last price and best prices.</summary>
		public void ListenQuotes(string symbol)
		{
			lock (_sync)
			{
				var s = _instruments.FirstOrDefault(x => x.Symbol == symbol);
				if (s == null)
					return;
				var bid = Levels(symbol, true).FirstOrDefault();
				var ask = Levels(symbol, false).FirstOrDefault();
				Raise(() => AddParamsRecord?.Invoke(symbol, DateTime.Now, 0, 0, 0, 0, s.Last, 0, 0, bid.Price, ask.Price, bid.Size, ask.Size, 0, 0, 0, 0, 0,
					s.PriceMax, s.PriceMin, 0, 0, 0));
			}
		}

		/// <summary>
		/// This has an empty body: ListenQuotes here sends one record and keeps no listener, so
		/// there is nothing to stop, whereas the real library stops a running quote subscription.
		/// </summary>
		public void CancelQuotes(string symbol)
		{
		}

		/// <summary>The cookie is the client's number of the order, and the server's reports carry it as such.</summary>
		public void PlaceOrder(string portfolio, string symbol, StOrder_Action action, StOrder_Type type, StOrder_Validity validity, double price,
			double amount, double stop, int cookie)
		{
			lock (_sync)
			{
				var s = _instruments.FirstOrDefault(x => x.Symbol == symbol);
				var reason = s == null ? $"Unknown symbol {symbol}"
					: !portfolio.EndsWith("-" + s.Exchange, StringComparison.Ordinal) ? $"Portfolio {portfolio} does not trade on {s.Exchange}"
					: amount <= 0 ? $"Amount {amount} is not positive"
					: type is StOrder_Type.StOrder_Type_Limit or StOrder_Type.StOrder_Type_StopLimit && s.PriceMax > 0 && (price < s.PriceMin || price > s.PriceMax)
						? $"Price {price} is outside the limits {s.PriceMin}..{s.PriceMax}"
					: null;
				if (reason != null)
				{
					Raise(() => PlaceOrderError?.Invoke(cookie, cookie.ToString(CultureInfo.InvariantCulture), reason));
					return;
				}

				var order = new WorkingOrder
				{
					Account = portfolio, Symbol = symbol, MyNo = cookie.ToString(CultureInfo.InvariantCulture), Action = action, Type = type,
					Validity = validity, Price = price, Quantity = amount, Stop = stop, State = StOrder_State.StOrder_State_Submited,
				};
				_orders.Add(order);
				Raise(() => OrderCommand?.Invoke(cookie, order.MyNo));
				SendOrder(order, 0, 1);
				order.OrderNo = (++_orderNo).ToString(CultureInfo.InvariantCulture);
				order.State = StOrder_State.StOrder_State_Open;
				SendOrder(order, 0, 1);
				Match(symbol);
				Refresh(symbol);
			}
		}

		public void MoveOrder(string portfolio, string orderid, double targetPrice)
		{
			lock (_sync)
			{
				var order = Working(orderid);
				if (order == null)
				{
					Raise(() => MoveMissOrderError?.Invoke(orderid));
					return;
				}

				order.Price = targetPrice;
				SendOrder(order, 0, 1);
				Match(order.Symbol);
				Refresh(order.Symbol);
			}
		}

		public void CancelOrder(string portfolio, string symbol, string orderid)
		{
			lock (_sync)
			{
				var order = Working(orderid);
				if (order == null)
				{
					Raise(() => CancelMissOrderError?.Invoke(orderid));
					return;
				}

				order.State = StOrder_State.StOrder_State_Cancel;
				SendOrder(order, 0, 1);
				Refresh(symbol);
			}
		}

		private WorkingOrder Working(string myNo)
			=> _orders.FirstOrDefault(o => o.MyNo == myNo && o.State is StOrder_State.StOrder_State_Open or StOrder_State.StOrder_State_Partial);

		private static bool IsBuy(StOrder_Action action) => action is StOrder_Action.StOrder_Action_Buy or StOrder_Action.StOrder_Action_Cover;

		/// <summary>Fills the working market and limit orders of the symbol that cross each other, at the older order's price.</summary>
		private void Match(string symbol)
		{
			while (true)
			{
				// Only Market and Limit orders are matched, and only against this session's own
				// working orders. Stop orders never trigger, and an order with no crossing
				// opposite order rests, even a market one, whereas the real library passes orders
				// to the broker's exchange to be filled or triggered there.
				var working = _orders.Where(o => o.Symbol == symbol && o.State is StOrder_State.StOrder_State_Open or StOrder_State.StOrder_State_Partial
					&& o.Type is StOrder_Type.StOrder_Type_Market or StOrder_Type.StOrder_Type_Limit).ToArray();
				var pair = working.SelectMany(a => working.SkipWhile(b => b != a).Skip(1).Where(b => IsBuy(b.Action) != IsBuy(a.Action) && Crosses(a, b)),
					(a, b) => (Older: a, Newer: b)).FirstOrDefault();
				if (pair.Older == null)
					return;

				var price = pair.Older.Type == StOrder_Type.StOrder_Type_Limit ? pair.Older.Price : pair.Newer.Price;
				var quantity = Math.Min(pair.Older.Quantity - pair.Older.Filled, pair.Newer.Quantity - pair.Newer.Filled);
				Fill(pair.Older, price, quantity);
				Fill(pair.Newer, price, quantity);
				_instruments.First(s => s.Symbol == symbol).Last = price;
				if (_tickListeners.Contains(symbol))
				{
					var (tradeNo, action) = (_tradeNo.ToString(CultureInfo.InvariantCulture), pair.Newer.Action);
					Raise(() => AddLastDealReportRecord?.Invoke(symbol, DateTime.Now, price, quantity, tradeNo, action));
				}
			}
		}

		private static bool Crosses(WorkingOrder a, WorkingOrder b)
		{
			var (buy, sell) = IsBuy(a.Action) ? (a, b) : (b, a);
			if (buy.Type == StOrder_Type.StOrder_Type_Market && sell.Type == StOrder_Type.StOrder_Type_Market)
				return false;
			return buy.Type == StOrder_Type.StOrder_Type_Market || sell.Type == StOrder_Type.StOrder_Type_Market || buy.Price >= sell.Price;
		}

		private void Fill(WorkingOrder order, double price, double quantity)
		{
			order.Filled += quantity;
			order.State = order.Filled < order.Quantity ? StOrder_State.StOrder_State_Partial : StOrder_State.StOrder_State_Filled;
			var tradeNo = (++_tradeNo).ToString(CultureInfo.InvariantCulture);
			var trade = (order.Account, order.Symbol, DateTime.Now, price, quantity, tradeNo, order.Action, order.OrderNo);
			_trades.Add(trade);
			SendOrder(order, 0, 1);
			Raise(() => AddTradesRecord?.Invoke(0, 1, trade.Account, trade.Symbol, trade.Item3, price, quantity, tradeNo, trade.Action, trade.OrderNo));

			var signed = IsBuy(order.Action) ? quantity : -quantity;
			var key = (order.Account, order.Symbol);
			_positions.TryGetValue(key, out var p);
			var position = p.Quantity + signed;
			var realized = p.Realized;
			if (p.Quantity != 0 && Math.Sign(p.Quantity) != Math.Sign(signed))
				realized += Math.Min(Math.Abs(signed), Math.Abs(p.Quantity)) * (price - p.AvgPrice) * Math.Sign(p.Quantity);
			var avgPrice = position == 0 ? 0
				: Math.Sign(position) != Math.Sign(p.Quantity) ? price
				: Math.Abs(position) > Math.Abs(p.Quantity) ? (p.Quantity * p.AvgPrice + signed * price) / position
				: p.AvgPrice;
			_positions[key] = (position, avgPrice, realized);
			_cash[order.Account] = _cash.GetValueOrDefault(order.Account) - signed * price;
			if (_portfolioListeners.Contains(order.Account))
			{
				SendPosition(key);
				SendPortfolio(order.Account);
			}
		}

		private void SendOrder(WorkingOrder o, int index, int count)
		{
			var (state, filled, price, orderNo) = (o.State, o.Filled, o.Price, o.OrderNo ?? string.Empty);
			// Day orders only carry today's date as their expiration, and no code ever sets
			// Expired, whereas on the real server they end with the trading day.
			var expiration = o.Validity == StOrder_Validity.StOrder_Validity_Day ? DateTime.Today : DateTime.MinValue;
			Raise(() => AddOrdersRecord?.Invoke(index, count, o.Account, o.Symbol, state, o.Action, o.Type, o.Validity, price, o.Quantity, o.Stop,
				o.Quantity - filled, expiration, o.MyNo, orderNo, 0));
		}

		private void SendPosition((string Account, string Symbol) key)
		{
			var p = _positions[key];
			Raise(() => AddPositionRecord?.Invoke(key.Account, key.Symbol, p.AvgPrice, p.Quantity, p.Realized));
		}

		/// <summary>The account's money: what its fills paid and received.</summary>
		private void SendPortfolio(string account)
		{
			var cash = _cash.GetValueOrDefault(account);
			Raise(() => AddCashLimitRecord?.Invoke(account, cash, 1, 0, 0));
		}

		private void Refresh(string symbol)
		{
			if (_bidAskListeners.Contains(symbol))
				SendBook(symbol);
		}

		private (double Price, double Size)[] Levels(string symbol, bool bids)
		{
			var levels = _orders
				.Where(o => o.Symbol == symbol && o.Type == StOrder_Type.StOrder_Type_Limit && IsBuy(o.Action) == bids
					&& o.State is StOrder_State.StOrder_State_Open or StOrder_State.StOrder_State_Partial)
				.GroupBy(o => o.Price, o => o.Quantity - o.Filled)
				.Select(g => (Price: g.Key, Size: g.Sum()));
			return (bids ? levels.OrderByDescending(l => l.Price) : levels.OrderBy(l => l.Price)).ToArray();
		}

		/// <summary>The book as rows of a bid and an ask level; an empty book is one row of nothing.</summary>
		private void SendBook(string symbol)
		{
			var bids = Levels(symbol, true);
			var asks = Levels(symbol, false);
			var rows = Math.Max(1, Math.Max(bids.Length, asks.Length));
			for (var i = 0; i < rows; i++)
			{
				var index = i;
				var bid = i < bids.Length ? bids[i] : default;
				var ask = i < asks.Length ? asks[i] : default;
				Raise(() => AddQuotesRecord?.Invoke(symbol, index, rows, bid.Price, bid.Size, ask.Price, ask.Size));
			}
		}
	}
}
