using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using com.dxfeed.api;
using com.dxfeed.api.events;
using com.dxfeed.api.plb;
using Utils.Common.Logging;

/// <summary>
/// Слушатель событий DXFeed
/// </summary>
internal sealed partial class MarketEventRelay : BaseLoggerSource, IDxQuoteListener, IDxEventListener, IDxOrderListener, IDxTimeAndSaleListener, IDxIncOrderSnapshotListener, IDxSnapshotListener, IDxOnNewPriceLevelBookHandler, IDxOnPriceLevelBookUpdateHandler, IDxOnPriceLevelBookIncChangeHandler, IDxSummaryListener
{
	#region Fields

	/// <summary>
	/// Контекст
	/// </summary>
	private readonly QuoteHistory _context;

	/// <summary>
	/// Слушатель событий
	/// </summary>
	private readonly Action<IDxMarketEvent> _listen;

	/// <summary>
	/// Кэш сообщений, принимаемых такими пачками, что нам нужно больше всех отдавать только послений запакованный пакет
	/// </summary>
	private readonly ConcurrentDictionary<string, Queue<IDxTimeAndSale>> _listTimeAndSaleEvents = new ConcurrentDictionary<string, Queue<IDxTimeAndSale>>();

	#endregion Fields

	#region Constructors

	/// <summary>
	/// .ctor
	/// </summary>
	/// <param name="context">Контекст</param>
	/// <param name="listen">Слушатель событий</param>
	public MarketEventRelay(QuoteHistory context, Action<IDxMarketEvent> listen)
	{
		if (context == null)
			throw new ArgumentNullException(nameof(context));

		if (listen == null)
			throw new ArgumentNullException(nameof(listen));

		_context = context;
		_listen = listen;
		LoggerName = nameof(MarketEventRelay);
	}

	#endregion Constructors

	#region Msg

	/// <summary>
	/// Обработка сделок
	/// </summary>
	/// <param name="msg">Пакет сделок</param>
	public void OnTimeAndSale<TB, TE>(TB msg) where TB : IDxEventBuf<TE> where TE : IDxTimeAndSale
	{
		try
		{
			var events = msg.Cast<IDxTimeAndSale>();

			Queue<IDxTimeAndSale> deque;

			_listTimeAndSaleEvents.TryGetValue(msg.Symbol, out deque);

			// A batch flagged SnapshotBegin always starts a fresh queue for the symbol. The new
			// queue replaces any queue already stored for the symbol.
			if ((msg.EventParams.Flags & EventFlag.SnapshotBegin) == EventFlag.SnapshotBegin)
			{
				deque = new Queue<IDxTimeAndSale>();
				_listTimeAndSaleEvents[msg.Symbol] = deque;
			}

			// Only a symbol with an open queue is buffered. Without one, a batch that ends a
			// snapshot goes straight through unchanged, and RemoveEvent entries are kept.
			if (deque != null && ((msg.EventParams.Flags & EventFlag.SnapshotEnd) == EventFlag.SnapshotEnd || (msg.EventParams.Flags & EventFlag.SnapshotSnip) == EventFlag.SnapshotSnip))
			{
				foreach (var candle in events)
				{
					// Entries flagged RemoveEvent are dropped, as they are in batches buffered
					// earlier.
					if ((candle.EventFlags & EventFlag.RemoveEvent) == EventFlag.RemoveEvent)
						continue;

					deque.Enqueue(candle);
				}

				_listTimeAndSaleEvents.TryRemove(msg.Symbol, out _);
				// The buffered snapshot is passed on in reverse arrival order. For batches [a,b]
				// then [c], the output is c,b,a.
				events = deque.Reverse().ToList();
				// Clearing the local queue sends the finished snapshot on to forwarding below
				// instead of buffering it again.
				deque = null;
			}

			// A snapshot is still open, so this batch is held back and nothing is forwarded yet.
			if (deque != null)
			{
				foreach (var candle in events)
				{
					if ((candle.EventFlags & EventFlag.RemoveEvent) == EventFlag.RemoveEvent)
						continue;

					deque.Enqueue(candle);
				}
				return;
			}

			foreach (var msgEvent in _context.EnumerateMarketEvents(msg.Symbol, events))
			{
				_listen(msgEvent);
			}
		}
		catch (Exception ex)
		{
			// Errors are logged and swallowed so that one bad batch does not break the feed
			// callback.
			LoggerHelper.LogError(this, $"[{nameof(OnTimeAndSale)}]", ex, true);
		}
	}

	/// <summary>
	/// Обработка заявок
	/// </summary>
	/// <param name="msg">Пакет ордеров</param>
	/// <param name="isIncremental">Инкремент</param>
	public void OnOrderSnapshot<TB, TE>(TB msg, bool isIncremental) where TB : IDxEventBuf<TE> where TE : IDxOrder
	{
		try
		{
			var message = new OrderSnapshotMessage();
			message.SetSymbol(msg.Symbol);
			message.SetOrders(msg.OfType<IDxOrder>().ToArray());
			// The isIncremental argument is stored as the completion flag.
			message.SetComplete(isIncremental);
			_listen(message);
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, $"[{nameof(OnOrderSnapshot)}]", ex, true);
		}
	}

	#endregion Msg

	#region OnNewBook

	/// <inheritdoc />
	public void OnNewBook(DxPriceLevelBook plb)
	{
		try
		{
			_listen(new OrderBookView(plb.Symbol, plb));
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, $"[{nameof(OnNewBook)}]", ex, true);
		}
	}

	#endregion OnNewBook

	#region OnBookUpdate

	/// <inheritdoc />
	public void OnBookUpdate(DxPriceLevelBook plb) { }

	#endregion OnBookUpdate

	#region OnBookIncrementalChange

	/// <inheritdoc />
	public void OnBookIncrementalChange(DxPriceLevelBook previousPlb, DxPriceLevelBook updatedPlb, DxPriceLevelBook currentPlb)
	{
		try
		{
			// The symbol is taken from previousPlb. The view receives the books in the order
			// updated, current, previous.
			_listen(new OrderBookView(previousPlb.Symbol, updatedPlb, currentPlb, previousPlb));
		}
		catch (Exception ex)
		{
			LoggerHelper.LogError(this, $"[{nameof(OnBookIncrementalChange)}]", ex, true);
		}
	}

	#endregion OnBookIncrementalChange
}
