/*
 * Request message for listing rules. Its only member is a repeated tag list, held in a list that
 * is never null.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Rules1;

[ProtoContract]
public class RulesListRequest : IExtensible
{
    private IExtension extensionObject;

    private readonly List<string> ruleTags = new List<string>();

    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
    {
        return global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

    /// <summary>
    /// Marked obsolete, so callers get a compiler warning, but it is still serialized as field 1.
    /// </summary>
    [Obsolete]
    [ProtoMember(1, Name = "rule_tag", DataFormat = DataFormat.Default)]
    public List<string> RuleTags
    {
        get
        {
            return this.ruleTags;
        }
    }
}
