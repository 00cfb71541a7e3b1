/*
 * Response message for listing rules. It carries the rule definitions as repeated field 1 in a
 * get-only list that deserialization appends to and that is never null.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Rules1;

[ProtoContract]
public class RulesListResult : IExtensible
{
    private IExtension extensionObject;

    private readonly List<RuleDefinition> ruleDefinitions = new List<RuleDefinition>();

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    [ProtoMember(1, Name = "rule_definition", DataFormat = DataFormat.Default)]
    public List<RuleDefinition> RuleDefinitions => this.ruleDefinitions;
}
