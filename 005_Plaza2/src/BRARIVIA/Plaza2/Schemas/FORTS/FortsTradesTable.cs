/*
 * Futures trades schema: appends ext_id_sell and then ext_id_buy, both read as Int, after the
 * fields set up by the base constructors.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsTradesTable : BaseTradesTable
    {
        public FortsTradesTable()
            : base(SchemeType.FutTrades, Stream.FortsTrade, "fut_trades")
        {
            // Sell is added before buy, so it comes first in the field list.
            this.AddRange(new[]
                {
                    ExtIdSell,
                    ExtIdBuy
                });
        }

        public static readonly Field ExtIdBuy = new Field("ext_id_buy", "i4");
        public static readonly Field ExtIdSell = new Field("ext_id_sell", "i4");
    }
}
