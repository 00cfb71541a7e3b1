/*
 * Declares the fut_sess_contents layout on the FortsRefData stream: sixteen columns after the
 * replication fields. They cover ids, text codes, price limits and steps, state values and a last
 * trade date. A Message built from it holds one entry per field, keyed by these static instances.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsFutSessContentsTable : Scheme
    {
        public FortsFutSessContentsTable()
            : base(SchemeType.FutSessContents, Stream.FortsRefData, "fut_sess_contents")
        {
            // Type prefixes decide how each value is read: d19.5 columns become Decimal, c25 and
            // c40 become String, i4 becomes Int, t becomes DateTime and b becomes Byte.
            this.AddRange(new[]
                {
                    Session,
                    IsinId,
                    ShortIsin,
                    Isin,
                    Name,
                    LimitDown,
                    LimitUp,
                    RoundTo,
                    MinStep,
                    StepPrice,
                    SettlementPrice,
                    State,
                    Multileg,
                    LastTradeDate,
                    IsSpread,
                    IsPercent
                });
        }

        public static readonly Field Session = new Field("sess_id", "i4");
        public static readonly Field IsinId = new Field("isin_id", "i4");
        public static readonly Field ShortIsin = new Field("short_isin", "c25");
        public static readonly Field Isin = new Field("isin", "c25");
        public static readonly Field Name = new Field("name", "c40");
        public static readonly Field LimitDown = new Field("limit_down", "d19.5");
        public static readonly Field LimitUp = new Field("limit_up", "d19.5");
        public static readonly Field RoundTo = new Field("roundto", "i4");
        public static readonly Field MinStep = new Field("min_step", "d19.5");
        public static readonly Field StepPrice = new Field("step_price", "d19.5");
        public static readonly Field SettlementPrice = new Field("sett_price", "d19.5");
        public static readonly Field State = new Field("state", "i4");
        public static readonly Field Multileg = new Field("multileg_type", "i4");
        public static readonly Field LastTradeDate = new Field("last_trade_date", "t");
        /// <summary>
        /// Both flags are stored as byte values; Get&lt;bool&gt; goes through Convert.ChangeType,
        /// which turns any nonzero byte into true.
        /// </summary>
        public static readonly Field IsSpread = new Field("is_spread", "b");
        public static readonly Field IsPercent = new Field("percent", "b");
    }
}
