/*
 * Declares protobuf-net contracts for rule messages. Action holds a list of destinations, and
 * DeleteRuleRequest and DeleteRuleResult form a delete exchange keyed by a rule id string. Each
 * class keeps unrecognised wire fields in a lazily created extension object.
 */
using System;
using BRARIVIA.Attributes;

namespace Rules1
{
    using global::System.Collections.Generic;
    using global::ProtoBuf;
    using Shared1;

    [global::ProtoBuf.ProtoContract()]
    public class Action : global::ProtoBuf.IExtensible
    {
        public Action() {}
        
        /// <summary>
        /// Never null and has no setter. Entries are appended on read, and field 4 is written once
        /// per entry, or not at all when the list is empty.
        /// </summary>
        private readonly List<Destination> _Destinations = new List<Destination>();
        [global::ProtoBuf.ProtoMember(4, Name=@"destination")]
        public List<Destination> Destinations
        {
            get { return this._Destinations; }
        }

        private global::ProtoBuf.IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
    
    [global::ProtoBuf.ProtoContract()]
    public class DeleteRuleRequest : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        
        /// <summary>
        /// Unlike the optional strings in the OTC messages, this one has no empty-string fallback
        /// and no presence methods. It is marked required, and an unset id reads as null.
        /// </summary>
        private string _RuleId;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"rule_id")]
        public string RuleId
        {
            get { return this._RuleId; }
            set { this._RuleId = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
    
    /// <summary>
    /// Carries no data of its own beyond any extension fields.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class DeleteRuleResult : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
}
