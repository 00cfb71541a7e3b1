/*
 * Parses one market-depth update from a binary stream into time, price, scaled volume and side,
 * and can copy it or format it as text.
 */
using System;
using OBVENO.DataFeedsCore;

namespace OBVENO.Types
{
    public partial class OBVENOMarketDepthEventArgs
    {
        public DateTime time;
        public int price;
        public decimal Volume;
        public int OrdersCount;
        public MarketDataType type;

        /// <summary>
        /// The read order is a skipped byte, an Int64 DateTime binary, a side byte where only 1
        /// sets Ask, then an Int32 price and an Int32 volume. A raw 250 with multiplier 0.01 gives
        /// 2.5.
        /// </summary>
        public OBVENOMarketDepthEventArgs(System.IO.BinaryReader reader, decimal multiplier)
        {
            reader.ReadByte();
            time = DateTime.FromBinary(reader.ReadInt64());
            if (reader.ReadByte() == 1)
            {
                type = MarketDataType.Ask;
            }

            price = reader.ReadInt32();
            var rawVolume = reader.ReadInt32();
            Volume = rawVolume * multiplier;
        }

        public OBVENOMarketDepthEventArgs GetCopy()
        {
            return new OBVENOMarketDepthEventArgs
            {
                time = time,
                price = price,
                Volume = Volume,
                type = type,
            };
        }

        public override string ToString() =>
            $"{time:dd.MM.yyyy HH:mm:ss:fff}\t{price}\t{Volume}\t{type}";
    }
}
