using ProtoBuf;

namespace Rules1
{
    /// <summary>The definition of a rule; the part reads none of its fields.</summary>
    [ProtoContract]
    public class RuleDefinition
    {
    }

    /// <summary>The result of a rule request; the part reads none of its fields.</summary>
    [ProtoContract]
    public class RuleResult
    {
    }

    /// <summary>Where a rule's action sends its notification; the part reads none of its fields.</summary>
    [ProtoContract]
    public class Destination
    {
    }
}
