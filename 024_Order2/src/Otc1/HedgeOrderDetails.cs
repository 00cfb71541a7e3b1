/*
 * Describes one hedge order in protobuf-net form: a chain order id, a deleted flag, a UTC
 * timestamp, total and open unit counts and a units name. Scalars use nullable backing fields with
 * ShouldSerialize and Reset methods, so only values that were set are written. The timestamp, the
 * decimals and the units name are null when absent.
 */
using ProtoBuf;
using System;

namespace Otc1
{
    [global::ProtoBuf.ProtoContract()]
    public class HedgeOrderDetails :
        global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        private string __pbn__chain_order_id;

        [global::ProtoBuf.ProtoMember(1, Name = @"chain_order_id")]
        [global::System.ComponentModel.DefaultValue("")]
        public string ChainOrderId
        {
            // Returns an empty string when unset, matching the DefaultValue attribute;
            // ShouldSerializeChainOrderId shows whether an empty id was set explicitly.
            get { return __pbn__chain_order_id ?? string.Empty; }
            set { __pbn__chain_order_id = value; }
        }

        public bool ShouldSerializeChainOrderId() => __pbn__chain_order_id != null;

        public void ResetChainOrderId() => __pbn__chain_order_id = null;

        private bool? __pbn__deleted;

        [global::ProtoBuf.ProtoMember(2, Name = @"deleted")]
        public bool Deleted
        {
            get { return __pbn__deleted ?? default(bool); }
            set { __pbn__deleted = value; }
        }

        public bool ShouldSerializeDeleted() => __pbn__deleted != null;

        public void ResetDeleted() => __pbn__deleted = null;

        private global::System.DateTime? __pbn__hedge_utc_timestamp;

        /// <summary>
        /// WellKnown maps the DateTime to a google.protobuf.Timestamp; a null value writes nothing.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, Name = @"hedge_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
        public global::System.DateTime? HedgeUtcTimestamp
        {
            get { return __pbn__hedge_utc_timestamp; }
            set { __pbn__hedge_utc_timestamp = value; }
        }

        /// <summary>
        /// Units and OpenUnits are separate fields: the setters here keep no rule linking the two
        /// values, so callers must keep them consistent.
        /// </summary>
        private Cqg.Decimal __pbn__units;

        [global::ProtoBuf.ProtoMember(4, Name = @"units")]
        public Cqg.Decimal Units
        {
            get { return __pbn__units; }
            set { __pbn__units = value; }
        }

        private Cqg.Decimal __pbn__open_units;

        [global::ProtoBuf.ProtoMember(5, Name = @"open_units")]
        public Cqg.Decimal OpenUnits
        {
            get { return __pbn__open_units; }
            set { __pbn__open_units = value; }
        }

        private Shared1.Text __pbn__units_name;

        [global::ProtoBuf.ProtoMember(6, Name = @"units_name")]
        public Shared1.Text UnitsName
        {
            get { return __pbn__units_name; }
            set { __pbn__units_name = value; }
        }

        /// <summary>
        /// Unknown fields read from the wire are kept in __pbn__extensionData, which is created
        /// here only when createIfMissing is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
