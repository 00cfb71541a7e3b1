/*
 * Has the same five fort_aggregate columns as McxAggrTable, bound to the McxCcAggr type and stream
 * instead. Its Field objects are separate instances, so a Message of this scheme must be read with
 * this class's fields, not McxAggrTable's.
 */
namespace BRARIVIA.Plaza2.Schemas.MICEX
{
    public class McxCcAggrTable : Scheme
    {
        public McxCcAggrTable()
            : base(SchemeType.McxCcAggr, Stream.McxCcAggr, "fort_aggregate")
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
