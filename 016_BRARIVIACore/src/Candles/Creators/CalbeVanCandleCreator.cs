/*
 * Builds candles from directional trades and splits them on price changes per side, not on time or
 * size. OnProcess skips between-trades and remembers the last sell and the last buy price. A
 * candle breaks when a side trades at a new price, or when one side hits the other side's last
 * price. On a break it either finishes the candle and opens a new one, or, if no price level has
 * yet reached Filter volume, wipes and reuses the current candle. SetPricesCandleInfo then
 * stretches the high or low one tick past the trade and orients open and close by bid versus ask
 * volume.
 */
using System;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators
{
    public sealed class CalbeVanCandleCreator : TradesCandleCreator
    {
        private decimal _lastSellPrice;
        private decimal _lastBuyPrice;
        /// <summary>
        /// Set once the level at a trade's price holds at least Filter volume. Until then a break
        /// discards the candle's contents instead of finishing it.
        /// </summary>
        private bool _filterReached;
        private readonly decimal _filter;

        public CalbeVanCandleCreator(Contract contract, decimal filter)
            : base(contract)
        {
            _filter = filter;
        }

        public decimal Filter => _filter;

        protected override void OnProcess(Trade trade)
        {
            if (trade.Direction == TradeDirections.Between)
                return;

            var isSell = trade.Direction == TradeDirections.Sell;

            if (LastCandle == null)
            {
                var candle = CreateCandle(trade);
                LastCandle = candle;
                Add(candle);
                UpdateCandle(LastCandle, trade);
                SetPricesCandleInfo(LastCandle, trade, isSell);
                RaiseCandleCreated(LastCandle);
                return;
            }

            // Break test. Example: sells at 100, 100, then 101 break on the third trade, because
            // 101 differs from the remembered sell price 100. A buy at 100 after a sell at 100
            // also breaks, because it meets the last sell price. A remembered price of zero means
            // none yet.
            if (isSell && _lastSellPrice != decimal.Zero && _lastSellPrice != trade.Price
                || !isSell && _lastBuyPrice != decimal.Zero && _lastBuyPrice != trade.Price
                || isSell && trade.Price == _lastBuyPrice
                || !isSell && trade.Price == _lastSellPrice)
            {
                if (_filterReached)
                {
                    RaiseCandleFinished(LastCandle);
                    var candle = CreateCandle(trade);
                    LastCandle = candle;
                    Add(candle);
                }
                else
                {
                    // Filter not reached: the same object stays LastCandle and is emptied and
                    // re-anchored to this trade, and no CandleCreated is raised for it.
                    LastCandle.Clear();
                    LastCandle.OpenTime = trade.Time;
                    LastCandle.CloseTime = trade.Time;
                    LastCandle.OpenPrice = trade.Price;
                    LastCandle.HighPrice = trade.Price;
                    LastCandle.LowPrice = trade.Price;
                    LastCandle.ClosePrice = trade.Price;
                }

                // Both remembered prices are cleared so the break test restarts from this trade.
                // SetPricesCandleInfo then records this trade's side again.
                _lastSellPrice = _lastBuyPrice = decimal.Zero;
                UpdateCandle(LastCandle, trade);
                SetPricesCandleInfo(LastCandle, trade, isSell);

                if (_filterReached)
                    RaiseCandleCreated(LastCandle);

                _filterReached = false;
            }
            else
            {
                UpdateCandle(LastCandle, trade);
                SetPricesCandleInfo(LastCandle, trade, isSell);
                RaiseCandleChanged(LastCandle);
            }

            if (LastCandle.TryGetPriceInfo(trade.Price).Volume >= Filter)
                _filterReached = true;
        }

        /// <summary>
        /// Records the trade's price for its side and widens the bar one tick beyond it. With
        /// TickSize 0.25, a sell at 100 sets HighPrice 100.25 and a buy at 100 sets LowPrice 99.75.
        /// Open and close are then flipped by whichever volume dominates; equal bid and ask volume
        /// leaves them unchanged.
        /// </summary>
        private void SetPricesCandleInfo(VolumeCandle candle, Trade trade, bool isSell)
        {
            if (isSell)
            {
                _lastSellPrice = trade.Price;
                candle.HighPrice = trade.Price + TickSize;
            }
            else
            {
                _lastBuyPrice = trade.Price;
                candle.LowPrice = trade.Price - TickSize;
            }

            if (candle.BidVolume > candle.AskVolume)
            {
                candle.OpenPrice = candle.HighPrice;
                candle.ClosePrice = candle.LowPrice;
                return;
            }

            if (candle.BidVolume < candle.AskVolume)
            {
                candle.OpenPrice = candle.LowPrice;
                candle.ClosePrice = candle.HighPrice;
            }
        }

        /// <summary>
        /// Always throws NotSupportedException; candle breaks for this creator are decided in
        /// OnProcess.
        /// </summary>
        protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
        {
            throw new NotSupportedException();
        }
    }
}
