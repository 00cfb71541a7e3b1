// Stand-in for the platform's simulation server, which can't be had: a plain loopback server on 127.0.0.1 that
// speaks the SBE messages of part 031 through that part's own codecs and its server-side helper (SbeHelper's Send*),
// and answers each request from the run's input (Input.cs: the securities with their book and trades, the account's
// currency, balance and positions) and from what the request carries:
//   Logon            -> Logon, or Logout with the reason when the password is empty
//   AccountsRequest  -> the one account named by the login (number 1, the input's currency), then each of the input's
//                       positions after its security, then the account's values (the currency as the platform
//                       numbers it: the helper and the connector carry the platform's enums' numbers)
//   OrdersRequest    -> nothing (no orders yet)
//   SecurityListRequest -> the input's securities of the code (and the exchange, where one is given) asked for, or of
//                       the id asked for (ids are the input's order, from 1); a reject without a code or an id
//   MarketDataRequest (subscribe) -> the security's book and trades from the input
//   NewOrder         -> a reject when the quantity is not positive; else the order as active; a market order, or a
//                       limit order that crosses the book's best opposite price, fills there whole (a trade report,
//                       the order done, then the position and the account's values after the fill); other orders rest
//   OrderCancelRequest -> a resting order done; a reject for any other
//   ResetAccountRequest -> the account reset to the balance asked, without positions or orders, then its values
//   Heartbeat -> Heartbeat; Logout -> Logout, and the session ends
// The balance moves by each fill's value (price x volume x tick cost / tick size): paid on a buy, received on a
// sell. A position's open profit is its volume's worth at the security's last trade over its average price; its
// closed profit grows by what the fills that reduce it earn over the average price. The account's open and closed
// profit are its positions' sums. Each connection starts from the input. It writes down each message it receives
// and sends. It stops by itself after the given seconds.
//
//   dotnet run --project stubs/SbeServer -- INPUT [port] [seconds]      (defaults: 5100, 120)

using System.Net;
using System.Net.Sockets;
using BRARIVIA.Sbe;
using BRARIVIA.Sbe.Base;
using BRARIVIA.Sbe.Messages;
using OBVENO.DataFeedsCore;
using Utils.Common;

var input = Input.Load(args[0]);
var port = args.Length > 1 ? int.Parse(args[1]) : 5100;
var seconds = args.Length > 2 ? int.Parse(args[2]) : 120;

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SBE server stand-in on 127.0.0.1:{port} for {seconds} s");
_ = Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => { Console.WriteLine("time is up"); Environment.Exit(0); });

var securities = input.Securities.Select((s, i) => new Security { Id = i + 1, Code = s.Code, Exchange = s.Exchange, Instrument = s.Name, Type = s.Type, TickSize = s.TickSize, TickCost = s.TickCost }).ToArray();
while (true)
{
	var socket = await listener.AcceptSocketAsync();
	Console.WriteLine($"<- connection from {socket.RemoteEndPoint}");
	var state = new State();
	var session = new SbeSession(socket, (s, m) => Answer(s, m, state), 0);
	session.Start();
}

void Answer(SbeSession session, DirectBuffer message, State state)
{
	var header = new MessageHeader();
	header.Wrap(message, 0, 0);
	var type = (SbeMessageType)header.TemplateId;
	void Wrap(dynamic codec) => codec.WrapForDecode(message, MessageHeader.Size, header.BlockLength, header.Version);

	switch (type)
	{
		case SbeMessageType.Logon:
		{
			var logon = new Logon();
			Wrap(logon);
			var bytes = new byte[Logon.LoginLength];
			state.Login = bytes.GetString(logon.GetLogin(bytes));
			var password = bytes.GetString(logon.GetPassword(bytes));
			Console.WriteLine($"<- Logon login={state.Login} heartbeat={logon.HeartBtInt}");
			if (password.IsNullOrWhiteSpace())
			{
				Send("Logout: empty password", () => session.SendLogout("Empty password"));
				return;
			}

			session.SetLoggedIn();
			Send("Logon", session.SendLogon);
			break;
		}
		case SbeMessageType.AccountsRequest:
		{
			var request = new AccountsRequest();
			Wrap(request);
			Console.WriteLine($"<- AccountsRequest {request.RequestId}");
			state.Portfolio = new Portfolio { AccountID = state.Login, ObvenoId = 1, Currency = input.Account.Currency, Balance = input.Account.Balance, BlockedMargin = 0, Leverage = 1 };
			foreach (var p in input.Account.Positions)
			{
				var security = securities.First(s => s.Code == p.Code && s.Exchange == p.Exchange);
				state.Positions[security.Id] = new Position { Portfolio = state.Portfolio, Security = security, Volume = p.Volume, AveragePrice = p.AveragePrice, RealizedPnL = p.RealizedPnl };
			}

			Send($"AccountsReport {state.Login}", () => session.SendPortfolios(request.RequestId, new[] { state.Portfolio }));
			foreach (var position in state.Positions.Values)
			{
				Send($"SecurityList {position.Security.Code}-{position.Security.Exchange} id={position.Security.Id}", () => session.SendSecurities(0, new[] { position.Security }));
				ReportPosition(session, position);
			}

			ReportAccount(session, state);
			break;
		}
		case SbeMessageType.OrdersRequest:
			Console.WriteLine("<- OrdersRequest");
			break;
		case SbeMessageType.SecurityListRequest:
		{
			var request = new SecurityListRequest();
			Wrap(request);
			var bytes = new byte[SecurityListRequest.CodeLength];
			var code = bytes.GetString(request.GetCode(bytes));
			var exchange = bytes.GetString(request.GetExchange(bytes));
			Console.WriteLine($"<- SecurityListRequest {request.RequestId} code={code} exchange={exchange} id={request.SecurityId}");
			if (code.IsNullOrWhiteSpace() && request.SecurityId == 0)
			{
				Send("SecurityListReject: no code", () => session.SendSecuritiesReject(request.RequestId, "No code"));
				return;
			}

			var found = securities.Where(s => code.IsNullOrWhiteSpace() ? s.Id == request.SecurityId : s.Code == code && (exchange.IsNullOrWhiteSpace() || s.Exchange == exchange)).ToArray();
			Send($"SecurityList {string.Join(", ", found.Select(s => $"{s.Code}-{s.Exchange} id={s.Id}"))}", () => session.SendSecurities(request.RequestId, found));
			break;
		}
		case SbeMessageType.MarketDataRequest:
		{
			var request = new MarketDataRequest();
			Wrap(request);
			Console.WriteLine($"<- MarketDataRequest security={request.SecurityId} subscribe={request.IsSubscribe} types={request.SubscriptionType}");
			var security = Find(request.SecurityId);
			if (security == null || request.IsSubscribe != BooleanType.TRUE)
				return;

			var time = DateTime.UtcNow;
			var book = Book(security);
			var depths = book.Bids.Select(l => new MarketDepth { Security = security, Time = time, Type = MarketDataType.Bid, Price = l.Price, Volume = l.Volume })
				.Concat(book.Asks.Select(l => new MarketDepth { Security = security, Time = time, Type = MarketDataType.Offer, Price = l.Price, Volume = l.Volume })).ToArray();
			Send($"MarketDataIncrementalRefresh {security.Code} {depths.Length} levels", () => session.SendMarketDepths(security, depths));
			foreach (var t in book.Trades)
				Send($"MarketDataIncrementalRefreshSingle trade {security.Code} {t.Side} {t.Volume}@{t.Price}", () => session.SendTrade(new Trade { Security = security, Time = time, OrderDirection = t.Side, Price = t.Price, Volume = t.Volume }));
			break;
		}
		case SbeMessageType.NewOrder:
		{
			var request = new NewOrder();
			Wrap(request);
			Console.WriteLine($"<- NewOrder ext={request.ExtId} security={request.SecurityId} account={request.AccountId} side={(byte)request.Side} type={(byte)request.OrdType} qty={request.OrderQty} price={request.Price}");
			if (request.OrderQty <= 0)
			{
				Send("OrderReject", () => session.SendOrderError(request.ExtId, $"Quantity {request.OrderQty} is not positive"));
				return;
			}

			var text = new byte[256];
			var ocoGroup = text.GetString(request.GetOCOGroup(text, 0, text.Length));
			var comment = text.GetString(request.GetComment(text, 0, text.Length));
			var order = new Order
			{
				OCOGroup = ocoGroup,
				Comment = comment,
				Id = (++state.OrderIds).ToString(System.Globalization.CultureInfo.InvariantCulture),
				UserExtId = request.ExtId,
				ExtId = request.ExtId,
				Portfolio = state.Portfolio,
				Security = Find(request.SecurityId),
				Time = DateTime.UtcNow,
				Direction = (OrderDirections)(byte)request.Side,
				Type = (OrderTypes)(byte)request.OrdType,
				Price = (decimal)request.Price,
				TriggerPrice = (decimal)request.StopPx,
				QuantityToFill = (decimal)request.OrderQty,
				Unfilled = (decimal)request.OrderQty,
				State = OrderStates.Active,
			};
			Send($"OrderReport {order.Id} Active", () => session.SendOrder(order));
			var buy = order.Direction == OrderDirections.Buy;
			var best = buy ? Book(order.Security).Asks.Min(l => (decimal?)l.Price) : Book(order.Security).Bids.Max(l => (decimal?)l.Price);
			var crosses = order.Type == OrderTypes.Market || (order.Type == OrderTypes.Limit && (buy ? best <= order.Price : best >= order.Price));
			if (best is not { } price || !crosses)
			{
				state.Orders[order.ExtId] = order;
				return;
			}

			var trade = new MyTrade { Id = order.Id, Order = order, Time = DateTime.UtcNow, OrderDirection = order.Direction, Price = price, Volume = order.QuantityToFill, Commission = 0 };
			order.Unfilled = 0;
			order.State = OrderStates.Done;
			Send($"TradeReport {trade.Id} {trade.Volume}@{trade.Price}", () => session.SendMyTrade(trade));
			Send($"OrderRefresh {order.Id} Done", () => session.SendOrderRefresh(order));

			if (!state.Positions.TryGetValue(order.Security.Id, out var position))
				state.Positions[order.Security.Id] = position = new Position { Portfolio = state.Portfolio, Security = order.Security };
			var signed = buy ? trade.Volume : -trade.Volume;
			var old = position.Volume;
			var now = old + signed;
			if (old != 0 && Math.Sign(old) != Math.Sign(signed))
				position.RealizedPnL += (price - position.AveragePrice) * Math.Min(Math.Abs(signed), Math.Abs(old)) * Math.Sign(old) * PointValue(order.Security);
			position.AveragePrice = now == 0 ? 0 : Math.Sign(now) != Math.Sign(old) ? price : Math.Abs(now) > Math.Abs(old) ? (position.AveragePrice * Math.Abs(old) + price * Math.Abs(signed)) / Math.Abs(now) : position.AveragePrice;
			position.Volume = now;
			state.Portfolio.Balance -= signed * price * PointValue(order.Security);
			ReportPosition(session, position);
			ReportAccount(session, state);
			break;
		}
		case SbeMessageType.OrderCancelRequest:
		{
			var request = new OrderCancelRequest();
			Wrap(request);
			Console.WriteLine($"<- OrderCancelRequest ext={request.ExtId} order={request.OrderId}");
			if (!state.Orders.Remove(request.ExtId, out var order))
			{
				Send("OrderReject: unknown order", () => session.SendOrderError(request.ExtId, "Unknown order"));
				return;
			}

			order.State = OrderStates.Done;
			Send($"OrderRefresh {order.Id} Done", () => session.SendOrderRefresh(order));
			break;
		}
		case SbeMessageType.ResetAccountRequest:
		{
			var request = new ResetAccountRequest();
			Wrap(request);
			Console.WriteLine($"<- ResetAccountRequest {request.RequestId} account={request.AccountId} balance={request.Balance}");
			var known = request.AccountId == state.Portfolio?.ObvenoId;
			Send("ResetAccountResponse", () => session.SendAccountReseted(request.RequestId, request.AccountId, known ? null : "Unknown account"));
			if (!known)
				return;

			state.Portfolio.Balance = (decimal)request.Balance;
			state.Positions.Clear();
			state.Orders.Clear();
			ReportAccount(session, state);
			break;
		}
		case SbeMessageType.Heartbeat:
		{
			var heartbeat = new Heartbeat();
			Wrap(heartbeat);
			var buffer = new DirectBuffer(MessageHeader.Size + Heartbeat.BLOCK_LENGTH);
			var answer = new Heartbeat();
			answer.WrapForEncode(buffer, MessageHeader.Size);
			answer.RequestId = heartbeat.RequestId;
			var h = new MessageHeader();
			h.Wrap(buffer, 0, 0);
			h.BlockLength = Heartbeat.BLOCK_LENGTH;
			h.TemplateId = Heartbeat.TEMPLATE_ID;
			h.SchemaId = session.SchemaId;
			h.Version = session.SchemaVersion;
			h.TotalLength = (ushort)answer.Size;
			Send($"Heartbeat {heartbeat.RequestId}", () => session.Send(buffer));
			break;
		}
		case SbeMessageType.Logout:
			Console.WriteLine("<- Logout");
			if (!session.IsClosed)
			{
				Send("Logout", () => session.SendLogout(string.Empty));
				session.Stop();
			}
			break;
		default:
			Console.WriteLine($"<- {type} ({header.TemplateId}), not answered");
			break;
	}
}

Security Find(long id) => securities.FirstOrDefault(s => s.Id == id);

InputSecurity Book(Security security) => input.Securities[(int)security.Id - 1];

// The money one point of the security's price is worth.
decimal PointValue(Security security) => security.TickCost / security.TickSize;

void ReportPosition(SbeSession session, Position position)
{
	var last = Book(position.Security).Trades.LastOrDefault()?.Price ?? position.AveragePrice;
	position.UnrealizedPnL = (last - position.AveragePrice) * position.Volume * PointValue(position.Security);
	Send($"PositionReport {position.Security.Code} volume={position.Volume} avg={position.AveragePrice} open={position.UnrealizedPnL} closed={position.RealizedPnL}", () => session.SendPositionValue(position));
}

void ReportAccount(SbeSession session, State state)
{
	var portfolio = state.Portfolio;
	portfolio.BalancePower = portfolio.Balance;
	portfolio.OpenPnL = state.Positions.Values.Sum(p => p.UnrealizedPnL);
	portfolio.ClosedPnL = state.Positions.Values.Sum(p => p.RealizedPnL);
	Send($"AccountReport balance={portfolio.Balance} open={portfolio.OpenPnL} closed={portfolio.ClosedPnL}", () => session.SendPortfolioValue(portfolio));
}

void Send(string what, Action send)
{
	Console.WriteLine($"-> {what}");
	send();
}

internal sealed class State
{
	public string Login = string.Empty;
	public Portfolio Portfolio;
	public long OrderIds;
	public readonly Dictionary<long, Order> Orders = new();
	public readonly Dictionary<long, Position> Positions = new();
}
