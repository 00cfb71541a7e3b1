/*
 * Groups consecutive trade prints into a BigTrade and attaches the bid and ask quotes seen before
 * and after them. ProcessTrade turns each trade into a tick, passes it to tick handlers, then
 * either appends it to the open group or closes that group and starts a new one. A group closes
 * when the time, direction or market changes, or when price moves against its direction.
 * ProcessMarketDepth records the latest quotes, and the first bid and first ask after a print
 * become the group's NewBid and NewAsk. Only handler registration uses atomic updates; the other
 * fields are read and written without synchronization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

using OBVENO.DataFeedsCore;
using OBVENO.Types;

using BRARIVIA.Core.Models;

using Utils.Common;
using BigTrade = OBVENO.Types.BigTrade;
using MarketDataType = OBVENO.DataFeedsCore.MarketDataType;
using MarketDepth = OBVENO.DataFeedsCore.MarketDepth;
using Trade = OBVENO.DataFeedsCore.Trade;

public sealed class BigTradeAggregator
{
	readonly InstrumentFeed instrument;
	[AllowNull]
	Tick lastAsk;
	[AllowNull]
	Tick lastBid;
	[AllowNull]
	BigTrade bigTrade;
	bool isAsk;
	bool isBid;
	bool awaitingBestAsk;
	bool awaitingBestBid;
	TradeDirection lastTradeDirection;
	Markets lastMarket;
	int lastPrice;
	DateTime lastTickTime;
	[AllowNull]
	[MaybeNull]
	Action<Tick> tickUpdate;
	[AllowNull]
	[MaybeNull]
	Action<BigTrade> bigTradeWaiting;
	[AllowNull]
	[MaybeNull]
	Action<BigTrade> bigTradeUpdated;

	public BigTradeAggregator(InstrumentFeed instrument)
	{
		this.instrument = instrument;
	}

	/// <summary>
	/// Compare-and-swap loop: it combines the callback with the delegate it read and retries if
	/// another thread replaced the field meanwhile, so concurrent adds and removes keep every
	/// registration; the five methods below use the same pattern.
	/// </summary>
	public void AddTickHandler(Action<Tick> callback) { for (Action<Tick>? prev = tickUpdate, observed; ; prev = observed) if ((observed = Interlocked.CompareExchange(ref tickUpdate, prev + callback, prev)) == prev) break; }
	public void RemoveTickHandler(Action<Tick> callback) { for (Action<Tick>? prev = tickUpdate, observed; ; prev = observed) if ((observed = Interlocked.CompareExchange(ref tickUpdate, prev - callback, prev)) == prev) break; }
	public void AddBigTradeOpenedHandler(Action<BigTrade> callback) { for (Action<BigTrade>? prev = bigTradeWaiting, observed; ; prev = observed) if ((observed = Interlocked.CompareExchange(ref bigTradeWaiting, prev + callback, prev)) == prev) break; }
	public void RemoveBigTradeOpenedHandler(Action<BigTrade> callback) { for (Action<BigTrade>? prev = bigTradeWaiting, observed; ; prev = observed) if ((observed = Interlocked.CompareExchange(ref bigTradeWaiting, prev - callback, prev)) == prev) break; }
	public void AddBigTradeUpdatedHandler(Action<BigTrade> callback) { for (Action<BigTrade>? prev = bigTradeUpdated, observed; ; prev = observed) if ((observed = Interlocked.CompareExchange(ref bigTradeUpdated, prev + callback, prev)) == prev) break; }
	public void RemoveBigTradeUpdatedHandler(Action<BigTrade> callback) { for (Action<BigTrade>? prev = bigTradeUpdated, observed; ; prev = observed) if ((observed = Interlocked.CompareExchange(ref bigTradeUpdated, prev - callback, prev)) == prev) break; }

	public void ProcessTrade(Trade item)
	{
		if (item is null) throw new ArgumentNullException(nameof(item));
		// convert trade to tick
		var tick = ToTick(item);

		// Tick handlers see each trade before quote filling and grouping.
		OnTickRecieved(tick);

		// fill bid/ask not received yet
		FillLastBidAsk(tick);

		// if there's an existing big trade and the tick differs in time, direction, market or price
		if (bigTrade is not null && (!AreTimesEqual(bigTrade.Time, tick.Time) || lastTradeDirection != tick.Direction || lastMarket != tick.Market || (bigTrade.Direction == TradeDirection.Sell && tick.Price > lastPrice) || (bigTrade.Direction == TradeDirection.Buy && tick.Price < lastPrice)))
		{
			// handle existing big trade
			ProcessBigTrade(tick.Time, tick.Price, tick.Market);
			FillLastBidAsk(tick);
			// validate big trade and invoke callback
			ValidateBigTrade();
		}

		// When the condition above held, the old group has been reported and cleared, so this tick
		// opens a new one; e.g. sell prints at 100 then 101 close the group at the 101 print.
		bool isNew = false;
		// if the big trade is still empty, start new one with the current tick
		if (bigTrade is null)
		{
			isNew = true;
			lastTradeDirection = tick.Direction;
			lastMarket = tick.Market;
			// PrevBid and PrevAsk capture the quotes known just before the group's first print.
			bigTrade = new() { Time = tick.Time, PrevBid = lastBid, PrevAsk = lastAsk, Market = lastMarket };
		}
		// After every print both sides are awaited again, so the next bid and ask from depth count
		// as post-trade quotes.
		awaitingBestAsk = awaitingBestBid = true;
		bigTrade.AddTick(tick);
		// update last known values
		lastTickTime = tick.Time;
		lastPrice = tick.Price;

		// Both invoke paths run ProcessBigTrade first, so NewAsk and NewBid are filled before any
		// handler runs.
		if (isNew) InvokeBigTradeWaiting(bigTrade);
		else InvokeBigTradeUpdated(bigTrade);
	}

	public void ProcessMarketDepth(MarketDepth marketDepth)
	{
		if (marketDepth is null) throw new ArgumentNullException(nameof(marketDepth));
		var tick = ToTick(marketDepth);

		// A quote from another market closes the open group; it is reported only if it has prints.
		if (lastMarket != tick.Market)
			ValidateBigTrade();

		switch (marketDepth.Type)
		{
			case MarketDataType.Bid:
				ProcessMarketDepthBid(tick);
				break;
			case MarketDataType.Ask:
				ProcessMarketDepthAsk(tick);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Clears all grouping state but keeps registered handlers; an open group is dropped without
	/// notification.
	/// </summary>
	public void Reset()
	{
		lastAsk = null;
		lastBid = null;
		bigTrade = null;
		isAsk = false;
		isBid = false;
		awaitingBestAsk = false;
		awaitingBestBid = false;
		lastTradeDirection = default;
		lastMarket = default;
		lastPrice = 0;
		lastTickTime = default;
	}

	void ValidateBigTrade()
	{
		if (bigTrade is not null)
		{
			// bigTrade becomes null either way, so the next trade starts a fresh group.
			if (bigTrade.Prints.Count > 0)
				InvokeBigTradeUpdated(bigTrade);
			bigTrade = null;
		}
	}

	/// <summary>
	/// Uses the last trade's time, price and market.
	/// </summary>
	void ProcessBigTrade() => ProcessBigTrade(lastTickTime, lastPrice, lastMarket);
	/// <summary>
	/// Fills only sides still missing. For a Buy group the ask volume is reduced by the traded
	/// volume, floored at zero: PrevAsk 50 with cumulative 30 gives 20, with cumulative 70 gives 0;
	/// a Sell group does the same to the bid.
	/// </summary>
	void ProcessBigTrade(DateTime time, int price, Markets market)
	{
		if (bigTrade.NewAsk is null)
		{
			bigTrade.NewAsk = GetMarketDepth(time, MarketDataTypes.Ask, price, market);
			if (bigTrade.Direction == TradeDirection.Buy)
				bigTrade.NewAsk.Volume = Math.Max(bigTrade.PrevAsk.Volume - bigTrade.CumulativeVol, 0);
		}

		if (bigTrade.NewBid is null)
		{
			bigTrade.NewBid = GetMarketDepth(time, MarketDataTypes.Bid, price, market);
			if (bigTrade.Direction == TradeDirection.Sell)
				bigTrade.NewBid.Volume = Math.Max(bigTrade.PrevBid.Volume - bigTrade.CumulativeVol, 0);
		}
	}

	void InvokeBigTradeWaiting(BigTrade bigTrade)
	{
		ProcessBigTrade();
		bigTradeWaiting?.Invoke(bigTrade);
	}

	void InvokeBigTradeUpdated(BigTrade bigTrade)
	{
		ProcessBigTrade();
		bigTradeUpdated?.Invoke(bigTrade);
	}

	void OnTickRecieved(Tick tick) => tickUpdate?.Invoke(tick);

	void ProcessMarketDepthAsk(Tick ask)
	{
		// Only the first ask after a print becomes NewAsk; the flag then stays false until the
		// next print, and later asks only update lastAsk.
		if (bigTrade is not null && awaitingBestAsk)
		{
			awaitingBestAsk = false;
			bigTrade.NewAsk = ask;
			InvokeBigTradeUpdated(bigTrade);
		}
		lastAsk = ask;
		isAsk = true;
	}

	void ProcessMarketDepthBid(Tick bid)
	{
		// Same rule as the ask side: only the first bid after a print is attached.
		if (bigTrade is not null && awaitingBestBid)
		{
			awaitingBestBid = false;
			bigTrade.NewBid = bid;
			InvokeBigTradeUpdated(bigTrade);
		}
		lastBid = bid;
		isBid = true;
	}

	/// <summary>
	/// Tick time comparison with the precision of the symbol type
	/// </summary>
	bool AreTimesEqual(DateTime tickTime, DateTime otherTickTime) => instrument.Type switch
	{
		SymbolType.USFutures => tickTime.CompareByMilliseconds(otherTickTime),
		SymbolType.USStocks => tickTime.CompareBySeconds(otherTickTime),
		SymbolType.Currency or SymbolType.CFD => throw new ArgumentOutOfRangeException(nameof(instrument.Type), instrument.Type, $"Not implemented for {instrument.Type} symbol type"),
		_ => tickTime.CompareByMilliseconds(otherTickTime),
	};

	/// <summary>
	/// Fills bid or ask not received yet with a tick next to the trade price
	/// </summary>
	void FillLastBidAsk(Tick tick)
	{
		// isAsk and isBid stay false until a real quote of that side arrives; until then each
		// trade refreshes a synthetic quote.
		if (!isAsk) lastAsk = CreateTickForMarketDataType(tick.Time, MarketDataTypes.Ask, tick.Price, tick.Market);
		if (!isBid) lastBid = CreateTickForMarketDataType(tick.Time, MarketDataTypes.Bid, tick.Price, tick.Market);
	}

	Tick GetMarketDepth(DateTime tickTime, MarketDataTypes type, int price, Markets market)
	{
		switch (type)
		{
			case MarketDataTypes.Bid:
				// Synthetic quote when no real bid has arrived, otherwise a clone of the last real
				// bid.
				if (!isBid) return CreateTickForMarketDataType(tickTime, type, price, market);
				return lastBid.Clone();
			case MarketDataTypes.Ask:
				if (!isAsk) return CreateTickForMarketDataType(tickTime, type, price, market);
				return lastAsk.Clone();
			default:
				throw new ArgumentOutOfRangeException(nameof(type), type, null);
		}
	}

	Tick CreateTickForMarketDataType(DateTime tickTime, MarketDataTypes type, int price, Markets market)
	{
		// Synthetic quotes sit one tick from the given price with volume 1: a trade at 4000 gives
		// ask 4001 and bid 3999.
		var tick = new Tick
		{
			// tick type
			Type = type == MarketDataTypes.Ask ? Tick.DataType.Ask : Tick.DataType.Bid,
			Volume = 1,
			// calculate price
			Price = price + (type == MarketDataTypes.Ask ? 1 : -1),
			// provided time
			Time = tickTime,
			Market = market,
		};
		return tick;
	}

	Tick ToTick(Trade trade)
	{
		// Prices become integer tick counts, truncated toward zero: 4500.25 with TickSize 0.25
		// gives 18001.
		var timeTrade = new Tick
		{
			Type = Tick.DataType.Trade,
			Direction = trade.OrderDirection,
			OI = trade.OpenInterest,
			Volume = trade.Volume,
			Price = (int)(trade.Price / (decimal)instrument.TickSize),
			Time = trade.Time,
		};
		SetExchange(timeTrade, trade.ECN);
		return timeTrade;
	}

	Tick ToTick(MarketDepth marketDepth)
	{
		// An ask quote is given direction Buy and a bid quote direction Sell.
		var bid = (marketDepth.IsAsk ? Tick.DataType.Ask : Tick.DataType.Bid);
		var tick = new Tick
		{
			Type = bid,
			Direction = marketDepth.IsAsk ? TradeDirection.Buy : TradeDirection.Sell,
			Volume = marketDepth.Volume,
			Price = (int)(marketDepth.Price / (decimal)instrument.TickSize),
			Orders = marketDepth.OrdersCount,
			Time = marketDepth.Time
		};

		// sets exchange
		SetExchange(tick, marketDepth.ECN);
		return tick;
	}

	static void SetExchange(Tick tick, string exchangeString)
	{
		// A blank exchange leaves Market unchanged; a name that does not parse, ignoring case,
		// becomes UNKNOWN.
		if (!string.IsNullOrWhiteSpace(exchangeString))
			tick.Market = Enum.TryParse<Markets>(exchangeString, true, out var exchange) ? exchange : Markets.UNKNOWN;
	}
}
