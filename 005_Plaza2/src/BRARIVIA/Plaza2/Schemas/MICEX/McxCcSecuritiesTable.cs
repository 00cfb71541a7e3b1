/*
 * Securities reference table on the McxCcInfo stream: board, code, name, market code, lot size,
 * minimum price step and decimals, after the replication fields.
 */
namespace BRARIVIA.Plaza2.Schemas.MICEX
{
    public class McxCcSecuritiesTable : Scheme
    {
        public McxCcSecuritiesTable()
            : base(SchemeType.McxCcSecurities, Stream.McxCcInfo, "securities")
        {
            this.AddRange(new[]
                {
                    SecBoard,
                    SecCode,
                    SecName,
                    MarketCode,
                    LotSize,
                    MinStep,
                    Decimals
                });
        }

        public static readonly Field SecBoard = new Field("board", "c3");
        public static readonly Field SecCode = new Field("security_code", "c12");
        public static readonly Field SecName = new Field("security_name", "c30");
        public static readonly Field MarketCode = new Field("mkt_code", "c3");
        public static readonly Field LotSize = new Field("lot_size", "i4");
        public static readonly Field MinStep = new Field("min_price_step", "d19.5");
        /// <summary>
        /// decimals is read as a byte; Get&lt;int&gt; widens it through Convert.ChangeType, so a
        /// stored 2 comes back as int 2.
        /// </summary>
        public static readonly Field Decimals = new Field("decimals", "b");
    }
}
