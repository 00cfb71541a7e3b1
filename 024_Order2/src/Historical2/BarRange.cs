using ProtoBuf;

namespace Historical2
{
    /// <summary>The range of bars a non-timed bar request asks for; the part sets none of its fields.</summary>
    [ProtoContract]
    public class BarRange
    {
    }
}
