/*
 * Carries a batch of hedge book detail entries: cash orders, hedge orders and the links between
 * them, plus two flags that default to false when absent. All three collections are repeated
 * fields that protobuf-net fills in place as it decodes, so a report can hold any number of
 * entries in each, including none.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Otc1
{
    [global::ProtoBuf.ProtoContract()]
    public class HedgeBookDetailsReport :
        global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        private bool? __pbn__is_snapshot;

        [global::ProtoBuf.ProtoMember(1, Name = @"is_snapshot")]
        public bool IsSnapshot
        {
            // An unset flag and an explicit false read the same; ShouldSerializeIsSnapshot
            // separates them.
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
        /// Created once and never replaced, so the property is never null; protobuf-net appends
        /// each decoded element to this list, and an empty list writes nothing to the wire.
        /// </summary>
        private readonly global::System.Collections.Generic.List<Otc1.CashOrderDetails> __pbn__cash_order_details = new global::System.Collections.Generic.List<Otc1.CashOrderDetails>();

        [global::ProtoBuf.ProtoMember(3, Name = @"cash_order_details")]
        public global::System.Collections.Generic.List<Otc1.CashOrderDetails> CashOrderDetails => __pbn__cash_order_details;

        private readonly global::System.Collections.Generic.List<Otc1.HedgeOrderDetails> __pbn__hedge_order_details = new global::System.Collections.Generic.List<Otc1.HedgeOrderDetails>();

        [global::ProtoBuf.ProtoMember(4, Name = @"hedge_order_details")]
        public global::System.Collections.Generic.List<Otc1.HedgeOrderDetails> HedgeOrderDetails => __pbn__hedge_order_details;

        private readonly global::System.Collections.Generic.List<Otc1.CashToHedgeOrdersLink> __pbn__cash_to_hedge_orders_links = new global::System.Collections.Generic.List<Otc1.CashToHedgeOrdersLink>();

        /// <summary>
        /// Exposed without a setter, so callers add or clear entries on the existing list instead
        /// of assigning a new one.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, Name = @"cash_to_hedge_orders_links")]
        public global::System.Collections.Generic.List<Otc1.CashToHedgeOrdersLink> CashToHedgeOrdersLinks => __pbn__cash_to_hedge_orders_links;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
