// Stand-in for the dxFeed .NET API: the events its subscriptions deliver, made from the lines of the run's input.
using System;
using System.Collections;
using System.Collections.Generic;
using com.dxfeed.api.candle;
using com.dxfeed.api.data;
using com.dxfeed.api.events;
using com.dxfeed.native;

namespace com.dxfeed.native.api
{
	internal sealed class EventBuf<T> : IDxEventBuf<T>
	{
		private readonly T[] events;

		public EventBuf(string symbol, EventFlag flags, params T[] events)
		{
			Symbol = symbol;
			EventParams = new EventParams(flags);
			this.events = events;
		}

		public string Symbol { get; }

		public EventParams EventParams { get; }

		public int Size => events.Length;

		public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)events).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

}

namespace com.dxfeed.api.events.market
{
	internal abstract class MarketEvent : IDxMarketEvent
	{
		protected MarketEvent(InputEvent e) => EventSymbol = e.Symbol;

		public string EventSymbol { get; }

		object IDxEventType.EventSymbol => EventSymbol;
	}

	internal sealed class Quote : MarketEvent, IDxQuote
	{
		public Quote(InputEvent e, DateTime time) : base(e)
		{
			Scope = e.Scope;
			BidTime = AskTime = time;
			BidPrice = e.Number("bid");
			BidSize = e.Number("bidSize");
			AskPrice = e.Number("ask");
			AskSize = e.Number("askSize");
		}

		public Scope Scope { get; }
		public DateTime BidTime { get; }
		public double BidPrice { get; }
		public double BidSize { get; }
		public DateTime AskTime { get; }
		public double AskPrice { get; }
		public double AskSize { get; }

		public override string ToString() => $"Quote {EventSymbol} {BidSize}@{BidPrice} / {AskSize}@{AskPrice}";
	}
}

namespace com.dxfeed.api.events.trade
{
	using com.dxfeed.api.events.market;

	internal sealed class TimeAndSale : MarketEvent, IDxTimeAndSale
	{
		public TimeAndSale(InputEvent e, DateTime time) : base(e)
		{
			Scope = e.Scope;
			EventFlags = e.Flags;
			Index = long.Parse(e.Get("index", "0"), System.Globalization.CultureInfo.InvariantCulture);
			Time = time;
			Price = e.Number("price");
			Size = e.Number("size");
			BidPrice = e.Number("bid");
			AskPrice = e.Number("ask");
			ExchangeSaleConditions = e.Get("conditions", string.Empty);
			AggressorSide = Enum.Parse<Side>(e.Get("side", nameof(Side.Undefined)), true);
			IsValidTick = e.Get("valid", "true") != "false";
		}

		public Scope Scope { get; }
		public EventFlag EventFlags { get; }
		public long Index { get; }
		public DateTime Time { get; }
		public double Price { get; }
		public double Size { get; }
		public double BidPrice { get; }
		public double AskPrice { get; }
		public string ExchangeSaleConditions { get; }
		public Side AggressorSide { get; }
		public bool IsValidTick { get; }

		public override string ToString() => $"TimeAndSale {EventSymbol} {AggressorSide} {Size}@{Price}";
	}

}

namespace com.dxfeed.api.events.market
{
	internal sealed class Summary : MarketEvent, IDxSummary
	{
		public Summary(InputEvent e) : base(e) => OpenInterest = e.Number("openInterest");

		public double OpenInterest { get; }
	}

	internal sealed class Candle : IDxCandle
	{
		public Candle(InputEvent e, CandleSymbol symbol, DateTime time)
		{
			EventSymbol = symbol;
			EventFlags = e.Flags;
			Time = time;
			TimeStamp = (long)(time - DateTime.UnixEpoch).TotalMilliseconds;
			Index = TimeStamp << 22;
			Count = e.Number("count");
			Open = e.Number("open");
			High = e.Number("high");
			Low = e.Number("low");
			Close = e.Number("close");
			Volume = e.Number("volume");
			BidVolume = e.Number("bidVolume");
			AskVolume = e.Number("askVolume");
			OpenInterest = e.Number("openInterest");
			// VWAP and ImpVolatility are always NaN and Sequence is always 0 in this stub,
			// whatever the input line says, while candles from the real feed carry values for
			// them.
			VWAP = ImpVolatility = double.NaN;
		}

		public CandleSymbol EventSymbol { get; }
		object IDxEventType.EventSymbol => EventSymbol;
		public IndexedEventSource Source => IndexedEventSource.DEFAULT;
		public EventFlag EventFlags { get; set; }
		public long Index { get; }
		public DateTime Time { get; }
		public int Sequence => 0;
		public long TimeStamp { get; }
		public double Count { get; }
		public double Open { get; }
		public double High { get; }
		public double Low { get; }
		public double Close { get; }
		public double Volume { get; }
		public double VWAP { get; }
		public double BidVolume { get; }
		public double AskVolume { get; }
		public double OpenInterest { get; }
		public double ImpVolatility { get; }

		public object Clone() => MemberwiseClone();

		public override string ToString() => $"Candle {EventSymbol} {Time:O} {Open}/{High}/{Low}/{Close} v={Volume}";
	}
}
