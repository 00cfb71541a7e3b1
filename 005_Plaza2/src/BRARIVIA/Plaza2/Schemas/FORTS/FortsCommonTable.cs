/*
 * Lays out the fut_common table on the FortsCommon stream: an Int instrument id, then Decimal
 * best_buy and best_sell prices, each with its Long quantity.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsCommonTable : Scheme
    {
        public FortsCommonTable() : base(SchemeType.FutCommon, Stream.FortsCommon, "fut_common")
        {
            // Buy and its count are added before Sell, the reverse of the declaration order.
            this.AddRange(new[]
                {
                    IsinId,
                    Buy,
                    BuyCount,
                    Sell,
                    SellCount
                });
        }

        public static readonly Field IsinId = new Field("isin_id", "i4");
        public static readonly Field Sell = new Field("best_sell", "d19.5");
        public static readonly Field SellCount = new Field("best_sell_qty", "i9");
        public static readonly Field Buy = new Field("best_buy", "d19.5");
        public static readonly Field BuyCount = new Field("best_buy_qty", "i9");
    }
}
