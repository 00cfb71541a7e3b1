// Stand-in for the platform's simulation server, which can't be had: a plain loopback server on 127.0.0.1 that
// speaks the SBE messages of part 031 through that part's own codecs and its server-side helper (SbeHelper's Send*),
// and answers each request from what it carries:
//   Logon            -> Logon, or Logout with the reason when the password is empty
//   AccountsRequest  -> the one account named by the login (number 1, USD), then its values (the currency as the
//                       platform numbers it: the helper and the connector carry the platform's enums' numbers)
//   OrdersRequest    -> nothing (no orders yet)
//   SecurityListRequest -> the security of the code and exchange asked for (an id of its own), or a reject without a code
//   MarketDataRequest (subscribe) -> the security's book (one bid, one ask) and one trade, around 100
//   NewOrder         -> a reject when the quantity is not positive; else the order as active, and a market order's
//                       fill (a trade report and the order done) at 100
//   OrderCancelRequest -> the order done
//   ResetAccountRequest -> the account reset
//   Heartbeat -> Heartbeat; Logout -> Logout, and the session ends
// It writes down each message it receives and sends. It stops by itself after the given seconds.
//
//   dotnet run --project stubs/SbeServer [port] [seconds]      (defaults: 5100, 120)

using System.Net;
using System.Net.Sockets;
using BRARIVIA.Sbe;
using BRARIVIA.Sbe.Base;
using BRARIVIA.Sbe.Messages;
using OBVENO.DataFeedsCore;
using Utils.Common;

var port = args.Length > 0 ? int.Parse(args[0]) : 5100;
var seconds = args.Length > 1 ? int.Parse(args[1]) : 120;

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SBE server stand-in on 127.0.0.1:{port} for {seconds} s");
_ = Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => { Console.WriteLine("time is up"); Environment.Exit(0); });

var securities = new Dictionary<(string, string), Security>();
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
			state.Portfolio = new Portfolio { AccountID = state.Login, ObvenoId = 1, Currency = Currencies.USD, Balance = 100000, BalancePower = 100000, BlockedMargin = 0, Leverage = 1, OpenPnL = 0, ClosedPnL = 0 };
			Send($"AccountsReport {state.Login}", () => session.SendPortfolios(request.RequestId, new[] { state.Portfolio }));
			Send($"AccountReport balance={state.Portfolio.Balance}", () => session.SendPortfolioValue(state.Portfolio));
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
			if (code.IsNullOrWhiteSpace())
			{
				Send("SecurityListReject: no code", () => session.SendSecuritiesReject(request.RequestId, "No code"));
				return;
			}

			Security security;
			lock (securities)
			{
				if (!securities.TryGetValue((code, exchange), out security))
					securities.Add((code, exchange), security = new Security { Id = securities.Count + 1, Code = code, Exchange = exchange, Instrument = code, Type = OBVENO.DataFeedsCore.SecType.Future, TickSize = 0.25m, TickCost = 12.5m, LotSize = 1 });
			}

			Send($"SecurityList {code}-{exchange} id={security.Id}", () => session.SendSecurities(request.RequestId, new[] { security }));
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
			var depths = new[]
			{
				new MarketDepth { Security = security, Time = time, Type = MarketDataType.Bid, Price = 99.75m, Volume = 7 },
				new MarketDepth { Security = security, Time = time, Type = MarketDataType.Offer, Price = 100.25m, Volume = 5 },
			};
			Send($"MarketDataIncrementalRefresh {security.Code} 2 levels", () => session.SendMarketDepths(security, depths));
			Send($"MarketDataIncrementalRefreshSingle trade {security.Code}", () => session.SendTrade(new Trade { Security = security, Time = time, OrderDirection = TradeDirection.Buy, Price = 100m, Volume = 3 }));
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
			state.Orders[order.ExtId] = order;
			Send($"OrderReport {order.Id} Active", () => session.SendOrder(order));
			if (order.Type != OrderTypes.Market)
				return;

			var trade = new MyTrade { Id = order.Id, Order = order, Time = DateTime.UtcNow, OrderDirection = order.Direction, Price = 100m, Volume = order.QuantityToFill, Commission = 0 };
			order.Unfilled = 0;
			order.State = OrderStates.Done;
			Send($"TradeReport {trade.Id} {trade.Volume}@{trade.Price}", () => session.SendMyTrade(trade));
			Send($"OrderRefresh {order.Id} Done", () => session.SendOrderRefresh(order));
			break;
		}
		case SbeMessageType.OrderCancelRequest:
		{
			var request = new OrderCancelRequest();
			Wrap(request);
			Console.WriteLine($"<- OrderCancelRequest ext={request.ExtId} order={request.OrderId}");
			if (!state.Orders.TryGetValue(request.ExtId, out var order))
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
			Send("ResetAccountResponse", () => session.SendAccountReseted(request.RequestId, request.AccountId, request.AccountId == state.Portfolio?.ObvenoId ? null : "Unknown account"));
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

Security Find(long id)
{
	lock (securities)
		return securities.Values.FirstOrDefault(s => s.Id == id);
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
}
