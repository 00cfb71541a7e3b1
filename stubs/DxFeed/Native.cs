// Stand-in for the dxFeed .NET API (com.dxfeed.native): the connection, its subscriptions and price-level books.
// No native library and no feed are behind it: the connection reads the run's input file named by its address
// (see Input.cs) and its subscriptions and books deliver that file's events of their symbols to their listeners,
// each on a thread of its own, in the file's order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using com.dxfeed.api;
using com.dxfeed.api.candle;
using com.dxfeed.api.connection;
using com.dxfeed.api.data;
using com.dxfeed.api.events;
using com.dxfeed.api.plb;
using com.dxfeed.api.events.market;
using com.dxfeed.api.events.trade;
using com.dxfeed.native.api;

namespace com.dxfeed.native
{
	public static class NativeTools
	{
		internal static string LogPath { get; private set; }

		/// <summary>Starts the log the connection writes what it is asked to (connect, subscriptions, books) into.</summary>
		public static void InitializeLogging(string path, bool overwrite, bool verbose, bool logDataTransfer)
		{
			// The verbose and logDataTransfer flags are ignored in this stub, and the log holds
			// only the lines its Log method writes, where the real call sets up the native
			// library's own logging with those flags.
			LogPath = path;
			if (overwrite)
				File.WriteAllText(path, string.Empty);
		}

		internal static void Log(string text)
		{
			var path = LogPath;
			if (path == null)
				return;
			lock (typeof(NativeTools))
				File.AppendAllText(path, $"{DateTime.UtcNow:O} {text}{Environment.NewLine}");
		}
	}

	public sealed class NativeConnection : IDxConnection
	{
		private readonly Input input;
		private readonly string token;
		private readonly Action<IDxConnection, ConnectionStatus, ConnectionStatus> onStatusChanged;
		private readonly List<IDisposable> children = new();
		private readonly object sync = new();

		public NativeConnection(string address, Action<IDxConnection> onConnect, Action<IDxConnection, ConnectionStatus, ConnectionStatus> onStatusChanged)
			: this(address, null, onConnect, onStatusChanged)
		{
		}

		/// <summary>Opens the input named by the address; it then logs in with the token, on a thread of its own.</summary>
		public NativeConnection(string address, string token, Action<IDxConnection> onConnect, Action<IDxConnection, ConnectionStatus, ConnectionStatus> onStatusChanged)
		{
			if (address == null)
				throw new ArgumentNullException(nameof(address));

			var path = Regex.Replace(address, @":\d+$", string.Empty);
			if (!File.Exists(path))
				throw new InvalidOperationException($"Unable to connect to {address}: no input file {Path.GetFullPath(path)}");

			input = Input.Read(path);
			this.token = token;
			this.onStatusChanged = onStatusChanged;
			NativeTools.Log($"connect {address}");

			Task.Run(() =>
			{
				onConnect?.Invoke(this);
				SetStatus(ConnectionStatus.Connected);
				if (input.Token == null || input.Token == token)
				{
					SetStatus(ConnectionStatus.Authorized);
					return;
				}

				NativeTools.Log($"token refused: {token}");
				SetStatus(ConnectionStatus.LoginRequired);
				SetStatus(ConnectionStatus.NotConnected);
			});
		}

		public ConnectionStatus Status { get; private set; } = ConnectionStatus.NotConnected;

		internal Input Input => input;

		private void SetStatus(ConnectionStatus status)
		{
			ConnectionStatus old;
			lock (sync)
			{
				old = Status;
				if (old == status)
					return;
				Status = status;
			}

			onStatusChanged?.Invoke(this, old, status);
		}

		/// <summary>A subscription to these kinds of event of the symbols added to it, from <paramref name="time"/> on.</summary>
		public IDxSubscription CreateSubscription(EventType types, DateTime time, IDxEventListener listener) =>
			Add(new NativeSubscription(this, types, time, listener));

		/// <summary>A subscription to the candles of the candle symbols added to it, from <paramref name="time"/> on.</summary>
		public IDxSubscription CreateSubscription(DateTime time, IDxCandleListener listener) =>
			Add(new NativeSubscription(this, EventType.Candle, time, listener));

		/// <summary>The price-level book of a symbol from a source, cut to <paramref name="levels"/> levels a side (0: all).</summary>
		public IPriceLevelBook CreatePriceLevelBook(string symbol, string source, int levels) =>
			Add(new NativePriceLevelBook(this, symbol, source, levels));

		private T Add<T>(T child) where T : IDisposable
		{
			lock (sync)
				children.Add(child);
			return child;
		}

		internal bool IsOpen => Status == ConnectionStatus.Authorized;

		public void Disconnect()
		{
			NativeTools.Log("disconnect");
			Close();
			SetStatus(ConnectionStatus.NotConnected);
		}

		private void Close()
		{
			IDisposable[] all;
			lock (sync)
			{
				all = children.ToArray();
				children.Clear();
			}

			foreach (var child in all)
				child.Dispose();
		}

		public void Dispose()
		{
			Close();
			lock (sync)
				Status = ConnectionStatus.NotConnected;
		}
	}

	/// <summary>Delivers events in order on one worker; stops when disposed.</summary>
	internal abstract class Deliverer : IDisposable
	{
		private readonly object gate = new();
		private Task last = Task.CompletedTask;
		protected readonly CancellationTokenSource Closed = new();

		protected void Deliver(Action action)
		{
			lock (gate)
				last = last.ContinueWith(_ =>
				{
					if (!Closed.IsCancellationRequested)
						action();
				}, TaskScheduler.Default);
		}

		public virtual void Dispose() => Closed.Cancel();
	}

	internal sealed class NativeSubscription : Deliverer, IDxSubscription
	{
		private readonly NativeConnection connection;
		private readonly EventType types;
		private readonly DateTime fromTime;
		private readonly IDxEventListener listener;
		private readonly HashSet<string> symbols = new();
		private string[] sources = Array.Empty<string>();

		public NativeSubscription(NativeConnection connection, EventType types, DateTime fromTime, IDxEventListener listener)
		{
			this.connection = connection;
			this.types = types;
			this.fromTime = fromTime;
			this.listener = listener ?? throw new ArgumentNullException(nameof(listener));
		}

		/// <summary>The order sources asked for (order events only; quotes, trades and summaries have none).</summary>
		public void SetSource(params string[] sources) => this.sources = sources;

		public void AddSymbol(string symbol)
		{
			lock (symbols)
				if (!symbols.Add(symbol))
					return;

			// The sources reach only this log line: the stub filters no event by source and
			// delivers no order events, where the real subscription receives orders from just
			// those sources.
			NativeTools.Log($"subscribe {types} {symbol}{(sources.Length > 0 ? " from " + string.Join(",", sources) : "")}");
			Deliver(() => Send(symbol, null));
		}

		public void AddSymbol(CandleSymbol symbol)
		{
			var text = symbol.ToString();
			lock (symbols)
				if (!symbols.Add(text))
					return;

			NativeTools.Log($"subscribe candles {text}");
			Deliver(() => Send(symbol.BaseSymbol, symbol));
		}

		public void RemoveSymbols(params string[] removed)
		{
			lock (symbols)
				foreach (var symbol in removed)
					symbols.Remove(symbol);
			NativeTools.Log($"unsubscribe {string.Join(",", removed)}");
		}

		private bool Has(string symbol)
		{
			lock (symbols)
				return symbols.Contains(symbol);
		}

		private void Send(string symbol, CandleSymbol candleSymbol)
		{
			var now = DateTime.UtcNow;
			foreach (var e in connection.Input.Events.Where(e => Matches(e, symbol, candleSymbol)))
			{
				if (!connection.IsOpen || Closed.IsCancellationRequested || !Has(candleSymbol?.ToString() ?? symbol))
					return;

				var time = e.Time(now);
				if (time < fromTime)
					continue;

				var flags = e.Flags;
				switch (e.Kind)
				{
					case "Quote" when (types & EventType.Quote) != 0 && listener is IDxQuoteListener quotes:
						quotes.OnQuote<EventBuf<IDxQuote>, IDxQuote>(new EventBuf<IDxQuote>(symbol, flags, new Quote(e, time)));
						break;
					case "TimeAndSale" when (types & EventType.TimeAndSale) != 0 && listener is IDxTimeAndSaleListener trades:
						trades.OnTimeAndSale<EventBuf<IDxTimeAndSale>, IDxTimeAndSale>(new EventBuf<IDxTimeAndSale>(symbol, flags, new TimeAndSale(e, time)));
						break;
					case "Summary" when (types & EventType.Summary) != 0 && listener is IDxSummaryListener summaries:
						summaries.OnSummary<EventBuf<IDxSummary>, IDxSummary>(new EventBuf<IDxSummary>(symbol, flags, new Summary(e)));
						break;
					case "Candle" when (types & EventType.Candle) != 0 && listener is IDxCandleListener candles:
						candles.OnCandle<EventBuf<IDxCandle>, IDxCandle>(new EventBuf<IDxCandle>(candleSymbol.ToString(), flags, new Candle(e, candleSymbol, time)));
						break;
				}
			}
		}

		/// <summary>A candle line names the base symbol, or the whole candle symbol.</summary>
		private static bool Matches(InputEvent e, string symbol, CandleSymbol candleSymbol) =>
			candleSymbol == null || !e.Symbol.Contains('{') ? e.Symbol == symbol : e.Symbol == candleSymbol.ToString();
	}

	internal sealed class NativePriceLevelBook : Deliverer, IPriceLevelBook
	{
		private readonly NativeConnection connection;
		private readonly string symbol;
		private readonly string source;
		private readonly int levels;

		public NativePriceLevelBook(NativeConnection connection, string symbol, string source, int levels)
		{
			this.connection = connection;
			this.symbol = symbol;
			this.source = source;
			this.levels = levels;
		}

		/// <summary>Starts the book: the first state goes to the new-book handler, each later one as its changes.</summary>
		public void SetHandlers(IDxOnNewPriceLevelBookHandler onNewBook, IDxOnPriceLevelBookUpdateHandler onBookUpdate,
			IDxOnPriceLevelBookIncChangeHandler onIncrementalChange)
		{
			NativeTools.Log($"book {symbol} from {source}, {levels} levels");
			Deliver(() =>
			{
				DxPriceLevelBook? previous = null;
				foreach (var e in connection.Input.Events.Where(e => e.Kind == "Book" && e.Symbol == symbol && e.Get("source", source) == source))
				{
					if (!connection.IsOpen || Closed.IsCancellationRequested)
						return;

					var time = e.Time(DateTime.UtcNow);
					var book = new DxPriceLevelBook(symbol, Levels(e.Get("bids"), time), Levels(e.Get("asks"), time));
					if (previous == null)
						onNewBook?.OnNewBook(book);
					else
					{
						// Every Book line is a whole book, so the incremental change is worked out
						// here by price from the previous line's book: bids 10x1;9x2 then 10x3;8x1
						// give 9 removed, 8 added and 10 changed.
						onIncrementalChange?.OnBookIncrementalChange(
							new DxPriceLevelBook(symbol, Removed(previous.Value.Bids, book.Bids), Removed(previous.Value.Asks, book.Asks)),
							new DxPriceLevelBook(symbol, Added(previous.Value.Bids, book.Bids), Added(previous.Value.Asks, book.Asks)),
							new DxPriceLevelBook(symbol, Changed(previous.Value.Bids, book.Bids), Changed(previous.Value.Asks, book.Asks)));
						onBookUpdate?.OnBookUpdate(book);
					}

					previous = book;
				}
			});
		}

		private DxPriceLevelBook.DxPriceLevel[] Levels(string text, DateTime time)
		{
			var all = (text ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries)
				.Select(l => l.Split('x'))
				.Select(p => new DxPriceLevelBook.DxPriceLevel(
					double.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture),
					double.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture), time));
			return (levels > 0 ? all.Take(levels) : all).ToArray();
		}

		private static DxPriceLevelBook.DxPriceLevel[] Removed(DxPriceLevelBook.DxPriceLevel[] before, DxPriceLevelBook.DxPriceLevel[] now) =>
			before.Where(b => now.All(n => n.Price != b.Price)).ToArray();

		private static DxPriceLevelBook.DxPriceLevel[] Added(DxPriceLevelBook.DxPriceLevel[] before, DxPriceLevelBook.DxPriceLevel[] now) =>
			now.Where(n => before.All(b => b.Price != n.Price)).ToArray();

		private static DxPriceLevelBook.DxPriceLevel[] Changed(DxPriceLevelBook.DxPriceLevel[] before, DxPriceLevelBook.DxPriceLevel[] now) =>
			now.Where(n => before.Any(b => b.Price == n.Price && b.Size != n.Size)).ToArray();
	}
}
