// Does the platform's part for one connector and no more: finds the connector's settings class by name among
// the dlls beside this program (as the platform's ConnectorLoader does), sets the settings given as Name=Value
// (as the settings grid would), creates the connector through the settings and applies them (as ConnectorManager
// does once its licence check has passed; that check is not part of this run), connects, and prints what the
// connector reports: connection state, securities, trades and depth of one security, portfolios and positions,
// an order's states and trades, its cancellation; then disconnects.
//
// Usage: ConnectorRun <SettingsClass> [Name=Value ...] [--security CODE] [--exchange EXCHANGE] [--data DIR] [--order Direction:Type:Quantity[:Price]]
//                     [--candles Type:Period[:PriceLevel]] [--wait SECONDS]
// --exchange: the exchange the platform names in its search for the security; --data: the connector's data folder
// (else data/<settings type> beside the program); --candles: a connector that builds candles itself (ICandleProvider) is
// asked for the security's candles of the last day, as the platform's history provider asks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BRARIVIA.Core;
using OBVENO.DataFeedsCore;

internal static class Program
{
	private static readonly DateTime Start = DateTime.UtcNow;

	private static void Print(string text) => Console.WriteLine($"[{(DateTime.UtcNow - Start).TotalSeconds,6:0.000}] {text}");

	private static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("Usage: ConnectorRun <SettingsClass> [Name=Value ...] [--security CODE] [--exchange EXCHANGE] [--data DIR] [--order Direction:Type:Quantity[:Price]] [--wait SECONDS]");
			return 2;
		}

		string securityCode = null, orderText = null, exchange = null, dataDir = null, candlesText = null;
		var wait = TimeSpan.FromSeconds(5);
		var values = new List<(string Name, string Value)>();
		for (var i = 1; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--security": securityCode = args[++i]; break;
				case "--order": orderText = args[++i]; break;
				case "--exchange": exchange = args[++i]; break;
				case "--data": dataDir = args[++i]; break;
				case "--candles": candlesText = args[++i]; break;
				case "--wait": wait = TimeSpan.FromSeconds(double.Parse(args[++i])); break;
				default:
					var eq = args[i].IndexOf('=');
					values.Add((args[i][..eq], args[i][(eq + 1)..]));
					break;
			}
		}

		// The settings class, found the way the platform finds connectors; else a connector class that no settings
		// class makes in the mode its constructor gives (027's FixConnector in its OBVENO mode), its values set on it.
		var type = ConnectorTypes.Find<IConnectorSettings>().FirstOrDefault(t => t.Name == args[0] || t.FullName == args[0])
			?? ConnectorTypes.Find<IDataFeedConnector>().FirstOrDefault(t => t.Name == args[0] || t.FullName == args[0]);
		if (type == null)
		{
			Console.Error.WriteLine($"No connector settings class {args[0]} beside the program; there are: {string.Join(", ", ConnectorTypes.Find<IConnectorSettings>().Select(t => t.FullName))}");
			return 2;
		}

		var made = Activator.CreateInstance(type);
		// The platform makes a connection's settings with market data on (ConnectorSettingsManager2).
		if (made is IConnectorSettings madeSettings)
			madeSettings.IsMarketDataEnabled = true;
		foreach (var (name, value) in values)
			ConnectorTypes.SetProperty(made, name, value);
		var settings = made as IConnectorSettings;
		Print($"{(settings != null ? "settings" : "connector")} {type.FullName} ({settings?.Type ?? type.Name}): {string.Join(", ", values.Select(v => v.Name + "=" + (v.Name is "Key" or "Secret" ? "***" : v.Value)))}");

		var dataPath = Directory.CreateDirectory(dataDir ?? Path.Combine(AppContext.BaseDirectory, "data", settings?.Type ?? type.Name)).FullName;
		var connector = settings?.CreateConnector(dataPath) ?? (IDataFeedConnector)made;
		if (settings != null)
			settings.ApplySettings(connector);
		else
			connector.DataPath = dataPath;

		var connected = new ManualResetEventSlim();
		var disconnected = new ManualResetEventSlim();
		var searched = new ManualResetEventSlim();
		var found = new List<Security>();
		connector.Connected += () => { Print("Connected"); connected.Set(); };
		connector.Disconnected += () => { Print("Disconnected"); disconnected.Set(); };
		connector.Error += e => Print($"Error: {e.GetType().Name}: {e.Message}");
		connector.NewSecurities += s => Print($"new securities: {s.Count()}");
		connector.SearchSecuritiesResult += (f, e, s) =>
		{
			Print($"search {f}: {(e != null ? $"error '{e.Message}', " : "")}found ({s.Count()}) {string.Join(", ", s.Select(x => x.Code))}");
			found.AddRange(s);
			searched.Set();
		};
		connector.NewTrades += ts => { foreach (var t in ts) Print($"trade {t.Security?.Code} {t.Time:O} {t.OrderDirection} {t.Volume}@{t.Price} oi={t.OpenInterest}"); };
		connector.MarketDepthsUpdate += ds => Print($"depth {string.Join("; ", ds.Select(d => $"{d.Security?.Code} {d.Type} {d.Volume}@{d.Price}"))}");
		connector.BestBidAskUpdates += d => Print($"best {d.Security?.Code} {d.Type} {d.Volume}@{d.Price}");
		connector.NewPortfolios += ps => { foreach (var p in ps) Print($"new portfolio {Portfolio(p)}"); };
		connector.PortfoliosChanged += ps => { foreach (var p in ps) Print($"portfolio {Portfolio(p)}"); };
		connector.NewPositions += ps => { foreach (var p in ps) Print($"new position {Position(p)}"); };
		connector.PositionsChanged += ps => { foreach (var p in ps) Print($"position {Position(p)}"); };
		connector.NewOrders += os => { foreach (var o in os) Print($"new order {Order(o)}"); };
		connector.OrderChanged += o => Print($"order {Order(o)}");
		connector.OrdersRegisterFailed += (m, o) => Print($"order register failed: {m} | {Order(o)}");
		connector.OrdersCancelFailed += (m, o) => Print($"order cancel failed: {m} | {Order(o)}");
		connector.NewMyTrades += ts => { foreach (var t in ts) Print($"my trade {t.Id} order {t.OrderId} {t.Security?.Code} {t.OrderDirection} {t.Volume}@{t.Price}"); };

		Print("Connect");
		connector.Connect();
		WaitHandle.WaitAny(new[] { connected.WaitHandle, disconnected.WaitHandle }, wait);
		Print($"state: IsConnected={connector.IsConnected} IsConnecting={connector.IsConnecting}");
		// A refused connect ends the run: the platform asks nothing more of a connection that did not connect.
		if (disconnected.IsSet && !connector.IsConnected)
			return 1;

		var securities = connector.Securities.ToArray();
		Print($"securities ({securities.Length}): {string.Join(", ", securities.Select(s => $"{s.Code} tick={s.TickSize} lot={s.LotSize}{(s.Expiration != default ? " exp=" + s.Expiration.ToString("yyyy-MM-dd") : "")}"))}");

		Security security = null;
		if (securityCode != null)
		{
			security = securities.FirstOrDefault(s => s.Code == securityCode);
			if (security == null)
			{
				// The platform asks the connector for a security it does not list.
				Print($"SearchSecurities {securityCode}");
				connector.SearchSecurities(new SecurityFilter { Code = securityCode, Exchange = exchange });
				searched.Wait(wait);
				// A connector may report the search before it lists the security: the platform takes the search's result.
				security = connector.Securities.FirstOrDefault(s => s.Code == securityCode) ?? found.FirstOrDefault(s => s.Code == securityCode);
			}
		}

		if (security != null)
		{
			Print($"Subscribe {security.Code}: trades and depth");
			connector.SubscribeToMarketData(security, SubscriptionType.TimeAndSales | SubscriptionType.MarketDepth);
			Thread.Sleep(wait);
		}

		if (security != null && candlesText != null && connector is BRARIVIA.Core.Candles.ICandleProvider provider)
			RunCandles(provider, security, candlesText, wait);

		Print($"portfolios: {string.Join("; ", connector.Portfolios.Select(Portfolio))}");
		Print($"positions: {string.Join("; ", connector.Positions.Select(Position))}");

		if (security != null && orderText != null)
		{
			var parts = orderText.Split(':');
			var order = new Order
			{
				Security = security,
				Portfolio = connector.Portfolios.FirstOrDefault(),
				Direction = Enum.Parse<OrderDirections>(parts[0], true),
				Type = Enum.Parse<OrderTypes>(parts[1], true),
				QuantityToFill = decimal.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture),
				Price = parts.Length > 3 ? decimal.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture) : 0,
			};
			Print($"RegisterOrder {Order(order)}");
			connector.RegisterOrder(order);
			Thread.Sleep(wait);
			Print($"my trades: {string.Join("; ", connector.MyTrades.Select(t => $"{t.Id} {t.Volume}@{t.Price}"))}");

			Print($"CancelOrder {Order(order)}");
			connector.CancelOrder(order);
			Thread.Sleep(wait);
			Print($"orders: {string.Join("; ", connector.Orders.Select(Order))}");
		}

		Print("Disconnect");
		disconnected.Reset();
		connector.Disconnect();
		disconnected.Wait(wait);
		Print($"state: IsConnected={connector.IsConnected}");
		return 0;
	}

	/// <summary>
	/// Candles as the platform's history provider asks a candle provider for them: its contracts (the instruments it
	/// offers), then a request of the last day; it prints the snapshot, the live candles and errors, then unsubscribes.
	/// </summary>
	private static void RunCandles(BRARIVIA.Core.Candles.ICandleProvider provider, Security security, string text, TimeSpan wait)
	{
		var parts = text.Split(':');
		var request = new BRARIVIA.Core.Candles.OuterCandlesRequest(DateTime.UtcNow.AddDays(-1), security,
			parts.Length > 2 ? decimal.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture) : 0,
			Enum.Parse<BRARIVIA.Core.DataProvider.Requests.CandleTypes>(parts[0], true),
			decimal.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), 1);
		provider.CandlesSnapshot += (_, c) => Print($"candles snapshot ({c.Candles.Count}) {string.Join("; ", c.Candles.Select(Candle))}");
		provider.NewCandles += (_, c) => Print($"new candles {string.Join("; ", c.Candles.Select(Candle))}");
		provider.CandlesError += (_, _, e) => Print($"candles error: {e?.GetType().Name}: {e?.Message}");
		try
		{
			Print($"contracts: {string.Join(", ", provider.Contracts.Select(c => $"{c.Code} {c.Instrument?.Exchange?.Code} tz={c.Instrument?.Exchange?.TimeZone}"))}");
			Print($"RequestCandles {request}");
			provider.RequestCandles(request);
			Thread.Sleep(wait);
			Print("UnsubscribeCandles");
			provider.UnsubscribeCandles(request);
		}
		catch (Exception e)
		{
			Print($"candles: {e.GetType().Name}: {e.Message}");
		}
	}

	private static string Candle(BRARIVIA.Core.Candles.VolumeCandle c) =>
		$"{c.OpenTime:O} {c.OpenPrice}/{c.HighPrice}/{c.LowPrice}/{c.ClosePrice} bid={c.BidVolume} ask={c.AskVolume} ticks={c.Ticks}";

	private static string Portfolio(Portfolio p) => $"{p.AccountID} '{p.Name}' balance={p.Balance} openPnL={p.OpenPnL} closedPnL={p.ClosedPnL}";

	private static string Position(Position p) => $"{p.AccountID} {p.Security?.Code} volume={p.Volume} avg={p.AveragePrice} unrealized={p.UnrealizedPnL} realized={p.RealizedPnL}";

	private static string Order(Order o) => $"ext={o.ExtId} id={o.Id} {o.Security?.Code} {o.Direction} {o.Type} {o.QuantityToFill}@{o.Price} unfilled={o.Unfilled} {o.State}";
}
