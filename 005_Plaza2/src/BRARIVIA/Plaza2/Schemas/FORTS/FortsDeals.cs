/*
 * Deal table schema: Add appends Pos, read as Long, after every field the base constructors added.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsDeals : BaseTradesTable
    {
        public FortsDeals() : base(SchemeType.FutDeals, Stream.FortsDeals, "deal")
        {
            Add(Pos);
        }

        public static readonly Field Pos = new Field("pos", "i9");
    }
}
