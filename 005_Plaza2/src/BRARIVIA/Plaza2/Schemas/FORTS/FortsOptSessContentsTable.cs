/*
 * Option session contents on the FortsRefData stream: session, instrument id, the short_isin and
 * isin strings, and name.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsOptSessContentsTable : Scheme
    {
        public FortsOptSessContentsTable()
            : base(SchemeType.OptSessContents, Stream.FortsRefData, "opt_sess_contents")
        {
            this.AddRange(new[]
                {
                    Session,
                    IsinId,
                    ShortIsin,
                    Isin,
                    Name
                });
        }

        /// <summary>
        /// These Field objects are distinct from the same-named ones in FortsFutSessContentsTable,
        /// so they cannot be used as keys for that table's messages.
        /// </summary>
        public static readonly Field Session = new Field("sess_id", "i4");
        public static readonly Field IsinId = new Field("isin_id", "i4");
        public static readonly Field ShortIsin = new Field("short_isin", "c25");
        public static readonly Field Isin = new Field("isin", "c25");
        public static readonly Field Name = new Field("name", "c40");
    }
}
