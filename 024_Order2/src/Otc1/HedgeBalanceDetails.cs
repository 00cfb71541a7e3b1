/*
 * Holds one hedge balance entry in protobuf-net form: a HedgeBalanceKey, a deleted flag, the hedge
 * and pending balances, a contract symbol and a units name. Scalar fields sit in nullable backing
 * fields, so an unset value can be told apart from one set to its default. protobuf-net calls each
 * ShouldSerialize method to skip a field that was never set, and each Reset method returns a field
 * to that unset state.
 */
using ProtoBuf;
using System;

namespace Otc1
{
    [global::ProtoBuf.ProtoContract()]
    public class HedgeBalanceDetails :
        global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        private Otc1.HedgeBalanceKey __pbn__hedge_balance_key;

        [global::ProtoBuf.ProtoMember(1, Name = @"hedge_balance_key")]
        public Otc1.HedgeBalanceKey HedgeBalanceKey
        {
            get { return __pbn__hedge_balance_key; }
            set { __pbn__hedge_balance_key = value; }
        }

        private bool? __pbn__deleted;

        [global::ProtoBuf.ProtoMember(2, Name = @"deleted")]
        public bool Deleted
        {
            // Reads false when the field is unset, so a missing flag and an explicit false look
            // the same here; only ShouldSerializeDeleted tells them apart.
            get { return __pbn__deleted ?? false; }
            set { __pbn__deleted = value; }
        }

        public bool ShouldSerializeDeleted() => __pbn__deleted != null;

        public void ResetDeleted() => __pbn__deleted = null;

        /// <summary>
        /// Message-typed members have no presence flag: they stay null until assigned or decoded,
        /// and a null value writes nothing.
        /// </summary>
        private Cqg.Decimal __pbn__hedge_balance;

        [global::ProtoBuf.ProtoMember(3, Name = @"hedge_balance")]
        public Cqg.Decimal HedgeBalance
        {
            get { return __pbn__hedge_balance; }
            set { __pbn__hedge_balance = value; }
        }

        private Cqg.Decimal __pbn__pending_balance;

        [global::ProtoBuf.ProtoMember(4, Name = @"pending_balance")]
        public Cqg.Decimal PendingBalance
        {
            get { return __pbn__pending_balance; }
            set { __pbn__pending_balance = value; }
        }

        private string __pbn__contract_symbol;

        [global::ProtoBuf.ProtoMember(5, Name = @"contract_symbol")]
        [global::System.ComponentModel.DefaultValue("")]
        public string ContractSymbol
        {
            // Returns an empty string rather than null when unset, matching the DefaultValue
            // attribute.
            get { return __pbn__contract_symbol ?? string.Empty; }
            set { __pbn__contract_symbol = value; }
        }

        public bool ShouldSerializeContractSymbol() => __pbn__contract_symbol != null;

        public void ResetContractSymbol() => __pbn__contract_symbol = null;

        private Shared1.Text __pbn__units_name;

        [global::ProtoBuf.ProtoMember(6, Name = @"units_name")]
        public Shared1.Text UnitsName
        {
            get { return __pbn__units_name; }
            set { __pbn__units_name = value; }
        }

        /// <summary>
        /// Fields this class does not know are kept in __pbn__extensionData, which protobuf-net
        /// creates here only when createIfMissing is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
