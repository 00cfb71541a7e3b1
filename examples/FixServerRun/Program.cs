// Hosts the platform's FIX server (019) and does its host's part and no more: makes a connector the way
// examples/ConnectorRun does (its settings class found by name among the dlls beside this program, Name=Value set
// on it, CreateConnector, ApplySettings, Connect), starts FixServer on 127.0.0.1 at the port given, and answers the
// server's events from that connector: a logon with the server's logon, the security list with the connector's
// search, positions with its portfolios and positions, orders with its orders, market data with its trades, depth
// and best prices of the security, order requests by registering or cancelling on the connector, whose order
// states and trades go back to the client. Each step is printed. It stops after --seconds (60 by default).
//
// Usage: FixServerRun PORT <SettingsClass> [Name=Value ...] [--data DIR] [--seconds SECONDS]
// --data: the connector's data folder (else data/<settings type> beside the program).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BRARIVIA.Core;
using OBVENO.DataFeedsCore;
using OBVENO.FixServer;

internal static class Program
{
	/// <summary>
	/// Printed times count from here, so a line written 1.5 s into the run starts with "[ 1.500]"
	/// (width 6, three decimals).
	/// </summary>
	private static readonly DateTime Start = DateTime.UtcNow;

	private static void Print(string text) => Console.WriteLine($"[{(DateTime.UtcNow - Start).TotalSeconds,6:0.000}] {text}");

	private static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("Usage: FixServerRun PORT <SettingsClass> [Name=Value ...] [--data DIR] [--seconds SECONDS]");
			return 2;
		}

		var seconds = 60d;
		string dataDir = null;
		// The second argument may be a type's short or full name; the first settings type that
		// matches either is used.
		var settingsType = ConnectorTypes.Find<IConnectorSettings>().FirstOrDefault(t => t.Name == args[1] || t.FullName == args[1]);
		if (settingsType == null)
		{
			Console.Error.WriteLine($"No connector settings class {args[1]} beside the program");
			return 2;
		}

		// The platform makes a connection's settings with market data on (ConnectorSettingsManager2).
		var settings = (IConnectorSettings)Activator.CreateInstance(settingsType);
		settings.IsMarketDataEnabled = true;
		// Arguments from the third on are either a flag that takes the next argument or
		// Name=Value, split at the first '=' so that "Key=a=b" sets Key to "a=b".
		for (var i = 2; i < args.Length; i++)
		{
			if (args[i] is "--seconds" or "--data")
			{
				if (args[i] == "--data")
					dataDir = args[++i];
				else
					seconds = double.Parse(args[++i]);
				continue;
			}

			var eq = args[i].IndexOf('=');
			ConnectorTypes.SetProperty(settings, args[i][..eq], args[i][(eq + 1)..]);
		}

		// The data folder is created if it is missing; without --data it is data/<settings.Type>
		// under the program's folder.
		var connector = settings.CreateConnector(Directory.CreateDirectory(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data", settings.Type)).FullName);
		settings.ApplySettings(connector);
		var connected = new ManualResetEventSlim();
		connector.Connected += () => { Print("connector Connected"); connected.Set(); };
		connector.Error += e => Print($"connector error: {e.Message}");
		connector.Connect();
		// Waits at most 10 seconds; the server starts whether or not Connected came.
		connected.Wait(TimeSpan.FromSeconds(10));

		var server = new FixServer { Address = "127.0.0.1", Port = int.Parse(args[0]) };
		// Pending security searches keyed by their filter; a new request whose filter equals a
		// pending one replaces it, so only the later request is answered.
		var searches = new ConcurrentDictionary<SecurityFilter, SecurityListReq>();
		// Clients per security for market data; a bag keeps duplicates, so a client that asks
		// twice for one security gets each update twice.
		var subscribers = new ConcurrentDictionary<Security, ConcurrentBag<ClientId>>();
		// Each order registered from a FIX request, with the client that sent it; only these
		// orders' states and trades are sent, and entries stay for the whole run.
		var orders = new ConcurrentDictionary<Order, ClientId>();
		// Logged-on clients, used as a set: portfolio and position changes go to all of them.
		var clients = new ConcurrentDictionary<ClientId, bool>();

		// Every send goes through here, so a send that throws is printed with its label and the
		// other sends in the same handler still go out.
		void Answer(string what, Action send)
		{
			try
			{
				send();
			}
			catch (Exception e)
			{
				Print($"{what}: {e.GetType().Name}: {e.Message}");
			}
		}

		// A security no client asked for gives an empty list, so its updates go nowhere.
		IEnumerable<ClientId> Subscribers(Security security) => subscribers.TryGetValue(security, out var c) ? c : [];

		server.Error += e => Print($"server error: {e.GetType().Name}: {e.Message}");
		server.Login += (client, username, password) =>
		{
			Print($"logon {client.SenderId}=>{client.TargetId} user {username}");
			// The client is recorded before the logon answer, so it also gets portfolio and
			// position changes if that answer fails.
			clients[client] = true;
			Answer("logon", () => server.SendLogon(client));
		};
		server.Logout += client => { Print($"logout {client.SenderId}"); clients.TryRemove(client, out _); };
		server.SecurityListRequest += request =>
		{
			Print($"security list {request.Id} {request.Filter.Code}@{request.Filter.Exchange}");
			searches[request.Filter] = request;
			connector.SearchSecurities(request.Filter);
		};
		// Results for filters not pending here are ignored; TryRemove answers each request once.
		connector.SearchSecuritiesResult += (filter, _, found) =>
		{
			if (searches.TryRemove(filter, out var request))
				Answer("security list", () => server.Send(request.Client, request.Id, found));
		};
		server.RequestForPositions += request =>
		{
			// request.Account is only printed: every portfolio and position the connector holds is
			// sent.
			Print($"positions for {request.Account}: {connector.Portfolios.Count()} portfolios, {connector.Positions.Count()} positions");
			foreach (var portfolio in connector.Portfolios)
				Answer("portfolio", () => server.Send(request.Client, portfolio));
			foreach (var position in connector.Positions)
				Answer("position", () => server.Send(request.Client, position));
		};
		server.OrderMassStatusRequest += request =>
		{
			Print($"orders for {request.Account}: {connector.Orders.Count()}");
			foreach (var order in connector.Orders)
				Answer("order", () => server.Send(request.Client, order));
		};
		server.MarketDataRequest += request =>
		{
			// The code must match; the exchange is checked only when the filter gives one, so an
			// empty exchange takes the first security with that code.
			var security = connector.Securities.FirstOrDefault(s => s.Code == request.Filter.Code && (string.IsNullOrEmpty(request.Filter.Exchange) || s.Exchange == request.Filter.Exchange));
			Print($"market data {request.RequestId} {request.Filter.Code}@{request.Filter.Exchange}: {(security == null ? "not found" : "subscribe")}");
			if (security == null)
			{
				Answer("market data", () => server.Send(request.Client, request.RequestId, "Security not found"));
				return;
			}

			subscribers.GetOrAdd(security, _ => new()).Add(request.Client);
			// Trades ask for TimeAndSales, best prices or depth ask for MarketDepth; a request for
			// trades and best prices subscribes TimeAndSales|MarketDepth.
			connector.SubscribeToMarketData(security, (request.IsTrades ? SubscriptionType.TimeAndSales : 0) | (request.IsBestPrices || request.IsMarketDepths ? SubscriptionType.MarketDepth : 0));
		};
		connector.NewTrades += trades =>
		{
			foreach (var trade in trades)
				foreach (var client in Subscribers(trade.Security))
					Answer("trade", () => server.Send(client, trade));
		};
		connector.MarketDepthsUpdate += depths =>
		{
			// Rows are grouped by security, so each subscriber gets one depth message per security
			// with all its rows.
			foreach (var group in depths.GroupBy(d => d.Security))
				foreach (var client in Subscribers(group.Key))
					Answer("depth", () => server.Send(client, group.Key, group.ToArray()));
		};
		connector.BestBidAskUpdates += depth =>
		{
			foreach (var client in Subscribers(depth.Security))
				Answer("best price", () => server.Send(client, depth));
		};
		server.OrderRegisterRequest += request =>
		{
			// The FIX security id is matched as "Code@Exchange", so "ABC@XYZ" finds code ABC on
			// exchange XYZ.
			var security = connector.Securities.FirstOrDefault(s => s.Code + "@" + s.Exchange == request.Order.SecurityId);
			Print($"register {request.Order.UserExtId} {request.Order.SecurityId} {request.Order.Direction} {request.Order.Type} {request.Order.QuantityToFill}@{request.Order.Price} account {request.Order.AccountID}");
			var order = new Order
			{
				UserExtId = request.Order.UserExtId,
				Security = security,
				Portfolio = connector.Portfolios.FirstOrDefault(p => p.AccountID == request.Order.AccountID),
				Direction = request.Order.Direction,
				Type = request.Order.Type,
				Price = request.Order.Price,
				TriggerPrice = request.Order.TriggerPrice,
				QuantityToFill = request.Order.QuantityToFill,
				OCOGroup = request.Order.OCOGroup,
			};
			// An unknown security or account is refused here and never reaches the connector.
			if (security == null || order.Portfolio == null)
			{
				Answer("register", () => server.Send(request.Client, request.Order, "Security or account not found"));
				return;
			}

			// The client is mapped before RegisterOrder, so order events raised during that call
			// already find it.
			orders[order] = request.Client;
			connector.RegisterOrder(order);
		};
		server.OrderCancelRequest += request =>
		{
			// Only orders registered through this server are searched, by UserExtId; an unknown id
			// is only printed and no answer goes back.
			var order = orders.Keys.FirstOrDefault(o => o.UserExtId == request.Order.UserExtId);
			Print($"cancel {request.Order.UserExtId}: {(order == null ? "not found" : order.Id)}");
			if (order != null)
				connector.CancelOrder(order);
		};

		void SendOrder(Order order)
		{
			if (orders.TryGetValue(order, out var client))
				Answer("order", () => server.Send(client, order));
		}

		connector.NewOrders += os => { foreach (var o in os) SendOrder(o); };
		connector.OrderChanged += SendOrder;
		connector.OrdersRegisterFailed += (message, order) =>
		{
			if (orders.TryGetValue(order, out var client))
				Answer("order refuse", () => server.Send(client, order, message));
		};
		connector.NewMyTrades += trades =>
		{
			foreach (var trade in trades)
				if (trade.Order != null && orders.TryGetValue(trade.Order, out var client))
					Answer("my trade", () => server.Send(client, trade));
		};
		connector.PortfoliosChanged += ps =>
		{
			foreach (var p in ps)
				foreach (var client in clients.Keys)
					Answer("portfolio", () => server.Send(client, p));
		};
		connector.NewPositions += ps =>
		{
			foreach (var p in ps)
				foreach (var client in clients.Keys)
					Answer("position", () => server.Send(client, p));
		};
		connector.PositionsChanged += ps =>
		{
			foreach (var p in ps)
				foreach (var client in clients.Keys)
					Answer("position", () => server.Send(client, p));
		};

		server.Start();
		Print($"FIX server on {server.Address}:{server.Port}, connector {settings.Type}");
		Thread.Sleep(TimeSpan.FromSeconds(seconds));
		// The server stops before the connector disconnects; the one-second pause comes before
		// "stopped" is printed and the program exits.
		server.Stop();
		connector.Disconnect();
		Thread.Sleep(1000);
		Print("stopped");
		return 0;
	}
}
