/*
 * Accumulates consecutive trade prints (Ticks) into one aggregated trade, tracking count, summed
 * volume, first and last price, price range and buy or sell direction. AddTick is called once per
 * print in arrival order, and the first print fixes time, direction and first price. ScaleIt and
 * UpdateWithScale build or refresh a copy whose prices are divided down by an integer scale,
 * appending only the prints that copy has not yet seen. IDs come from a locked static counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;

namespace OBVENO.Types
{
    public class BigTrade
    {
        /// <summary>
        /// Shared by all instances; as a byte it repeats after 256 draws in the default unchecked
        /// context.
        /// </summary>
        private static byte uidCounter;
        private static object uidLock = new object();
        private DateTime time;
        private bool hasTime;
        private TradeDirection direction;

        public BigTrade()
        {
            ID = Uid;
        }

        public BigTrade(BigTrade parent, int scale, bool scaleByLowerValue)
        {
            // The copy keeps the parent's ID instead of drawing a new one.
            UpdateWithScale(parent, scale, scaleByLowerValue);
        }

        /// <summary>
        /// Each read increments the shared counter under uidLock, so concurrent readers get
        /// distinct values within a cycle; the first value returned is 1.
        /// </summary>
        public static byte Uid
        {
            get
            {
                lock (uidLock)
                {
                    uidCounter += 1;
                    return uidCounter;
                }
            }
        }

        public TradeDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }

        public Markets Market = Markets.UNKNOWN;

        public DateTime Time
        {
            get
            {
                // Only the setter sets hasTime. AddTick writes the field but not the flag, so
                // without an explicit set the time comes from the first print, or
                // default(DateTime) when there are no prints.
                if (hasTime)
                {
                    return time;
                }

                if (Prints.Any())
                {
                    return Prints[0].Time;
                }

                return default(DateTime);
            }
            set
            {
                hasTime = true;
                time = value;
            }
        }

        public DateTime LastTime
        {
            get
            {
                if (Prints.Count > 0)
                {
                    return Prints[Prints.Count - 1].Time;
                }
                return default(DateTime);
            }
        }

        public bool Calculated;

        public decimal CumulativeVol;

        public int FirstPrice;

        public byte ID;

        public int LastPrice;

        public int Maxprice;

        public int Minprice;

        public Tick NewAsk;

        public Tick NewBid;

        public bool NewDepthIsBid;

        public int PlusMinusCount;

        public Tick PrevAsk;

        public Tick PrevBid;

        public List<Tick> Prints = new List<Tick>();

        public int PriceCount;

        public int TradesCount;

        public void AddTick(Tick t)
        {
            // A FirstPrice of 0 marks the trade as empty.
            if (FirstPrice == default(int))
            {
                time = t.Time;
                Direction = t.Direction;
                FirstPrice = t.Price;
            }
            ++TradesCount;
            CumulativeVol = CumulativeVol + t.Volume;
            LastPrice = t.Price;
            // With PrevAsk 101 and PrevBid 100, a Between print at 101 becomes Buy and one at 100
            // becomes Sell. If the quote is crossed, Sell wins because it is tested last.
            if (Direction == TradeDirection.Between && PrevAsk != null && PrevBid != null && PrevAsk.Price != 0 && PrevBid.Price != 0)
            {
                if (t.Price >= PrevAsk.Price)
                {
                    Direction = TradeDirection.Buy;
                }
                if (t.Price <= PrevBid.Price)
                {
                    Direction = TradeDirection.Sell;
                }
            }

            // The range spans only the first and latest print: 100 and 103 give PriceCount 4.
            Minprice = Math.Min(FirstPrice, LastPrice);
            Maxprice = Math.Max(FirstPrice, LastPrice);
            PriceCount = Maxprice - Minprice + 1;
            Prints.Add(t);
        }

        public BigTrade ScaleIt(int scale, bool scaleByLowerValue)
        {
            return new BigTrade(this, scale, scaleByLowerValue);
        }

        /// <summary>
        /// The parent's PrevAsk, PrevBid, NewAsk and NewBid must be non-null. PrevAsk and PrevBid
        /// are taken once, while NewAsk, NewBid and prices are refreshed on every call.
        /// </summary>
        public void UpdateWithScale(BigTrade parent, int scale, bool scaleByLowerValue)
        {
            PlusMinusCount = parent.PlusMinusCount;
            ID = parent.ID;
            time = parent.time;
            hasTime = parent.hasTime;
            CumulativeVol = parent.CumulativeVol;
            // The copy restarts if the parent has fewer prints. Otherwise it keeps its scaled
            // prints and appends only the later ones.
            if (parent.Prints.Count < Prints.Count)
            {
                Prints.Clear();
            }
            for (var i = Prints.Count; i < parent.Prints.Count; i++)
            {
                var t = parent.Prints[i];
                Prints.Add(t.ScaleIt(scale, scaleByLowerValue, false));
            }
            if (PrevAsk == null)
            {
                PrevAsk = parent.PrevAsk.Clone();
                PrevAsk.Price = ScalePrice(PrevAsk.Price, scale);
            }
            if (PrevBid == null)
            {
                PrevBid = parent.PrevBid.Clone();
                PrevBid.Price = ScalePrice(PrevBid.Price, scale);
            }
            NewAsk = parent.NewAsk.Clone();
            NewBid = parent.NewBid.Clone();
            NewAsk.Price = ScalePrice(NewAsk.Price, scale);
            NewBid.Price = ScalePrice(NewBid.Price, scale);
            FirstPrice = ScalePrice(parent.FirstPrice, scale);
            LastPrice = ScalePrice(parent.LastPrice, scale);
            Calculated = parent.Calculated;
            Direction = parent.Direction;
            NewDepthIsBid = parent.NewDepthIsBid;
            Minprice = ScalePrice(parent.Minprice, scale);
            Maxprice = ScalePrice(parent.Maxprice, scale);
            PriceCount = Maxprice - Minprice + 1;
        }

        /// <summary>
        /// The remainder is dropped before dividing, so 1237 at scale 10 gives 123 and -1237 gives
        /// -123. A scale of 0 throws DivideByZeroException.
        /// </summary>
        private int ScalePrice(int price, int scale)
        {
            return (price - price % scale) / scale;
        }
    }
}
