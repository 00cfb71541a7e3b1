/*
 * Converts dxFeed time-and-sale sides and candle requests into the provider's trade direction and
 * a dxFeed candle period attribute.
 */
using System;
using OBVENO.DataFeedsCore;
using com.dxfeed.api.candle;
using com.dxfeed.api.data;
using com.dxfeed.api.events;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;

internal static partial class ProfileExtensions
{
	/// <summary>
	/// Undefined maps to Between; any other unlisted side throws.
	/// </summary>
	public static TradeDirection ToTradeDirection(this IDxTimeAndSale s) => s.AggressorSide switch
	{
		Side.Undefined => TradeDirection.Between,
		Side.Buy => TradeDirection.Buy,
		Side.Sell => TradeDirection.Sell,
		_ => throw new ArgumentOutOfRangeException(nameof(s.AggressorSide), s.AggressorSide, @"Not known side")
	};

	public static ICandleSymbolAttribute ToCandlePeriod(this OuterCandlesRequest s)
	{
		var value = (double)s.Period;

		// Arm order matters: 10080 and 1440 are both multiples of 60, so they have to be caught
		// before the hourly arm. Time periods map as 10080 → 1 WEEK, 1440 → 1 DAY, 120 → 2 HOUR
		// and 45 → 45 MINUTE. Renko and momentum sizes are ticks times TickSize, computed in
		// decimal, so 10 ticks at 0.25 gives 2.5. Range, RenkoUsingRange, Custom and unknown types
		// throw.
		var (period, candleType) = s.CandleType switch
		{
			CandleTypes.Time when value is 10080d /*Minutes in week*/             => (1d,                   CandleType.WEEK),
			CandleTypes.Time when value is 1440d /*Minutes in day*/               => (1d,                   CandleType.DAY),
			CandleTypes.Time when value % 60d /*Minutes in hour*/ == 0d          => (value / 60d,          CandleType.HOUR),
			CandleTypes.Time                                                      => (value,                CandleType.MINUTE),
			CandleTypes.Volume                                                    => (value,                CandleType.VOLUME),
			CandleTypes.Tick                                                      => (value,                CandleType.TICK),
			CandleTypes.RenkoUsingTick                                            => ((double)((decimal)value * s.Security.TickSize), CandleType.PRICE_RENKO),
			CandleTypes.Momentum                                                  => ((double)((decimal)value * s.Security.TickSize), CandleType.PRICE_MOMENTUM),
			CandleTypes.Seconds                                                   => (value,                CandleType.SECOND),
			CandleTypes.Range or CandleTypes.RenkoUsingRange or CandleTypes.Custom => throw new ArgumentOutOfRangeException(nameof(s.CandleType)),
			_                                                                                   => throw new ArgumentOutOfRangeException(nameof(s.CandleType))
		};

		// The period value is in the unit named by the candle type.
		return CandleSymbolAttributes.Period.NewPeriod(period, candleType);
	}
}
