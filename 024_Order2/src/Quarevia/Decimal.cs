using ProtoBuf;

namespace Quarevia
{
    /// <summary>
    /// The same decimal as Cqg.Decimal, under the name the market values and bars use.
    /// Field numbers chosen here (1, 2), as for Cqg.Decimal.
    /// </summary>
    [ProtoContract]
    public class Decimal
    {
        [ProtoMember(1, Name = "significand", DataFormat = DataFormat.ZigZag)]
        public long Significand { get; set; }

        [ProtoMember(2, Name = "exponent", DataFormat = DataFormat.ZigZag)]
        public int Exponent { get; set; }
    }
}
