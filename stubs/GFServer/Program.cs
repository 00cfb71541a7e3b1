// Loopback stand-in for the Gain Futures server (for runs and tests of 026 only), from the run's input: users.json
// (the users, their passwords and accounts) and contracts.json (each contract with its recent trades and its book).
// It answers each login with the user's accounts, or with the error for a user or password it does not know; a
// contract lookup with the contracts of the symbol; a price or DOM subscription with the contract's trades or book,
// and with each change after it. An order it accepts (its account the user's, its contract known, a quantity, a
// limit price where its type needs one) fills against the opposite side as far as it crosses; a limit order rests
// in the book for the rest; a cancel takes a working order out.
// Usage: GFServer <run folder> <port> [seconds]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using GF.Api.Impl;
using GF.Api.Orders.Drafts;
using GF.Api.Values.Orders;
using GF.Net;
using GF.ProtoSharp;
using GF.ProtoSharp.Serialization;

internal static class Program
{
	public static async Task<int> Main(string[] args)
	{
		var server = new GFServer.Server(args[0]);
		var port = server.Start(int.Parse(args[1]));
		Console.WriteLine($"listening on 127.0.0.1:{port}");
		await Task.Delay(TimeSpan.FromSeconds(args.Length > 2 ? double.Parse(args[2]) : 60));
		server.Stop();
		return 0;
	}
}

namespace GFServer
{
	public sealed class Server
	{
		private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
		private readonly List<User> _users;
		private readonly List<Market> _markets;
		private readonly List<Session> _sessions = new List<Session>();
		private readonly object _sync = new object();
		private TcpListener _listener;
		private int _lastFillID;

		public Server(string folder)
		{
			_users = JsonSerializer.Deserialize<List<User>>(File.ReadAllText(Path.Combine(folder, "users.json")), Options);
			_markets = JsonSerializer.Deserialize<List<Market>>(File.ReadAllText(Path.Combine(folder, "contracts.json")), Options);
		}

		/// <summary>Listens on the loopback port (0: a free one) and returns it.</summary>
		public int Start(int port)
		{
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			Task.Run(async () =>
			{
				while (true)
				{
					Socket socket;
					try
					{
						socket = await _listener.AcceptSocketAsync();
					}
					catch (Exception)
					{
						return;
					}

					_ = Task.Run(() => Serve(socket));
				}
			});
			return ((IPEndPoint)_listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			_listener.Stop();
			lock (_sync)
				_sessions.ForEach(s => s.Packets.Dispose());
		}

		private void Serve(Socket socket)
		{
			using var packets = new PacketSocket(socket);
			var login = (LoginRequest)Read(packets);
			if (login == null)
				return;

			var user = _users.FirstOrDefault(u => u.Login == login.UserName && u.Password == login.Password);
			Console.WriteLine($"login {login.UserName}: {(user != null ? "accepted" : "refused")}");
			var session = new Session(packets, user);
			session.Send(user == null
				? new LoginResponse { Success = false, Error = $"Invalid user name or password ({login.UserName})" }
				: new LoginResponse { Success = true, Accounts = user.Accounts });
			if (user == null)
			{
				// The connection stays open until the client closes it.
				while (packets.Read() != null)
				{
				}

				return;
			}

			lock (_sync)
				_sessions.Add(session);
			try
			{
				for (var request = Read(packets); request != null; request = Read(packets))
				{
					lock (_sync)
						Handle(session, request);
				}
			}
			catch (Exception ex) when (ex is IOException or ObjectDisposedException)
			{
			}
			finally
			{
				lock (_sync)
					_sessions.Remove(session);
			}
		}

		private static object Read(PacketSocket packets)
		{
			var data = packets.Read();
			return data == null ? null : DeserializeMsg.DeserializeTopMsg<object>(Messages.Resolve, new MessageReader(false, data.Length, data));
		}

		private void Handle(Session session, object request)
		{
			switch (request)
			{
				case ContractLookupRequest lookup:
					var found = _markets.Where(m => string.Equals(m.Contract.Symbol, lookup.Symbol, StringComparison.OrdinalIgnoreCase)).Select(m => m.Contract).ToList();
					Console.WriteLine($"lookup {lookup.Symbol}: {found.Count} contract(s)");
					session.Send(new ContractLookupResponse { RequestID = lookup.RequestID, Contracts = found });
					break;

				case PriceSubscriptionRequest price when Find(price.ContractID) is { } market:
					Console.WriteLine($"subscribe price {market.Contract.Symbol}");
					session.PriceSubscriptions.Add(market.Contract.ID);
					market.Trades.ForEach(t => session.Send(new TickData { ContractID = market.Contract.ID, Timestamp = t.Timestamp, Price = t.Price, Volume = t.Volume }));
					break;

				case DomSubscriptionRequest dom when Find(dom.ContractID) is { } market:
					Console.WriteLine($"subscribe DOM {market.Contract.Symbol}");
					session.DomSubscriptions.Add(market.Contract.ID);
					session.Send(market.GetDom());
					break;

				case NewOrderRequest order:
					Place(session, order.OrderID, order.Draft);
					break;

				case CancelOrderRequest cancel when session.Orders.TryGetValue(cancel.OrderID, out var order):
					if (order.State is OrderState.Placed or OrderState.PartlyFilled)
					{
						order.State = OrderState.Cancelled;
						var market = Find(order.Draft.ContractID);
						market.Bids.Remove(order.Maker);
						market.Asks.Remove(order.Maker);
						Broadcast(market, null);
					}

					Console.WriteLine($"cancel {order.ID}: {order.State}");
					Report(order);
					break;
			}
		}

		private void Place(Session session, int id, OrderDraft draft)
		{
			var order = new Order { ID = id, Session = session, Draft = draft, State = OrderState.Placed };
			session.Orders[id] = order;
			var market = Find(draft.ContractID);
			var limited = draft.Type is OrderType.Limit or OrderType.StopLimit;
			if (market == null || session.User.Accounts.All(a => a.Id != draft.AccountID) || draft.Quantity <= 0 || limited && draft.Price == null
				|| draft.Type is not (OrderType.Market or OrderType.Limit or OrderType.Stop or OrderType.StopLimit))
				order.State = OrderState.Rejected;
			Console.WriteLine($"order {id} {draft.Side} {draft.Quantity} {draft.Type} {draft.Price} {draft.Flags} of {market?.Contract.Symbol ?? draft.ContractID.ToString()}: {order.State}");
			Report(order);
			// Stop orders are held: no trade here reaches their trigger.
			if (order.State == OrderState.Rejected || draft.Type is OrderType.Stop or OrderType.StopLimit)
				return;

			var buy = draft.Side is OrderSide.Buy or OrderSide.Long;
			var opposite = buy ? market.Asks : market.Bids;
			var crossing = opposite.Where(m => draft.Type == OrderType.Market || (buy ? m.Price <= draft.Price : m.Price >= draft.Price))
				.OrderBy(m => buy ? m.Price : -m.Price).ToList();
			if (crossing.Sum(m => m.Size) < draft.Quantity && (draft.Type == OrderType.Market || draft.Flags.HasFlag(OrderFlags.FillOrKill)))
			{
				// A market order the book cannot fill is refused, a fill-or-kill one is cancelled.
				order.State = draft.Type == OrderType.Market ? OrderState.Rejected : OrderState.Cancelled;
				Console.WriteLine($"order {id}: {order.State}");
				Report(order);
				return;
			}

			var trades = new List<TickData>();
			foreach (var maker in crossing.TakeWhile(_ => order.Left > 0))
			{
				var quantity = Math.Min(maker.Size, order.Left);
				maker.Size -= quantity;
				if (maker.Size == 0)
					opposite.Remove(maker);
				trades.Add(new TickData { ContractID = market.Contract.ID, Timestamp = DateTime.UtcNow, Price = maker.Price, Volume = quantity });
				Fill(order, maker.Price, quantity);
				if (maker.Order != null)
					Fill(maker.Order, maker.Price, quantity);
			}

			if (order.Left > 0 && draft.Type == OrderType.Limit)
			{
				order.Maker = new Maker { Price = draft.Price.Value, Size = order.Left, Order = order };
				(buy ? market.Bids : market.Asks).Add(order.Maker);
			}

			Broadcast(market, trades);
		}

		private void Fill(Order order, double price, int quantity)
		{
			order.Fills.Add(new FillData { ID = ++_lastFillID, Timestamp = DateTime.UtcNow, Price = price, Quantity = quantity });
			order.State = order.Left == 0 ? OrderState.Filled : OrderState.PartlyFilled;
			Console.WriteLine($"order {order.ID}: {order.State}, filled {quantity}@{price}");
			Report(order);
		}

		private static void Report(Order order) => order.Session.Send(new OrderReport { OrderID = order.ID, State = order.State, Fills = order.Fills.ToList() });

		/// <summary>Sends the trades and the book as it is now to the sessions subscribed to them.</summary>
		private void Broadcast(Market market, List<TickData> trades)
		{
			var dom = market.GetDom();
			foreach (var session in _sessions)
			{
				if (trades != null && session.PriceSubscriptions.Contains(market.Contract.ID))
					trades.ForEach(session.Send);
				if (session.DomSubscriptions.Contains(market.Contract.ID))
					session.Send(dom);
			}
		}

		private Market Find(int contractID) => _markets.FirstOrDefault(m => m.Contract.ID == contractID);

		private sealed class User
		{
			public string Login { get; set; }

			public string Password { get; set; }

			public List<AccountData> Accounts { get; set; } = new List<AccountData>();
		}

		private sealed class Market
		{
			public ContractData Contract { get; set; }

			public List<TickData> Trades { get; set; } = new List<TickData>();

			/// <summary>The book: the input's levels, and the orders resting in it.</summary>
			public List<Maker> Bids { get; set; } = new List<Maker>();

			public List<Maker> Asks { get; set; } = new List<Maker>();

			public DomData GetDom()
			{
				var bids = Bids.GroupBy(m => m.Price).OrderByDescending(g => g.Key).ToList();
				var asks = Asks.GroupBy(m => m.Price).OrderBy(g => g.Key).ToList();
				return new DomData
				{
					ContractID = Contract.ID,
					LastUpdate = DateTime.UtcNow,
					BidLevels = bids.Select(g => (float)g.Key).ToArray(),
					BidSizes = bids.Select(g => (uint)g.Sum(m => m.Size)).ToArray(),
					AskLevels = asks.Select(g => (float)g.Key).ToArray(),
					AskSizes = asks.Select(g => (uint)g.Sum(m => m.Size)).ToArray(),
				};
			}
		}

		private sealed class Maker
		{
			public double Price { get; set; }

			public int Size { get; set; }

			public Order Order { get; set; }
		}

		private sealed class Order
		{
			public int ID { get; set; }

			public Session Session { get; set; }

			public OrderDraft Draft { get; set; }

			public OrderState State { get; set; }

			public List<FillData> Fills { get; } = new List<FillData>();

			public Maker Maker { get; set; }

			public int Left => Draft.Quantity - Fills.Sum(f => f.Quantity);
		}

		private sealed class Session
		{
			public Session(PacketSocket packets, User user)
			{
				Packets = packets;
				User = user;
			}

			public PacketSocket Packets { get; }

			public User User { get; }

			public HashSet<int> PriceSubscriptions { get; } = new HashSet<int>();

			public HashSet<int> DomSubscriptions { get; } = new HashSet<int>();

			public Dictionary<int, Order> Orders { get; } = new Dictionary<int, Order>();

			public void Send(object message)
			{
				try
				{
					Packets.Write(SerializeMsg<object>.Serialize(message));
				}
				catch (Exception ex) when (ex is IOException or ObjectDisposedException)
				{
				}
			}
		}
	}
}
