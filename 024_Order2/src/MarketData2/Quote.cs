using ProtoBuf;

namespace MarketData2
{
    /// <summary>
    /// One market data change: a trade, a best bid or ask, a depth level or a settlement, with its
    /// scaled price, volume and time (milliseconds from the session's base time; 0 keeps the time
    /// of the quote before it). Field numbers chosen here: no file of the part names them.
    /// </summary>
    [ProtoContract]
    public class Quote
    {
        [ProtoContract]
        public enum Type
        {
            [ProtoEnum(Name = "TYPE_TRADE")]
            TypeTrade = 0,
            [ProtoEnum(Name = "TYPE_BESTBID")]
            TypeBestbid = 1,
            [ProtoEnum(Name = "TYPE_BESTASK")]
            TypeBestask = 2,
            [ProtoEnum(Name = "TYPE_BID")]
            TypeBid = 3,
            [ProtoEnum(Name = "TYPE_ASK")]
            TypeAsk = 4,
            [ProtoEnum(Name = "TYPE_SETTLEMENT")]
            TypeSettlement = 5
        }

        [ProtoMember(1, IsRequired = true)]
        public uint type { get; set; }

        [ProtoMember(2, Name = "quote_utc_time", DataFormat = DataFormat.ZigZag)]
        public long QuoteUtcTime { get; set; }

        [ProtoMember(3, IsRequired = true, Name = "scaled_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledPrice { get; set; }

        [ProtoMember(4, Name = "volume")]
        public Cqg.Decimal Volume { get; set; }
    }

    /// <summary>The values of one option calculation; the part reads none of its fields.</summary>
    [ProtoContract]
    public class OptionCalculationValues
    {
    }
}
