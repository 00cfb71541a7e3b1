/*
 * Lays out the fut_vm table on the FortsVm stream: session, instrument id, client code and a
 * Decimal vm value, after the replication fields.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsMarginTable : Scheme
    {
        public FortsMarginTable() :
            base(SchemeType.FutMargin, Stream.FortsVm, "fut_vm")
        {
            this.AddRange(new[]
                {
                    Session,
                    IsinId,
                    ClientCode,
                    Vm
                });
        }

        public static readonly Field Session = new Field("sess_id", "i4");
        public static readonly Field IsinId = new Field("isin_id", "i4");
        /// <summary>
        /// Only the leading c is checked, so this maps to String; the width 7 stays in PlazaType
        /// and is not enforced by Field.
        /// </summary>
        public static readonly Field ClientCode = new Field("client_code", "c7");
        public static readonly Field Vm = new Field("vm", "d19.5");
    }
}
