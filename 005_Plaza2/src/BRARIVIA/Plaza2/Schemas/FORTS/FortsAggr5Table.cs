namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    /// <summary>
    /// Aggregated futures book, 5 levels a side.
    /// </summary>
    public class FortsAggr5Table : FortsAggrTable
    {
        public FortsAggr5Table() : base(SchemeType.FutAggr5, Stream.FortsAggr5)
        {
        }
    }
}
