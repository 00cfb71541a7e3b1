/*
 * Ways of reading a stream; SnapshotOnline (2) is the default mode Stream gives every instance.
 */
#pragma warning disable CS1591

namespace BRARIVIA.Plaza2.Schemas
{
    public enum StreamMode
    {
        Snapshot,
        Online,
        SnapshotOnline,
    }
}
