/*
 * Schema of the info table on the FortsOrderBook stream, adding an id and a log_rev, both read as
 * Long, and a DateTime moment after the replication fields.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsOrdInfoTable : Scheme
    {
        public FortsOrdInfoTable() : base(SchemeType.FutOrdInfo, Stream.FortsOrderBook, "info")
        {
            this.AddRange(new[]
                {
                    InfoId,
                    LogRev,
                    Time
                });
        }

        public static readonly Field InfoId = new Field("id", "i9");
        public static readonly Field LogRev = new Field("log_rev", "i9");
        public static readonly Field Time = new Field("moment", "t");
    }
}
