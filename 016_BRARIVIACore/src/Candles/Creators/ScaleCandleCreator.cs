/*
 * Builds candles from other candles instead of trades, rescaling each price with ScaleSettings
 * when CandleExtensions.NeedScale allows it. Source candles with the same open time merge into one
 * output candle. Its high and low widen, close and close time follow the source, and volumes and
 * price info are added on each call. A new open time finishes the current candle and starts
 * another.
 */
namespace BRARIVIA.Core.Candles.Creators
{
	using System;
	using BRARIVIA.Core.Models;

	public class ScaleCandleCreator : CandleCreator, ICandleCreator<VolumeCandle>, ICandleCreator
	{
		public ScaleCandleCreator(Contract contract) : base(contract) { }

		public void Process(VolumeCandle candle)
		{
			if (candle == null)
			{
				throw new ArgumentNullException();
			}

			OnProcess(candle);
		}

		protected virtual void OnProcess(VolumeCandle candle)
		{
			if (LastCandle == null)
			{
				// The very first candle is added here without a created event. Because open times
				// match, the call then updates it and raises only a changed event.
				var candle0 = LastCandle = CreateCandle(candle);
				Add(candle0);
			}

			if (GetIsNewSession(LastCandle, candle))
			{
				RaiseCandleFinished(LastCandle);

				var candle1 = LastCandle = CreateCandle(candle);
				Add(candle1);

				UpdateCandle(LastCandle, candle);
				RaiseCandleCreated(LastCandle);
			}
			else
			{
				UpdateCandle(LastCandle, candle);
				RaiseCandleChanged(LastCandle);
			}
		}

		protected virtual bool GetIsNewSession(VolumeCandle lastCandle, VolumeCandle candle)
		{
			// Only open time matters, so sources at 10:00 and then 10:05 give two candles whatever
			// their prices.
			return lastCandle.OpenTime != candle.OpenTime;
		}

		protected virtual VolumeCandle CreateCandle(VolumeCandle candle)
		{
			return CreateCandle(candle.OpenTime, candle.OpenPrice);
		}

		protected override VolumeCandle CreateCandle(DateTime time, decimal price)
		{
			return base.CreateCandle(time, ScalePrice(price));
		}

		protected void UpdateCandle(VolumeCandle candle, VolumeCandle source)
		{
			// Для обновления необходимо сохранить приращения бара источника
			// в соответствии с его инструментом

			var scaleHigh = ScalePrice(source.HighPrice);
			var scaleLow = ScalePrice(source.LowPrice);
			var scaleClose = ScalePrice(source.ClosePrice);

			// Время завершения свечи всегда равно времени последнего трейда внутри свечи
			// т.е. каждый раз мы его обновляем
			candle.CloseTime = source.CloseTime;
			candle.ClosePrice = scaleClose;

			// Highs only rise and lows only fall, so repeated sources widen the range and never
			// narrow it.
			if (scaleHigh > candle.HighPrice)
			{
				candle.HighPrice = scaleHigh;
			}

			if (scaleLow < candle.LowPrice)
			{
				candle.LowPrice = scaleLow;
			}

			UpdateVolumes(candle, source);
			UpdateOpenInterest(candle, source);
			UpdatePriceInfos(candle, source);
		}

		protected decimal ScalePrice(decimal value)
		{
			return CandleExtensions.NeedScale(ScaleSettings) ? ScaleSettings.Scale(value, TickSize) : value;
		}

		private void UpdatePriceInfos(VolumeCandle candle, VolumeCandle source)
		{
			foreach (var priceInfo in source.PriceInfos)
			{
				// Each source level is rescaled, then merged with its volumes into the candle's
				// level at that price.
				UpdatePriceInfo(candle, ScalePrice(priceInfo.Price), priceInfo, false);
			}

			UpdatePriceInfoLevels(candle);
		}

		private static void UpdateVolumes(VolumeCandle candle, VolumeCandle source)
		{
			candle.BidVolume += source.BidVolume;
			candle.AskVolume += source.AskVolume;
			candle.BetweenVolume += source.BetweenVolume;
			candle.Ticks += source.Ticks;

			// Delta is taken after the volumes are added and widened with the source extremes.
			// E.g. ask 10 and bid 4 give 6, so with source MinDelta −2 and MaxDelta 3 the results
			// are −2 and 6.
			var candleDelta = candle.AskVolume - candle.BidVolume;
			var sourceMinDelta = Math.Min(candleDelta, source.MinDelta);
			var sourceMaxDelta = Math.Max(candleDelta, source.MaxDelta);

			var minDelta = sourceMinDelta;
			var maxDelta = sourceMaxDelta;

			// A stored zero is treated as unset and is always overwritten.
			if (maxDelta > candle.MaxDelta || candle.MaxDelta == 0)
			{
				candle.MaxDelta = maxDelta;
			}

			if (minDelta < candle.MinDelta || candle.MinDelta == 0)
			{
				candle.MinDelta = minDelta;
			}
		}

		private static void UpdateOpenInterest(VolumeCandle candle, VolumeCandle source)
		{
			// The latest source value replaces the current one, while the extremes only widen,
			// again with zero counted as unset.
			candle.OpenInterest = source.OpenInterest;
			if (source.MaxOpenInterest > candle.MaxOpenInterest || candle.MaxOpenInterest == 0)
			{
				candle.MaxOpenInterest = source.MaxOpenInterest;
			}

			if (source.MinOpenInterest < candle.MinOpenInterest || candle.MinOpenInterest == 0)
			{
				candle.MinOpenInterest = source.MinOpenInterest;
			}
		}
	}
}
