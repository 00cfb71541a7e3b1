/*
 * Names the contract and an optional time window for a volume profile request as a protobuf-net
 * message. Only the contract id is required. The start and end times are ZigZag-encoded longs
 * whose presence is tracked apart from their value.
 */
using global::System;
using global::System.Collections;
using ProtoBuf;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::ProtoBuf.Meta;

#pragma warning disable CS1591, CS0612

namespace Historical2
{ 
    [ProtoContract()]
    public class VolumeProfileParameters : IExtensible
    {
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        /// <summary>
        /// Required, so it is written even when 0.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"contract_id")]
        public uint ContractId
        {
            get { return __pbn__ContractId; }
            set { __pbn__ContractId = value; }
        }
        
        /// <summary>
        /// ZigZag keeps negative times compact. Unset reads as 0, so use
        /// ShouldSerializeStartUtcTime to tell an omitted start from time 0.
        /// </summary>
        [ProtoMember(2, IsRequired = false, Name = @"start_utc_time", DataFormat = DataFormat.ZigZag)]
        public long StartUtcTime
        {
            get { return __pbn__StartUtcTime ?? default(long); }
            set { __pbn__StartUtcTime = value; }
        }
        public bool ShouldSerializeStartUtcTime() => __pbn__StartUtcTime != null;
        public void ResetStartUtcTime() => __pbn__StartUtcTime = null;

        [ProtoMember(3, IsRequired = false, Name = @"end_utc_time", DataFormat = DataFormat.ZigZag)]
        public long EndUtcTime
        {
            // Follows the same rule as StartUtcTime; nothing here checks that the end comes after
            // the start.
            get { return __pbn__EndUtcTime ?? default(long); }
            set { __pbn__EndUtcTime = value; }
        }
        public bool ShouldSerializeEndUtcTime() => __pbn__EndUtcTime != null;
        public void ResetEndUtcTime() => __pbn__EndUtcTime = null;
        /// <summary>
        /// A null time means it is left off the wire, while the contract id is always present.
        /// </summary>
        private uint __pbn__ContractId;
        private long? __pbn__StartUtcTime;
        private long? __pbn__EndUtcTime;
        private IExtension extensionObject;
    }
}

#pragma warning restore CS1591, CS0612
