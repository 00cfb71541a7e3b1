namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    /// <summary>
    /// Aggregated futures book, 50 levels a side.
    /// </summary>
    public class FortsAggr50Table : FortsAggrTable
    {
        public FortsAggr50Table() : base(SchemeType.FutAggr50, Stream.FortsAggr50)
        {
        }
    }
}
