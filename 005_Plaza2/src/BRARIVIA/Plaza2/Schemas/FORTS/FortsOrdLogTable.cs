namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    /// <summary>
    /// The futures order log: every change of every order, on the order-log stream.
    /// </summary>
    public class FortsOrdLogTable : FortsBaseOrdTable
    {
        public FortsOrdLogTable() : base(SchemeType.FutOrdLog, Stream.FortsOrdLog, "orders_log")
        {
        }
    }
}
