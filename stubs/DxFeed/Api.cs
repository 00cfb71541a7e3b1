// Stand-in for the dxFeed .NET API (com.dxfeed.api): the connection, subscription, listener and event types that
// the dxFeed connector calls, no more.
using System;
using System.Collections.Generic;
using com.dxfeed.api.candle;
using com.dxfeed.api.connection;
using com.dxfeed.api.data;
using com.dxfeed.api.events;

namespace com.dxfeed.api.connection
{
	public enum ConnectionStatus
	{
		NotConnected,
		Connected,
		LoginRequired,
		Authorized,
	}
}

namespace com.dxfeed.api.data
{
	/// <summary>The kinds of market event a subscription asks for.</summary>
	[Flags]
	public enum EventType
	{
		None = 0,
		Trade = 1,
		Quote = 2,
		Summary = 4,
		Profile = 8,
		Order = 16,
		TimeAndSale = 32,
		Candle = 64,
	}

	/// <summary>Where an event comes from: one exchange (regional), all of them (composite), an order or an aggregate.</summary>
	public enum Scope
	{
		Composite,
		Regional,
		Aggregate,
		Order,
	}

	public enum Side
	{
		Undefined,
		Buy,
		Sell,
	}
}

namespace com.dxfeed.api.events
{
	/// <summary>Flags of an event in a snapshot or transaction.</summary>
	[Flags]
	public enum EventFlag
	{
		TxPending = 0x01,
		RemoveEvent = 0x02,
		SnapshotBegin = 0x04,
		SnapshotEnd = 0x08,
		SnapshotSnip = 0x10,
	}

	public interface IDxEventType
	{
		object EventSymbol { get; }
	}

	public interface IDxEventType<out T> : IDxEventType
	{
		new T EventSymbol { get; }
	}

	/// <summary>A market event of an instrument named by a text symbol.</summary>
	public interface IDxMarketEvent : IDxEventType<string>
	{
	}

	public interface IDxIndexedEvent
	{
		IndexedEventSource Source { get; }

		EventFlag EventFlags { get; set; }

		long Index { get; }
	}

	public interface IDxQuote : IDxMarketEvent
	{
		Scope Scope { get; }

		DateTime BidTime { get; }

		double BidPrice { get; }

		double BidSize { get; }

		DateTime AskTime { get; }

		double AskPrice { get; }

		double AskSize { get; }
	}

	public interface IDxTimeAndSale : IDxMarketEvent
	{
		Scope Scope { get; }

		EventFlag EventFlags { get; }

		long Index { get; }

		DateTime Time { get; }

		double Price { get; }

		double Size { get; }

		double BidPrice { get; }

		double AskPrice { get; }

		string ExchangeSaleConditions { get; }

		Side AggressorSide { get; }

		bool IsValidTick { get; }
	}

	public interface IDxOrder : IDxMarketEvent
	{
		Scope Scope { get; }

		EventFlag EventFlags { get; }

		long Index { get; }

		DateTime Time { get; }

		Side Side { get; }

		double Price { get; }

		double Size { get; }
	}

	public interface IDxSummary : IDxMarketEvent
	{
		double OpenInterest { get; }
	}

	public interface IDxCandle : IDxEventType<CandleSymbol>, IDxIndexedEvent, ICloneable
	{
		DateTime Time { get; }

		int Sequence { get; }

		long TimeStamp { get; }

		double Count { get; }

		double Open { get; }

		double High { get; }

		double Low { get; }

		double Close { get; }

		double Volume { get; }

		double VWAP { get; }

		double BidVolume { get; }

		double AskVolume { get; }

		double OpenInterest { get; }

		double ImpVolatility { get; }
	}

	/// <summary>What a batch of events says of itself: its snapshot and transaction flags.</summary>
	public struct EventParams
	{
		public EventParams(EventFlag flags) => Flags = flags;

		public EventFlag Flags { get; }
	}

	/// <summary>A batch of events of one symbol, as a listener gets it.</summary>
	public interface IDxEventBuf<out T> : IEnumerable<T>
	{
		string Symbol { get; }

		EventParams EventParams { get; }

		int Size { get; }
	}

	/// <summary>The source of indexed events (orders, candles): a name.</summary>
	public class IndexedEventSource
	{
		public static readonly IndexedEventSource DEFAULT = new IndexedEventSource(0, "DEFAULT");

		public IndexedEventSource(int id, string name)
		{
			Id = id;
			Name = name;
		}

		public int Id { get; }

		public string Name { get; }

		public override string ToString() => Name;
	}

	/// <summary>The sources of order events the connector picks by feed and exchange.</summary>
	public class OrderSource : IndexedEventSource
	{
		public static readonly OrderSource NTV = new OrderSource(1, "NTV");
		public static readonly OrderSource GLBX = new OrderSource(2, "GLBX");
		public static readonly OrderSource DEX = new OrderSource(3, "DEX");
		public static readonly OrderSource AGGREGATE_ASK = new OrderSource(4, "AGGREGATE_ASK");

		private OrderSource(int id, string name) : base(id, name)
		{
		}
	}

	/// <summary>A price-level book of one symbol: its bid and ask levels, best first.</summary>
	public struct DxPriceLevelBook
	{
		public DxPriceLevelBook(string symbol, DxPriceLevel[] bids, DxPriceLevel[] asks)
		{
			Symbol = symbol;
			Bids = bids;
			Asks = asks;
		}

		public string Symbol { get; }

		public DxPriceLevel[] Bids { get; }

		public DxPriceLevel[] Asks { get; }

		public struct DxPriceLevel
		{
			public DxPriceLevel(double price, double size, DateTime time)
			{
				Price = price;
				Size = size;
				Time = time;
			}

			public double Price { get; }

			public double Size { get; }

			public DateTime Time { get; }
		}
	}
}

namespace com.dxfeed.api
{
	public interface IDxConnection : IDisposable
	{
		ConnectionStatus Status { get; }

		void Disconnect();
	}

	public interface IDxSubscription : IDisposable
	{
		void AddSymbol(string symbol);

		void AddSymbol(CandleSymbol symbol);

		void RemoveSymbols(params string[] symbols);

		void SetSource(params string[] sources);
	}

	/// <summary>A book of price levels for one symbol and source, kept up to date by the feed.</summary>
	public interface IPriceLevelBook : IDisposable
	{
		void SetHandlers(plb.IDxOnNewPriceLevelBookHandler onNewBook, plb.IDxOnPriceLevelBookUpdateHandler onBookUpdate,
			plb.IDxOnPriceLevelBookIncChangeHandler onIncrementalChange);
	}

	public interface IDxEventListener
	{
	}

	public interface IDxQuoteListener : IDxEventListener
	{
		void OnQuote<TB, TE>(TB buf) where TB : IDxEventBuf<TE> where TE : IDxQuote;
	}

	public interface IDxTimeAndSaleListener : IDxEventListener
	{
		void OnTimeAndSale<TB, TE>(TB buf) where TB : IDxEventBuf<TE> where TE : IDxTimeAndSale;
	}

	public interface IDxSummaryListener : IDxEventListener
	{
		void OnSummary<TB, TE>(TB buf) where TB : IDxEventBuf<TE> where TE : IDxSummary;
	}

	public interface IDxOrderListener : IDxEventListener
	{
	}

	public interface IDxSnapshotListener
	{
	}

	public interface IDxIncOrderSnapshotListener
	{
		void OnOrderSnapshot<TB, TE>(TB buf, bool newSnapshot) where TB : IDxEventBuf<TE> where TE : IDxOrder;
	}

	public interface IDxCandleListener : IDxEventListener
	{
		void OnCandle<TB, TE>(TB buf) where TB : IDxEventBuf<TE> where TE : IDxCandle;
	}

	public interface IDxCandleSnapshotListener
	{
		void OnCandleSnapshot<TB, TE>(TB buf) where TB : IDxEventBuf<TE> where TE : IDxCandle;
	}
}

namespace com.dxfeed.api.plb
{
	public interface IDxOnNewPriceLevelBookHandler
	{
		void OnNewBook(DxPriceLevelBook book);
	}

	public interface IDxOnPriceLevelBookUpdateHandler
	{
		void OnBookUpdate(DxPriceLevelBook book);
	}

	/// <summary>Told what changed between two states of a book: the levels removed, added and changed.</summary>
	public interface IDxOnPriceLevelBookIncChangeHandler
	{
		void OnBookIncrementalChange(DxPriceLevelBook removals, DxPriceLevelBook additions, DxPriceLevelBook updates);
	}
}

namespace com.dxfeed.api.events.market
{
}

namespace com.dxfeed.api.events.trade
{
}
