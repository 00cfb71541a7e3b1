/*
 * Models an exchange's trading state as a protobuf-net message. It carries a numeric exchange
 * state plus four flags: whether orders may be placed, cancelled or modified, and whether matching
 * runs. Each field keeps a nullable backing value, so only assigned fields are serialized. Getters
 * return 0 or false when nothing was set. The nested ExchangeState enum gives names to the codes 1
 * to 5 that exchange_state is read against.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using ProtoBuf;

#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace MarketData2
{
    [global::ProtoBuf.ProtoContract()]
    public class TradingState : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Keeps unrecognized wire fields so they round-trip; it is created on demand by
        /// GetExtensionObject below.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Stored as a raw uint rather than as ExchangeState, so callers cast it. An unset field
        /// reads as 0, which no ExchangeState member uses, and ShouldSerializeexchange_state tells
        /// an explicit value from absence.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1)]
        public uint exchange_state
        {
          get { return __pbn__exchange_state.GetValueOrDefault(); }
          set { __pbn__exchange_state = value; }
        }
        public bool ShouldSerializeexchange_state() => __pbn__exchange_state != null;
        public void Resetexchange_state() => __pbn__exchange_state = null;
        private uint? __pbn__exchange_state;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
          => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        [global::ProtoBuf.ProtoMember(2, Name = @"allow_place_order")]
        public bool AllowPlaceOrder
        {
          // Unset reads as false, the same as an explicit false. Only
          // ShouldSerializeAllowPlaceOrder distinguishes the two, and an explicit false is still
          // written to the wire.
          get { return __pbn__AllowPlaceOrder.GetValueOrDefault(); }
          set { __pbn__AllowPlaceOrder = value; }
        }
        public bool ShouldSerializeAllowPlaceOrder() => __pbn__AllowPlaceOrder != null;
        public void ResetAllowPlaceOrder() => __pbn__AllowPlaceOrder = null;
        private bool? __pbn__AllowPlaceOrder;

        [global::ProtoBuf.ProtoMember(3, Name = @"allow_cancel_order")]
        public bool AllowCancelOrder
        {
          get { return __pbn__AllowCancelOrder.GetValueOrDefault(); }
          set { __pbn__AllowCancelOrder = value; }
        }
        public bool ShouldSerializeAllowCancelOrder() => __pbn__AllowCancelOrder != null;
        public void ResetAllowCancelOrder() => __pbn__AllowCancelOrder = null;
        private bool? __pbn__AllowCancelOrder;

        [global::ProtoBuf.ProtoMember(4, Name = @"allow_modify_order")]
        public bool AllowModifyOrder
        {
          get { return __pbn__AllowModifyOrder.GetValueOrDefault(); }
          set { __pbn__AllowModifyOrder = value; }
        }
        public bool ShouldSerializeAllowModifyOrder() => __pbn__AllowModifyOrder != null;
        public void ResetAllowModifyOrder() => __pbn__AllowModifyOrder = null;
        private bool? __pbn__AllowModifyOrder;

        /// <summary>
        /// Follows the same presence rule as the three order flags above: assigning false marks the
        /// field present, while ResetMatchingEnabled makes it absent again.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, Name = @"matching_enabled")]
        public bool MatchingEnabled
        {
          get { return __pbn__MatchingEnabled.GetValueOrDefault(); }
          set { __pbn__MatchingEnabled = value; }
        }
        public bool ShouldSerializeMatchingEnabled() => __pbn__MatchingEnabled != null;
        public void ResetMatchingEnabled() => __pbn__MatchingEnabled = null;
        private bool? __pbn__MatchingEnabled;

        /// <summary>
        /// Names the exchange_state codes starting at 1; a value from the wire outside 1–5 stays a
        /// plain uint in exchange_state and matches none of these members.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public enum ExchangeState
        {
            [global::ProtoBuf.ProtoEnum(Name = @"EXCHANGE_STATE_PRE_OPEN")]
            ExchangeStatePreOpen = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"EXCHANGE_STATE_OPEN")]
            ExchangeStateOpen = 2,
            [global::ProtoBuf.ProtoEnum(Name = @"EXCHANGE_STATE_CLOSED")]
            ExchangeStateClosed = 3,
            [global::ProtoBuf.ProtoEnum(Name = @"EXCHANGE_STATE_HALTED")]
            ExchangeStateHalted = 4,
            [global::ProtoBuf.ProtoEnum(Name = @"EXCHANGE_STATE_SUSPENDED")]
            ExchangeStateSuspended = 5,
        }

    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006
