/*
 * Defines the common table on the McxCcCommon stream: board, security code, and best_bid and
 * best_ask prices with their quantities, matching McxCommonTable column for column.
 */
namespace BRARIVIA.Plaza2.Schemas.MICEX
{
    public class McxCcCommonTable : Scheme
    {
        public McxCcCommonTable()
            : base(SchemeType.McxCcCommon, Stream.McxCcCommon, "common")
        {
            this.AddRange(new[]
                {
                    SecBoard,
                    SecCode,
                    Bid,
                    BidDepth,
                    Offer,
                    OfferDepth
                });
        }

        public static readonly Field SecBoard = new Field("board", "c3");
        public static readonly Field SecCode = new Field("security_code", "c12");
        /// <summary>
        /// Prices are Decimal and the quantity columns are Long, so Get&lt;int&gt; on BidDepth
        /// narrows through Convert.ChangeType and throws OverflowException past the int range.
        /// </summary>
        public static readonly Field Bid = new Field("best_bid", "d19.5");
        public static readonly Field BidDepth = new Field("best_bid_qty", "i9");
        public static readonly Field Offer = new Field("best_ask", "d19.5");
        public static readonly Field OfferDepth = new Field("best_ask_qty", "i9");
    }
}
