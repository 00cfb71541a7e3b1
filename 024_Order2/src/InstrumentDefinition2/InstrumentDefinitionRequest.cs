/*
 * Defines a protobuf-net request message holding an optional InstrumentDefinition and an optional
 * account id; unknown fields are kept in the extension object.
 */
using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

namespace InstrumentDefinition2
{
    [global::ProtoBuf.ProtoContract()]
    public class InstrumentDefinitionRequest : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        private InstrumentDefinition2.InstrumentDefinition _instrument_definition = null;
        [global::ProtoBuf.ProtoMember(1, Name=@"instrument_definition")]
        public InstrumentDefinition2.InstrumentDefinition InstrumentDefinition
        {
            get { return _instrument_definition; }
            set { _instrument_definition = value; }
        }
        
        private int? _account_id;
        /// <summary>
        /// ZigZag maps signed values to unsigned so that small negatives stay short on the wire: 0
        /// becomes 0, -1 becomes 1, 1 becomes 2, -2 becomes 3. The peer must decode the field the
        /// same way, as sint32.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int AccountId
        {
            // An unset value reads as 0; ShouldSerializeAccountId reports whether an id was given.
            get { return _account_id ?? default(int); }
            set { _account_id = value; }
        }
        public bool ShouldSerializeAccountId() => _account_id != null;
        public void ResetAccountId() => _account_id = default;
    }
}
