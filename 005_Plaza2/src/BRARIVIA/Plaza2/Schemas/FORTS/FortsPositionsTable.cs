/*
 * Position table layout on the FortsPos stream: client code, instrument id, pos and open_qty.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsPositionsTable : Scheme
    {
        public FortsPositionsTable() : base(SchemeType.FutPositions, Stream.FortsPos, "position")
        {
            this.AddRange(new[]
                {
                    ClientCode,
                    Isin,
                    Pos,
                    OpenQty
                });
        }

        public static readonly Field ClientCode = new Field("client_code", "c7");
        /// <summary>
        /// Isin holds the numeric isin_id column, read as Int, not a string code.
        /// </summary>
        public static readonly Field Isin = new Field("isin_id", "i4");
        public static readonly Field Pos = new Field("pos", "i9");
        public static readonly Field OpenQty = new Field("open_qty", "i9");
    }
}
