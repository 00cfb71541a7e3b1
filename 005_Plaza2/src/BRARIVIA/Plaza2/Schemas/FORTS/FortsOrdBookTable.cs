namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    /// <summary>
    /// Snapshot of the futures orders in the book, on the order-book stream beside its info table.
    /// </summary>
    public class FortsOrdBookTable : FortsBaseOrdTable
    {
        public FortsOrdBookTable() : base(SchemeType.FutOrdBook, Stream.FortsOrderBook, "orders")
        {
        }
    }
}
