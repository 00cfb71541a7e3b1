/*
 * Common table on the McxCommon stream with board, security code and best bid and ask prices and
 * quantities; McxCcCommonTable declares the same columns for its own stream.
 */
namespace BRARIVIA.Plaza2.Schemas.MICEX
{
    public class McxCommonTable : Scheme
    {
        public McxCommonTable() : base(SchemeType.McxCommon, Stream.McxCommon, "common")
        {
            // Each price is followed by its quantity, so enumerating the scheme gives bid, bid
            // quantity, ask, ask quantity after the replication fields.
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
        public static readonly Field Bid = new Field("best_bid", "d19.5");
        public static readonly Field BidDepth = new Field("best_bid_qty", "i9");
        public static readonly Field Offer = new Field("best_ask", "d19.5");
        public static readonly Field OfferDepth = new Field("best_ask_qty", "i9");
    }
}
