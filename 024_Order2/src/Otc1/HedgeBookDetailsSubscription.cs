/*
 * Defines two protobuf-net messages: a subscription request for the detail of one hedge book and a
 * report listing hedge balances. The request names an instance id, the HedgeBalanceKey of the book
 * and an optional start timestamp, and carries a subscribe flag that reads true unless set
 * otherwise. The report carries two flags and a list of HedgeBalanceDetails, each with its own
 * key. Nullable backing fields with ShouldSerialize and Reset methods let protobuf-net write only
 * the fields that were set.
 */
using ProtoBuf;
using System;

namespace Otc1
{
    [global::ProtoBuf.ProtoContract()]
    public class HedgeBookDetailsSubscription :
        global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        private bool? __pbn__subscribe;

        [global::ProtoBuf.ProtoMember(1, Name = @"subscribe")]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool Subscribe
        {
            // Reads true when unset, so a new request subscribes by default; setting false is
            // needed to unsubscribe. Because ShouldSerializeSubscribe checks the backing field, an
            // explicit true is still written even though it equals the default.
            get { return __pbn__subscribe ?? true; }
            set { __pbn__subscribe = value; }
        }
        public bool ShouldSerializeSubscribe() => __pbn__subscribe != null;
        public void ResetSubscribe() => __pbn__subscribe = null;

        private uint? __pbn__otc_instance_id;

        [global::ProtoBuf.ProtoMember(2, Name = @"otc_instance_id")]
        public uint OtcInstanceId
        {
            get { return __pbn__otc_instance_id ?? default(uint); }
            set { __pbn__otc_instance_id = value; }
        }

        public bool ShouldSerializeOtcInstanceId() => __pbn__otc_instance_id != null;

        public void ResetOtcInstanceId() => __pbn__otc_instance_id = null;

        /// <summary>
        /// Stays null until assigned, and a null key writes nothing for this field.
        /// </summary>
        private Otc1.HedgeBalanceKey __pbn__hedge_balance_key;

        [global::ProtoBuf.ProtoMember(3, Name = @"hedge_balance_key")]
        public Otc1.HedgeBalanceKey HedgeBalanceKey
        {
            get { return __pbn__hedge_balance_key; }
            set { __pbn__hedge_balance_key = value; }
        }

        private global::System.DateTime? __pbn__from_utc_timestamp;

        /// <summary>
        /// WellKnown writes the DateTime as a google.protobuf.Timestamp; null leaves the field off
        /// the wire and reads back as null.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, Name = @"from_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
        public global::System.DateTime? FromUtcTimestamp
        {
            get { return __pbn__from_utc_timestamp; }
            set { __pbn__from_utc_timestamp = value; }
        }

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

    /// <summary>
    /// Each HedgeBalanceDetails entry in this report carries its own HedgeBalanceKey, so entries
    /// for different accounts and contracts can share one report.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class HedgeBooksReport :
        global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        private bool? __pbn__is_snapshot;

        [global::ProtoBuf.ProtoMember(1, Name = @"is_snapshot")]
        public bool IsSnapshot
        {
            get { return __pbn__is_snapshot ?? default(bool); }
            set { __pbn__is_snapshot = value; }
        }

        public bool ShouldSerializeIsSnapshot() => __pbn__is_snapshot != null;

        public void ResetIsSnapshot() => __pbn__is_snapshot = null;

        private bool? __pbn__is_last_part;

        [global::ProtoBuf.ProtoMember(2, Name = @"is_last_part")]
        public bool IsLastPart
        {
            get { return __pbn__is_last_part ?? default(bool); }
            set { __pbn__is_last_part = value; }
        }

        public bool ShouldSerializeIsLastPart() => __pbn__is_last_part != null;

        public void ResetIsLastPart() => __pbn__is_last_part = null;

        /// <summary>
        /// Read-only and created up front, so it is never null; decoding appends entries to it.
        /// </summary>
        private readonly global::System.Collections.Generic.List<Otc1.HedgeBalanceDetails> __pbn__hedge_balance_details = new global::System.Collections.Generic.List<Otc1.HedgeBalanceDetails>();

        [global::ProtoBuf.ProtoMember(3, Name = @"hedge_balance_details")]
        public global::System.Collections.Generic.List<Otc1.HedgeBalanceDetails> HedgeBalanceDetails => __pbn__hedge_balance_details;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
