/*
 * Reads orders_log rows from the McxCcTrade stream: a Long crossrefid, a moment, board and code
 * strings, price, amount, a byte deal_type and an Int mksec. McxTradesTable has the same layout on
 * McxTrade.
 */
namespace BRARIVIA.Plaza2.Schemas.MICEX
{
    public class McxCcTradesTable : Scheme
    {
        public McxCcTradesTable() :
            base(SchemeType.McxCcTrades, Stream.McxCcTrade, "orders_log")
        {
            this.AddRange(new[]
                {
                    TradeNo,
                    TradeTime,
                    SecBoard,
                    SecCode,
                    Price,
                    Quantity,
                    BuySell,
                    Microseconds
                });
        }

        public static readonly Field TradeNo = new Field("crossrefid", "i9");
        public static readonly Field TradeTime = new Field("moment", "t");
        public static readonly Field SecBoard = new Field("board", "c3");
        public static readonly Field SecCode = new Field("security_code", "c12");
        public static readonly Field BuySell = new Field("deal_type", "b");
        public static readonly Field Price = new Field("price", "d19.5");
        public static readonly Field Quantity = new Field("amount", "i9");
        /// <summary>
        /// mksec is a separate Int column; nothing here combines it with the DateTime read from
        /// moment.
        /// </summary>
        public static readonly Field Microseconds = new Field("mksec", "i4");
    }
}
