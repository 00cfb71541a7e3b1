namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    /// <summary>
    /// Aggregated futures book, 20 levels a side.
    /// </summary>
    public class FortsAggr20Table : FortsAggrTable
    {
        public FortsAggr20Table() : base(SchemeType.FutAggr20, Stream.FortsAggr20)
        {
        }
    }
}
