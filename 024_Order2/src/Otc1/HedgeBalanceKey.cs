/*
 * Identifies a hedge balance by account id and contract id, the key carried by HedgeBalanceDetails
 * and used to target a HedgeBookDetailsSubscription.
 */
using ProtoBuf;

namespace Otc1
{
    [global::ProtoBuf.ProtoContract()]
    public class HedgeBalanceKey :
        global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        private int? __pbn__account_id;

        /// <summary>
        /// ZigZag encoding keeps negative ids short on the wire: -1 is written as 1 in one byte
        /// instead of a ten-byte varint.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name=@"account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int AccountId
        {
            // Reads 0 when unset; ShouldSerializeAccountId shows whether 0 was set explicitly or
            // never given.
            get { return __pbn__account_id ?? default(int); }
            set { __pbn__account_id = value; }
        }

        public bool ShouldSerializeAccountId() => __pbn__account_id != null;

        public void ResetAccountId() => __pbn__account_id = null;

        private uint? __pbn__contract_id;

        [global::ProtoBuf.ProtoMember(2, Name=@"contract_id")]
        public uint ContractId
        {
            get { return __pbn__contract_id ?? default(uint); }
            set { __pbn__contract_id = value; }
        }

        public bool ShouldSerializeContractId() => __pbn__contract_id != null;

        public void ResetContractId() => __pbn__contract_id = null;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
