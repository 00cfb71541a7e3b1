using ProtoBuf;

namespace Cqg
{
    /// <summary>
    /// A decimal number sent as significand and power of ten: 12345 with exponent -2 is 123.45.
    /// Field numbers chosen here (1, 2): no file of the part names them.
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
