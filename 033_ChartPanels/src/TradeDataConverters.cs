/*
 * Converts the data provider's chart periods, volume candles and big trades into the OBVENO
 * indicator types. Every decimal price is turned into an integer count of ticks using the tick
 * size of the instrument's contract. ToCandle and ToBigTrade are the extension entry points.
 * ToBigTrade relies on the private helpers to build one tick per child trade and one per market
 * depth snapshot.
 */
using System;
using System.Linq;
using SyveFen;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;

internal static class TradeDataConverters
{
	#region Methods

	/// <summary>
	/// Maps each period onto the candle type of the same name. Any value without a case throws
	/// ArgumentOutOfRangeException, so each new period needs its own case here.
	/// </summary>
	public static CandleTypes ToCandleType(this ChartPeriod period)
	{
		switch (period)
		{
			case ChartPeriod.Tick:
				return CandleTypes.Tick;
			case ChartPeriod.S5:
				return CandleTypes.S5;
			case ChartPeriod.S10:
				return CandleTypes.S10;
			case ChartPeriod.S15:
				return CandleTypes.S15;
			case ChartPeriod.S30:
				return CandleTypes.S30;
			case ChartPeriod.M1:
				return CandleTypes.M1;
			case ChartPeriod.M5:
				return CandleTypes.M5;
			case ChartPeriod.M3:
				return CandleTypes.M3;
			case ChartPeriod.M15:
				return CandleTypes.M15;
			case ChartPeriod.M30:
				return CandleTypes.M30;
			case ChartPeriod.H1:
				return CandleTypes.H1;
			case ChartPeriod.H2:
				return CandleTypes.H2;
			case ChartPeriod.H4:
				return CandleTypes.H4;
			case ChartPeriod.D1:
				return CandleTypes.D1;
			case ChartPeriod.W1:
				return CandleTypes.W1;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public static OBVENO.Types.Candle ToCandle(this VolumeCandle candle, InstrumentFeed instrument, OBVENO.Types.Candle obvenoCandle)
	{
		// An existing candle is reused and overwritten; its price list and max levels are cleared
		// below so levels from the earlier fill are not kept.
		var result = obvenoCandle ?? new OBVENO.Types.Candle(candle.OpenTime, candle.PriceInfos.Count);

		result.BeginTime = candle.OpenTime;
		result.LastTime = candle.CloseTime;
		// All four OHLC prices become integer tick counts on the contract's tick size, as do the
		// level prices below.
		result.Open = instrument.ToTicksInt32(candle.OpenPrice);
		result.High = instrument.ToTicksInt32(candle.HighPrice);
		result.Low = instrument.ToTicksInt32(candle.LowPrice);
		result.Close = instrument.ToTicksInt32(candle.ClosePrice);
		result.MinDelta = candle.MinDelta;
		result.MaxDelta = candle.MaxDelta;
		result.OI = candle.OpenInterest;
		result.MinOI = candle.MinOpenInterest;
		result.MaxOI = candle.MaxOpenInterest;
		result.Ask = candle.AskVolume;
		result.Bid = candle.BidVolume;
		result.Betweens = candle.BetweenVolume;
		result.Ticks = candle.Ticks;
		result.ClearPrices();

		foreach (var priceInfo in candle.PriceInfos)
		{
			// Each level keeps its tick count and its ask, between and bid volumes. Its price is
			// converted to ticks and its time is cast to uint.
			result.AddPriceInfo(new OBVENO.Types.PriceInfo
			{
				Ticks = priceInfo.Ticks,
				Ask = priceInfo.AskVolume,
				Between = priceInfo.BetweenVolume,
				Bid = priceInfo.BidVolume,
				Price = instrument.ToTicksInt32(priceInfo.Price),
				Time = (uint)priceInfo.Time
			}, false);
		}

		return result;
	}

	public static OBVENO.Types.BigTrade ToBigTrade(this BigTrade trade, InstrumentFeed instrument)
	{
		var result = new OBVENO.Types.BigTrade
		{
			Direction = (OBVENO.DataFeedsCore.TradeDirection)trade.Direction,
			Time = trade.Time
		};

		result.Calculated = true;

		// Market keeps its default when Ecn is NONE. Otherwise the ECN name is parsed into
		// Markets, ignoring case, and falls back to UNKNOWN when no member has that name.
		if (trade.Ecn != EcnId.NONE)
		{
			if (Enum.TryParse(trade.Ecn.ToString(), true, out OBVENO.Types.Markets market))
			{
				result.Market = market;
			}
			else
			{
				result.Market = OBVENO.Types.Markets.UNKNOWN;
			}
		}

		// Each depth snapshot is converted only when present. The previous and new ask snapshots
		// are tagged Ask, and the bid ones Bid.
		if (trade.PrevAsk != null)
		{
			result.PrevAsk = trade.PrevAsk.ToObvenoMarketDepth(instrument, OBVENO.Types.Tick.DataType.Ask);
		}
		if (trade.PrevBid != null)
		{
			result.PrevBid = trade.PrevBid.ToObvenoMarketDepth(instrument, OBVENO.Types.Tick.DataType.Bid);
		}
		if (trade.NewAsk != null)
		{
			result.NewAsk = trade.NewAsk.ToObvenoMarketDepth(instrument, OBVENO.Types.Tick.DataType.Ask);
		}
		if (trade.NewBid != null)
		{
			result.NewBid = trade.NewBid.ToObvenoMarketDepth(instrument, OBVENO.Types.Tick.DataType.Bid);
		}

		// Every child trade becomes a Common tick stamped with the big trade's time, market and
		// direction, which is why Market is resolved above, before this loop.
		foreach (var tr in trade.Trades)
		{
			result.AddTick(tr.ToObvenoTick(instrument, trade.Time, result.Market, result.Direction));
		}

		return result;
	}

	private static OBVENO.Types.Tick ToObvenoTick(this Trade tick, InstrumentFeed instrument, DateTime time, OBVENO.Types.Markets market, OBVENO.DataFeedsCore.TradeDirection direction)
	{
		var result = new OBVENO.Types.Tick
		{
			Time = time,
			OI = tick.OpenInterest,
			Direction = direction,
			Price = instrument.ToTicksInt32(tick.Price),
			Volume = tick.Volume,
			Type = OBVENO.Types.Tick.DataType.Common,
			Market = market
		};

		return result;
	}

	/// <summary>
	/// Depth ticks carry only price, volume and side type; time, market and open interest are left
	/// at their defaults.
	/// </summary>
	private static OBVENO.Types.Tick ToObvenoMarketDepth(this MarketDepth depth, InstrumentFeed instrument, OBVENO.Types.Tick.DataType type)
	{
		var result = new OBVENO.Types.Tick
		{
			Price = instrument.ToTicksInt32(depth.Price),
			Volume = depth.Volume,
			Type = type
		};

		return result;
	}

	/// <summary>
	/// Every price in this class passes through here, so all prices in the output share the same
	/// tick size scale.
	/// </summary>
	private static int ToTicksInt32(this InstrumentFeed instrument, decimal x)
	{
		return BRARIVIA.Core.PriceExtensions.ToTicksInt32(x, instrument.GetContract().TickSize);
	}

	#endregion
}
