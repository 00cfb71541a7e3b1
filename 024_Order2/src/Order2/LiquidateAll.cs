/*
 * Defines a protobuf-net message holding account-position filters, a required UTC timestamp and an
 * optional source code, and keeps unrecognised fields through IExtensible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ProtoBuf;

namespace Order2 {
    [global::ProtoBuf.ProtoContract()]
    public class LiquidateAll : global::ProtoBuf.IExtensible {
        [global::ProtoBuf.ProtoMember(1, Name=@"account_position_filters")]
        public List<AccountPositionFilter> AccountPositionFilters { get; } = new List<AccountPositionFilter>();

        /// <summary>
        /// DataFormat.WellKnown writes the DateTime as a google.protobuf.Timestamp rather than
        /// protobuf-net's own date layout.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"when_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
        public DateTime? WhenUtcTimestamp { get; set; }
    
        private string _executionSourceCode;
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"execution_source_code")]
        [global::System.ComponentModel.DefaultValue("")]
        public string ExecutionSourceCode {
            // An unset field reads as an empty string, while the backing field stays null so unset
            // differs from an explicit empty string.
            get => _executionSourceCode ?? string.Empty;
            set => _executionSourceCode = value; 
        }
        /// <summary>
        /// protobuf-net checks this before writing field 3, so only assigned values are emitted.
        /// </summary>
        public bool ShouldSerializeExecutionSourceCode() => _executionSourceCode != null;
        public void ResetExecutionSourceCode() => _executionSourceCode = null;
    
        private ProtoBuf.IExtension extensionObject;
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
