namespace BRARIVIA.Core.Candles.Creators
{
	using System;
	using BRARIVIA.Core.Models;
	using OBVENO.DataFeedsCore;
	using Trade = BRARIVIA.Core.Models.Trade;

	/// <summary>
	/// Builds candles from trades: each trade either goes into the last candle or, when
	/// <see cref="GetIsNewSession"/> says so, finishes it and opens a new one.
	/// </summary>
	public abstract class TradesCandleCreator : CandleCreator, ICandleCreator<Trade>, ICandleCreator
	{
		protected TradesCandleCreator(Contract contract)
			: base(contract)
		{
		}

		/// <summary>
		/// When set, trades outside the exchange's working time are left out of the candles.
		/// </summary>
		public bool CheckWorkingTime { get; set; }

		public void Process(Trade trade)
		{
			if (trade == null)
			{
				throw new ArgumentNullException(nameof(trade));
			}

			if (CheckWorkingTime && !Exchange.IsWorkingTime(trade.Time))
			{
				return;
			}

			OnProcess(trade);
		}

		protected virtual void OnProcess(Trade trade)
		{
			if (LastCandle == null || GetIsNewSession(LastCandle, trade))
			{
				if (LastCandle != null)
				{
					RaiseCandleFinished(LastCandle);
				}

				var candle = LastCandle = CreateCandle(trade);
				Add(candle);

				UpdateCandle(LastCandle, trade);
				RaiseCandleCreated(LastCandle);
			}
			else
			{
				UpdateCandle(LastCandle, trade);
				RaiseCandleChanged(LastCandle);
			}
		}

		/// <summary>
		/// By default a candle lasts for the exchange session.
		/// </summary>
		protected virtual bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
		{
			return IsNewSession(lastCandle.OpenTime, trade.Time);
		}

		protected virtual VolumeCandle CreateCandle(Trade trade)
		{
			return CreateCandle(trade.Time, trade.Price);
		}

		/// <summary>
		/// Adds the trade to the candle: close, high and low, the volume on its side, the tick count,
		/// the delta range, open interest and the volume at its price.
		/// </summary>
		protected void UpdateCandle(VolumeCandle candle, Trade trade)
		{
			candle.CloseTime = trade.Time;
			candle.ClosePrice = trade.Price;

			if (trade.Price > candle.HighPrice)
			{
				candle.HighPrice = trade.Price;
			}

			if (trade.Price < candle.LowPrice)
			{
				candle.LowPrice = trade.Price;
			}

			var source = new PriceInfo { Price = trade.Price, Ticks = 1 };

			switch (trade.Direction)
			{
				case TradeDirections.Buy:
					candle.AskVolume += trade.Volume;
					source.AskVolume = trade.Volume;
					break;
				case TradeDirections.Sell:
					candle.BidVolume += trade.Volume;
					source.BidVolume = trade.Volume;
					break;
				default:
					candle.BetweenVolume += trade.Volume;
					source.BetweenVolume = trade.Volume;
					break;
			}

			candle.Ticks++;

			var delta = candle.AskVolume - candle.BidVolume;
			if (delta > candle.MaxDelta)
			{
				candle.MaxDelta = delta;
			}

			if (delta < candle.MinDelta)
			{
				candle.MinDelta = delta;
			}

			if (trade.OpenInterest != 0)
			{
				candle.OpenInterest = trade.OpenInterest;
				if (trade.OpenInterest > candle.MaxOpenInterest || candle.MaxOpenInterest == 0)
				{
					candle.MaxOpenInterest = trade.OpenInterest;
				}

				if (trade.OpenInterest < candle.MinOpenInterest || candle.MinOpenInterest == 0)
				{
					candle.MinOpenInterest = trade.OpenInterest;
				}
			}

			UpdatePriceInfo(candle, trade.Price, source, true);
		}
	}
}
