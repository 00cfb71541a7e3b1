using ProtoBuf;

namespace Metadata2
{
    /// <summary>
    /// A contract as the server describes it: its id for every later message, its symbol and title,
    /// tick size and value, the price scale that turns scaled prices into prices, its last trading
    /// date (milliseconds from the session's base time) and currency. Field numbers chosen here: no
    /// file of the part names them.
    /// </summary>
    [ProtoContract]
    public class ContractMetadata
    {
        [ProtoMember(1, IsRequired = true, Name = "contract_id")]
        public uint ContractId { get; set; }

        [ProtoMember(2, IsRequired = true, Name = "contract_symbol")]
        public string ContractSymbol { get; set; }

        [ProtoMember(3, Name = "correct_price_scale")]
        public double CorrectPriceScale { get; set; }

        [ProtoMember(4, Name = "tick_size")]
        public double TickSize { get; set; }

        [ProtoMember(5, Name = "tick_value")]
        public double TickValue { get; set; }

        [ProtoMember(6, Name = "title")]
        public string Title { get; set; }

        [ProtoMember(7, Name = "description")]
        public string Description { get; set; }

        [ProtoMember(8, Name = "last_trading_date", DataFormat = DataFormat.ZigZag)]
        public long LastTradingDate { get; set; }

        [ProtoMember(9, Name = "currency")]
        public string Currency { get; set; }
    }
}
