/*
 * Session table on the FortsRefData stream: an Int sess_id, begin and end DateTime values and an
 * Int state, after the replication fields. The same stream also carries both session-contents
 * tables.
 */
namespace BRARIVIA.Plaza2.Schemas.FORTS
{
    public class FortsSessionsTable : Scheme
    {
        public FortsSessionsTable()
            : base(SchemeType.FutSession, Stream.FortsRefData, "session")
        {
            AddRange(new[]
                {
                    Id,
                    Begin,
                    End,
                    State
                });
        }

        public static readonly Field Id = new Field("sess_id", "i4");
        public static readonly Field Begin = new Field("begin", "t");
        public static readonly Field End = new Field("end", "t");
        public static readonly Field State = new Field("state", "i4");
    }
}
