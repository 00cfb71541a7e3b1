/*
 * Routes an instrument's shared history results to a single requester. The constructor subscribes
 * to four of the instrument's id-tagged events, and each handler re-raises a result through the
 * receiver's own event of the same shape only when its id equals ID. UpdateID lets the same
 * subscriptions serve a later request.
 */
using System;
using System.Collections.Generic;
using OBVENO.Types;

namespace SyveFen
{
    public class Receiver
    {
        public int ID;
        public Receiver(IInstrument instr, int id)
        {
            ID = id;

            // Subscribing here means results start flowing as soon as the receiver exists,
            // filtered by the id just set.
            instr.OnHistoryCandles += new Action<List<Candle>, int>(GetCandles);
            instr.OnHistoryBigTrades += new Action<List<BigTrade>, int>(GetBigTrades);
            instr.OnAllPrice += new Action<Candle, int>(GetAllPrice);
            instr.OnIntermediateResult += new Action<DateTime, int>(Get);
        }

        public event Action<DateTime, int> OnIntermediateResult;
        public event Action<List<Candle>, int> OnHistoryCandles;
        public event Action<List<BigTrade>, int> OnHistoryBigTrades;
        public event Action<Candle, int> OnAllPrice;

        /// <summary>
        /// Changing ID moves the filter, so from then on results tagged with the old id are
        /// dropped.
        /// </summary>
        public void UpdateID(int id)
        {
            this.ID = id;
        }

        private void Get(DateTime i, int t)
        {
            // With ID 7, a result tagged 7 is passed on, while one tagged 8 is ignored.
            if (t == ID)
            {
                // The null-conditional call skips raising when nobody has subscribed.
                OnIntermediateResult?.Invoke(i, t);
            }

        }

        private void GetAllPrice(Candle i, int t)
        {
            if (t == ID)
            {
                OnAllPrice?.Invoke(i, t);
            }
        }

        /// <summary>
        /// Public, so it can also be called directly, and the same id filter still applies.
        /// </summary>
        public void GetCandles(List<Candle> candles, int receiverID)
        {
            if (receiverID != ID)
                return;
            OnHistoryCandles?.Invoke(candles, receiverID);

        }

        public void GetBigTrades(List<BigTrade> list, int receiverID)
        {
            if (receiverID != ID)
                return;
            OnHistoryBigTrades?.Invoke(list, receiverID);
        }
    }
}
