/*
 * Maps the portfolio table on the FortsPart stream to a client code and three money columns.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsPortfoliosTable : Scheme
    {
        public FortsPortfoliosTable() :
            base(SchemeType.FutPortfolios, Stream.FortsPart, "portfolio")
        {
            this.AddRange(new[]
                {
                    ClientCode,
                    BeginValue,
                    CurrentValue,
                    PnL
                });
        }

        public static readonly Field ClientCode = new Field("client_code", "c7");
        /// <summary>
        /// d19.2 maps to Decimal exactly like d19.5, since Field looks only at the leading letter;
        /// the scale is kept only in PlazaType.
        /// </summary>
        public static readonly Field BeginValue = new Field("money_beg", "d19.2");
        public static readonly Field CurrentValue = new Field("money_cur", "d19.2");
        public static readonly Field PnL = new Field("money_open", "d19.2");
    }
}
