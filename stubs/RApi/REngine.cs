// Stand-in for the R API (com.omnesys.rapi), which wraps a native library: only the members the Rithmic connector calls.
// Its engine answers each call through the callbacks given at login, from what the call carried and from the run's
// input file (path in the RAPI_INPUT environment variable; see Input.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace com.omnesys.rapi;

public class REngineParams
{
	public string AppName;
	public string AppVersion;
	public AdmCallbacks AdmCallbacks;
	public string DmnSrvrAddr;
	public string DomainName;
	public string LicSrvrAddr;
	public string LocBrokAddr;
	public string LoggerAddr;
	public string LogFilePath;
}

public class REngine
{
	private readonly Input _input = Input.Load();
	private readonly object _sync = new object();
	private readonly Dictionary<string, LineInfo> _lines = new Dictionary<string, LineInfo>();
	private readonly List<ConnectionId> _loggedIn = new List<ConnectionId>();
	private Task _callbacks = Task.CompletedTask;
	private RCallbacks _handler;
	private RCallbacks _repositoryHandler;
	private int _orderNum;
	private bool _shutdown;

	public REngine(REngineParams engineParams)
	{
		if (engineParams == null)
			throw new ArgumentNullException(nameof(engineParams));
	}

	public void setEnvironmentVariable(string environmentName, string name, string value) => Check();

	/// <summary>
	/// Logs in the market data plant when its user is given, and the trading, PnL and history plants when the
	/// trading user is given: each one answers LoginComplete if the input knows the user with that password,
	/// else LoginFailed. The trading plant then lists the user's accounts.
	/// </summary>
	public void login(RCallbacks callbacks, string mdEnvironment, string mdUser, string mdPassword, string mdConnectPoint,
		string tsEnvironment, string tsUser, string tsPassword, string tsConnectPoint, string pnlConnectPoint,
		string ihEnvironment, string ihUser, string ihPassword, string ihConnectPoint)
	{
		Check();
		_handler = callbacks ?? throw new ArgumentNullException(nameof(callbacks));

		if (!string.IsNullOrEmpty(mdUser))
			Login(ConnectionId.MarketData, mdUser, mdPassword);

		if (string.IsNullOrEmpty(tsUser))
			return;

		var user = Login(ConnectionId.TradingSystem, tsUser, tsPassword);
		Login(ConnectionId.PnL, tsUser, tsPassword);
		Login(ConnectionId.History, tsUser, tsPassword);

		if (user != null)
			Post(h => h.AccountList(new AccountListInfo { Accounts = user.Accounts.Select(a => a.ToInfo()).ToList() }));
	}

	/// <summary>A login check: LoginComplete on the repository connection if the input knows the user, else LoginFailed.</summary>
	public void loginRepository(RCallbacks callbacks, string systemName, string userName, string password, string connectPoint)
	{
		Check();
		_repositoryHandler = callbacks ?? throw new ArgumentNullException(nameof(callbacks));
		var known = _input.FindUser(userName, password) != null;
		Post(_repositoryHandler, h => h.Alert(new AlertInfo
		{
			AlertType = known ? AlertType.LoginComplete : AlertType.LoginFailed,
			ConnectionId = ConnectionId.Repository,
			Message = known ? $"login complete: {userName}" : $"login failed: {userName}"
		}));
	}

	public void logoutRepository() => Check();

	/// <summary>Closes the plants logged in, each with a ConnectionClosed alert.</summary>
	public void logout()
	{
		Check();
		ConnectionId[] closed;
		lock (_sync)
		{
			closed = _loggedIn.ToArray();
			_loggedIn.Clear();
		}

		foreach (var id in closed)
			Post(h => h.Alert(new AlertInfo { AlertType = AlertType.ConnectionClosed, ConnectionId = id, Message = $"{id} closed" }));
	}

	public void shutdown()
	{
		Check();
		_shutdown = true;
	}

	public void sendOrder(LimitOrderParams order) => Place(order, Constants.ORDER_TYPE_LIMIT, order.Price, 0);

	public void sendOrder(MarketOrderParams order) => Place(order, Constants.ORDER_TYPE_MARKET, 0, 0);

	public void sendOrder(StopLimitOrderParams order) => Place(order, Constants.ORDER_TYPE_STOP_LIMIT, order.Price, order.TriggerPrice);

	public void sendOrder(StopMarketOrderParams order) => Place(order, Constants.ORDER_TYPE_STOP_MARKET, 0, order.TriggerPrice);

	/// <summary>
	/// Cancels the working line of this order number: it completes with what was filled. A line not working
	/// answers NotCancelled with its status.
	/// </summary>
	public void cancelOrder(AccountInfo account, string orderNum, string entryType, string tradeRoute, string sourceName, object userData)
	{
		Check();
		LineInfo line;
		bool working;
		lock (_sync)
		{
			_lines.TryGetValue(orderNum ?? string.Empty, out line);
			working = line != null && line.Status != Constants.LINE_STATUS_COMPLETE;
			if (working)
				line.Status = Constants.LINE_STATUS_COMPLETE;
		}

		if (!working)
		{
			Post(h => h.NotCancelledReport(new OrderNotCancelledReport
			{
				Account = account,
				OrderNum = orderNum,
				Tag = line?.Tag,
				Symbol = line?.Symbol,
				Exchange = line?.Exchange,
				Text = line == null ? $"Order {orderNum} not found" : $"Has status: '{line.Status}'"
			}));
			return;
		}

		Stamp(line);
		Post(h => h.LineUpdate(Copy(line)));
	}

	/// <summary>Answers the position exit with the account's position in the input: RpCode 0 if it holds one, else 1.</summary>
	public void exitPosition(AccountInfo account, string exchange, string symbol, string entryType, string tradeRoute, object userData)
	{
		Check();
		var held = _input.Positions.Any(p => p.AccountId == account?.AccountId
			&& (symbol == null || (p.Symbol == symbol && p.Exchange == exchange)) && p.Position != 0);
		Post(h => h.PositionExit(new PositionExitInfo { Account = account, Exchange = exchange, Symbol = symbol, RpCode = held ? 0 : 1 }));
	}

	/// <summary>The instrument's tick size, or RpCode 7 (no data) for an instrument the input does not hold.</summary>
	public void getPriceIncrInfo(string exchange, string symbol, object context)
	{
		Check();
		var instrument = _input.FindInstrument(exchange, symbol);
		var info = new PriceIncrInfo { Context = context, RpCode = instrument == null ? 7 : 0 };
		if (instrument != null)
			info.Rows.Add(new PriceIncrRow { PriceIncr = instrument.TickSize });
		Post(h => h.PriceIncrUpdate(info));
	}

	/// <summary>The instrument's reference data, or RpCode 7 (no data) for an instrument the input does not hold.</summary>
	public void getRefData(string exchange, string symbol, object context)
	{
		Check();
		var instrument = _input.FindInstrument(exchange, symbol);
		Post(h => h.RefData(new RefDataInfo
		{
			Context = context,
			RpCode = instrument == null ? 7 : 0,
			Description = instrument?.Description,
			SinglePointValue = instrument?.PointValue ?? double.NaN,
			Expiration = instrument?.Expiration
		}));
	}

	/// <summary>The account's order lines placed through this engine.</summary>
	public void replayAllOrders(AccountInfo account, int fromIndex, int toIndex, object context)
	{
		Check();
		var info = new OrderReplayInfo();
		lock (_sync)
			info.Orders.AddRange(_lines.Values.Where(l => l.Account?.AccountId == account?.AccountId).Select(Copy));
		Post(h => h.OrderReplay(info));
	}

	/// <summary>The account's balance and its positions from the input.</summary>
	public void replayPnl(AccountInfo account, object context)
	{
		Check();
		var info = new PnlReplayInfo();
		info.PnlInfoList.AddRange(PnlOf(account));
		Post(h => h.PnlReplay(info));
	}

	public void replayExecutions(AccountInfo account, int startIndex, int endIndex, object context)
	{
		Check();
		Post(h => h.ExecutionReplay(new ExecutionReplayInfo()));
	}

	public void subscribePnl(AccountInfo account) => Check();

	public void subscribeOrder(AccountInfo account) => Check();

	public void listTradeRoutes(object context)
	{
		Check();
		var info = new TradeRouteListInfo();
		info.TradeRoutes.AddRange(_input.Routes.Select(r => new TradeRouteInfo { Exchange = r.Exchange, TradeRoute = r.TradeRoute, Status = r.Status }));
		Post(h => h.TradeRouteList(info));
	}

	public void unsubscribe(string exchange, string symbol) => Check();

	/// <summary>
	/// Sends the instrument's prints (Prints), its best bid and ask (Best) and its book levels as quotes
	/// (Quotes) from the input, each carrying the subscription's context.
	/// </summary>
	public void subscribe(string exchange, string symbol, SubscriptionFlags flags, object context)
	{
		Check();
		var instrument = _input.FindInstrument(exchange, symbol)
			?? throw new ArgumentException($"No instrument {symbol} on {exchange}");
		var (ssboe, usecs) = Now();

		if ((flags & SubscriptionFlags.Prints) != 0)
		{
			foreach (var t in instrument.Trades)
				Post(h => h.TradePrint(new TradeInfo { Context = context, CallbackType = CallbackType.Update, Price = t.Price, Size = t.Size, AggressorSide = t.Aggressor, Ssboe = ssboe, Usecs = usecs }));
		}

		if ((flags & SubscriptionFlags.Best) != 0)
		{
			if (instrument.Bids.FirstOrDefault() is { } bid)
				Post(h => h.BestBidQuote(ToBid(bid, context, CallbackType.Update, ssboe, usecs)));
			if (instrument.Asks.FirstOrDefault() is { } ask)
				Post(h => h.BestAskQuote(ToAsk(ask, context, CallbackType.Update, ssboe, usecs)));
		}

		if ((flags & SubscriptionFlags.Quotes) != 0)
		{
			foreach (var bid in instrument.Bids)
				Post(h => h.BidQuote(ToBid(bid, context, CallbackType.Update, ssboe, usecs)));
			foreach (var ask in instrument.Asks)
				Post(h => h.AskQuote(ToAsk(ask, context, CallbackType.Update, ssboe, usecs)));
		}
	}

	/// <summary>The instrument's whole book from the input, as an image.</summary>
	public void rebuildBook(string exchange, string symbol, object context)
	{
		Check();
		var instrument = _input.FindInstrument(exchange, symbol)
			?? throw new ArgumentException($"No instrument {symbol} on {exchange}");
		var (ssboe, usecs) = Now();
		var book = new OrderBookInfo { Context = context };
		book.Bids.AddRange(instrument.Bids.Select(b => ToBid(b, context, CallbackType.Image, ssboe, usecs)));
		book.Asks.AddRange(instrument.Asks.Select(a => ToAsk(a, context, CallbackType.Image, ssboe, usecs)));
		Post(h => h.LimitOrderBook(book));
	}

	private InputUser Login(ConnectionId connection, string user, string password)
	{
		var known = _input.FindUser(user, password);
		if (known != null)
		{
			lock (_sync)
				_loggedIn.Add(connection);
		}

		Post(h => h.Alert(new AlertInfo
		{
			AlertType = known != null ? AlertType.LoginComplete : AlertType.LoginFailed,
			ConnectionId = connection,
			Message = $"{connection}: {(known != null ? "login complete" : "login failed")} for {user}"
		}));
		return known;
	}

	/// <summary>
	/// Opens a line for the order. An account the input does not list, an instrument it does not hold or a
	/// quantity under 1 is rejected. A market order fills at once at the last traded price.
	/// </summary>
	private void Place(OrderParams order, string orderType, double price, double triggerPrice)
	{
		Check();
		var account = order.Account;
		var instrument = _input.FindInstrument(order.Exchange, order.Symbol);
		string reject = null;
		if (account == null || !_input.Users.Any(u => u.Accounts.Any(a => a.AccountId == account.AccountId)))
			reject = $"Unknown account {account?.AccountId}";
		else if (instrument == null)
			reject = $"Unknown instrument {order.Symbol} on {order.Exchange}";
		else if (order.Qty < 1)
			reject = $"Invalid quantity {order.Qty}";

		if (reject != null)
		{
			Post(h => h.RejectReport(new OrderRejectReport { Account = account, Symbol = order.Symbol, Exchange = order.Exchange, Tag = order.Tag, Text = reject }));
			return;
		}

		var line = new LineInfo
		{
			Account = account,
			OrderNum = Interlocked.Increment(ref _orderNum).ToString(),
			Tag = order.Tag,
			UserMsg = order.UserMsg,
			Symbol = order.Symbol,
			Exchange = order.Exchange,
			BuySellType = order.BuySellType,
			EntryType = order.EntryType,
			OrderDuration = order.Duration,
			OrderType = orderType,
			PriceToFill = price,
			TriggerPrice = triggerPrice,
			QuantityToFill = order.Qty,
			Status = Constants.LINE_STATUS_OPEN
		};
		Stamp(line);
		lock (_sync)
			_lines[line.OrderNum] = line;
		Post(h => h.LineUpdate(Copy(line)));

		if (orderType != Constants.ORDER_TYPE_MARKET)
			return;

		// A market order fills at once at the instrument's last traded price.
		var last = instrument.Trades.LastOrDefault();
		if (last == null)
			return;

		lock (_sync)
		{
			line.Filled = line.QuantityToFill;
			line.Status = Constants.LINE_STATUS_COMPLETE;
		}

		Stamp(line);
		var fill = new OrderFillReport
		{
			Account = account,
			OrderNum = line.OrderNum,
			Tag = line.Tag,
			Symbol = line.Symbol,
			Exchange = line.Exchange,
			BuySellType = line.BuySellType,
			ExchOrdId = (9000000 + int.Parse(line.OrderNum)).ToString(),
			ReportId = $"{line.OrderNum}-1",
			FillPrice = last.Price,
			FillSize = line.QuantityToFill,
			Ssboe = line.Ssboe,
			Usecs = line.Usecs
		};
		Post(h => h.FillReport(fill));
		Post(h => h.LineUpdate(Copy(line)));
	}

	private IEnumerable<PnlInfo> PnlOf(AccountInfo account)
	{
		var balance = _input.Users.SelectMany(u => u.Accounts).FirstOrDefault(a => a.AccountId == account?.AccountId);
		if (balance == null)
			yield break;

		yield return new PnlInfo
		{
			Account = account,
			AccountBalance = new Ignorable<double>(balance.Balance),
			MarginBalance = new Ignorable<double>(balance.MarginBalance),
			ClosedPnl = new Ignorable<double>(balance.ClosedPnl)
		};

		foreach (var p in _input.Positions.Where(p => p.AccountId == account.AccountId))
		{
			yield return new PnlInfo
			{
				Account = account,
				Symbol = p.Symbol,
				Exchange = p.Exchange,
				Position = new Ignorable<int>(p.Position),
				AvgOpenFillPrice = new Ignorable<double>(p.AvgOpenFillPrice),
				OpenPnl = new Ignorable<double>(p.OpenPnl),
				ClosedPnl = new Ignorable<double>(p.ClosedPnl)
			};
		}
	}

	private static BidInfo ToBid(InputLevel level, object context, CallbackType type, int ssboe, int usecs)
		=> new BidInfo { Context = context, CallbackType = type, Price = level.Price, Size = level.Size, NumOrders = level.Orders, Ssboe = ssboe, Usecs = usecs };

	private static AskInfo ToAsk(InputLevel level, object context, CallbackType type, int ssboe, int usecs)
		=> new AskInfo { Context = context, CallbackType = type, Price = level.Price, Size = level.Size, NumOrders = level.Orders, Ssboe = ssboe, Usecs = usecs };

	private LineInfo Copy(LineInfo line)
	{
		lock (_sync)
			return line.Copy();
	}

	private static void Stamp(LineInfo line) => (line.Ssboe, line.Usecs) = Now();

	private static (int Ssboe, int Usecs) Now()
	{
		var ticks = DateTime.UtcNow - DateTime.UnixEpoch;
		return ((int)ticks.TotalSeconds, (int)(ticks.Ticks % TimeSpan.TicksPerSecond / 10));
	}

	private void Check()
	{
		if (_shutdown)
			throw new InvalidOperationException("The engine is shut down");
	}

	private void Post(Action<RCallbacks> callback) => Post(_handler, callback);

	/// <summary>Callbacks run one after another off the caller's thread, in the order they were posted.</summary>
	private void Post(RCallbacks handler, Action<RCallbacks> callback)
	{
		if (handler == null)
			return;

		lock (_sync)
			_callbacks = _callbacks.ContinueWith(_ => callback(handler), TaskScheduler.Default);
	}
}

public class OrderParams
{
	public AccountInfo Account;
	public string BuySellType;
	public string Duration;
	public string EntryType;
	public string Exchange;
	public int Qty;
	public string Symbol;
	public string Tag;
	public string TradeRoute;
	public string UserMsg;
}

public class LimitOrderParams : OrderParams
{
	public double Price;
}

public class MarketOrderParams : OrderParams
{
}

public class StopLimitOrderParams : OrderParams
{
	public double Price;
	public double TriggerPrice;
}

public class StopMarketOrderParams : OrderParams
{
	public double TriggerPrice;
}

public static class Constants
{
	public const string ORDER_ENTRY_TYPE_MANUAL = "manual";
	public const string ORDER_DURATION_DAY = "day";
	public const string ORDER_DURATION_GTC = "gtc";
	public const string ORDER_TYPE_LIMIT = "limit";
	public const string ORDER_TYPE_MARKET = "market";
	public const string ORDER_TYPE_MKT_IF_TOUCHED = "market if touched";
	public const string ORDER_TYPE_STOP_MARKET = "stop market";
	public const string ORDER_TYPE_STOP_LIMIT = "stop limit";
	public const string LINE_STATUS_OPEN = "open";
	public const string LINE_STATUS_PARTIAL = "partial";
	public const string LINE_STATUS_COMPLETE = "complete";
	public const string LINE_STATUS_TRIGGER_PENDING = "trigger pending";
	public const string TRADE_ROUTE_STATUS_UP = "UP";
}
