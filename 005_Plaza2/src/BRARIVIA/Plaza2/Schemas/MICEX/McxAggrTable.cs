/*
 * Layout of the fort_aggregate table on the McxAggr stream: board and security code strings, a
 * Decimal price, a Long amount and a byte deal_type. McxCcAggrTable uses the same table name and
 * columns but its own type, stream and Field instances.
 */
namespace BRARIVIA.Plaza2.Schemas.MICEX
{
    public class McxAggrTable : Scheme
    {
        public McxAggrTable() : base(SchemeType.McxAggr, Stream.McxAggr, "fort_aggregate")
        {
            this.AddRange(new[]
                {
                    SecBoard,
                    SecCode,
                    Price,
                    Quantity,
                    BuySell
                });
        }

        public static readonly Field SecBoard = new Field("board", "c3");
        public static readonly Field SecCode = new Field("security_code", "c12");
        public static readonly Field BuySell = new Field("deal_type", "b");
        public static readonly Field Price = new Field("price", "d19.5");
        public static readonly Field Quantity = new Field("amount", "i9");
    }
}
