/*
 * Defines a protobuf-net message whose only declared field, tag 1, carries a
 * Metadata2.ContractMetadata; unknown fields are kept in the extension object so they round-trip.
 */
using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

namespace InstrumentDefinition2
{
    [global::ProtoBuf.ProtoContract()]
    public class InstrumentDefinitionReport : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        private Metadata2.ContractMetadata _contract_metadata = null;
        [global::ProtoBuf.ProtoMember(1, Name=@"contract_metadata")]
        public Metadata2.ContractMetadata ContractMetadata
        {
            // Null when the field was absent; a null value is not written.
            get { return _contract_metadata; }
            set { _contract_metadata = value; }
        }
    
    }
}
