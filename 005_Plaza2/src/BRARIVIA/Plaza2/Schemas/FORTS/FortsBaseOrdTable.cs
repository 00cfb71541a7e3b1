/*
 * Abstract base for order-log tables. Its constructor passes the scheme type, stream and table
 * name to Scheme, which first adds the three replication fields. It then appends twelve order
 * columns in a fixed order. Subclasses choose only the type, stream and table name.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public abstract class FortsBaseOrdTable : Scheme
    {
        protected FortsBaseOrdTable(SchemeType type, Stream stream, string table)
            : base(type, stream, table)
        {
            // The order of this list sets the field order in the scheme, not the declaration order
            // below; Direction comes fifth here although it is declared near the end.
            this.AddRange(new[]
                {
                    Session,
                    IsinId,
                    OrderId,
                    Time,
                    Direction,
                    Price,
                    Volume,
                    Balance,
                    Action,
                    Status,
                    TradeId,
                    TradePrice
                });
        }

        public static readonly Field Session = new Field("sess_id", "i4");
        public static readonly Field IsinId = new Field("isin_id", "i4");
        public static readonly Field OrderId = new Field("id_ord", "i9");
        public static readonly Field Time = new Field("moment", "t");
        public static readonly Field Price = new Field("price", "d19.5");
        public static readonly Field Volume = new Field("amount", "i9");
        public static readonly Field Balance = new Field("amount_rest", "i9");
        public static readonly Field Action = new Field("action", "b");
        public static readonly Field Status = new Field("status", "i9");
        public static readonly Field Direction = new Field("dir", "b");
        public static readonly Field TradeId = new Field("id_deal", "i9");
        public static readonly Field TradePrice = new Field("deal_price", "d19.5");
    }
}
