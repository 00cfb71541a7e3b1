/*
 * Describes fut_orders on the FortsTrade stream, appended after the replication fields: order and
 * external ids, time, side, price, amounts, action, status, client code, comment and two more
 * timestamps. It shares several column names with FortsBaseOrdTable but has no sess_id. It keeps
 * its own Field instances, which are separate from FortsBaseOrdTable's.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsOrdersTable : Scheme
    {
        public FortsOrdersTable() : base(SchemeType.FutOrders, Stream.FortsTrade, "fut_orders")
        {
            this.AddRange(new[]
                {
                    IsinId,
                    OrderId,
                    ExtId,
                    Time,
                    Direction,
                    Price,
                    Volume,
                    Balance,
                    Action,
                    Status,
                    ClientCode,
                    Comment,
                    LocalTime,
                    ExpiryDate
                });
        }

        public static readonly Field IsinId = new Field("isin_id", "i4");
        public static readonly Field OrderId = new Field("id_ord", "i9");
        /// <summary>
        /// ExtId is i4 and so is read as Int, while OrderId is i9 and is read as Long;
        /// Get&lt;long&gt; on ExtId still works, because Convert.ChangeType widens the int.
        /// </summary>
        public static readonly Field ExtId = new Field("ext_id", "i4");
        public static readonly Field Time = new Field("moment", "t");
        public static readonly Field Price = new Field("price", "d19.5");
        public static readonly Field Volume = new Field("amount", "i9");
        public static readonly Field Balance = new Field("amount_rest", "i9");
        public static readonly Field Action = new Field("action", "b");
        public static readonly Field Status = new Field("status", "i9");
        public static readonly Field ClientCode = new Field("client_code", "c7");
        public static readonly Field Comment = new Field("comment", "c20");
        public static readonly Field LocalTime = new Field("local_time", "t");
        public static readonly Field ExpiryDate = new Field("expiry_date", "t");
        public static readonly Field Direction = new Field("dir", "b");
    }
}
