/*
 * Defines a protobuf-net message wrapping one required CompoundOrder and an optional partial-fills
 * flag, keeping unrecognised fields through IExtensible.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ProtoBuf;

namespace Order2 {
    [global::ProtoBuf.ProtoContract()]
    public class NewCompoundOrder : global::ProtoBuf.IExtensible {
        private CompoundOrder _compoundOrder;
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"compound_order")]
        public CompoundOrder CompoundOrder {
            get => _compoundOrder;
            set => _compoundOrder = value; 
        }
        
        private bool? _partialFillsHandling;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"partial_fills_handling")]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool PartialFillsHandling {
            // A null backing field means unset and reads as true, matching DefaultValue.
            get => _partialFillsHandling ?? true;
            set => _partialFillsHandling = value; 
        }
        /// <summary>
        /// protobuf-net checks this before writing field 2, so an explicitly assigned value is
        /// emitted even when it is true, while a reset one is omitted.
        /// </summary>
        public bool ShouldSerializePartialFillsHandling() => _partialFillsHandling != null;
        public void ResetPartialFillsHandling() => _partialFillsHandling = null;
    
        private global::ProtoBuf.IExtension extensionObject;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
