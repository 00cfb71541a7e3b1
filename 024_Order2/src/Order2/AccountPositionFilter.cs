/*
 * Protobuf-net message selecting the positions of one account, optionally narrowed by contract,
 * side flag and current day. AccountId is required. The other fields use nullable backing fields,
 * so only assigned fields are serialized, while their getters fall back to 0 or false.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006, CS8981
namespace Order2
{

    [global::ProtoBuf.ProtoContract()]
    public class AccountPositionFilter : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Required and ZigZag-encoded, as in AccountOrderFilter.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name = @"account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = true)]
        public int AccountId { get; set; }

        [global::ProtoBuf.ProtoMember(2, Name = @"contract_id")]
        public uint ContractId
        {
            get => __pbn__ContractId ?? default;
            set => __pbn__ContractId = value;
        }
        public bool ShouldSerializeContractId()
        {
            return __pbn__ContractId != null;
        }
        public void ResetContractId()
        {
            __pbn__ContractId = null;
        }

        [global::ProtoBuf.ProtoMember(3, Name = @"is_short")]
        public bool IsShort
        {
            // An unset field reads as false, the same as an explicit false; ShouldSerializeIsShort
            // tells the two apart.
            get => __pbn__IsShort ?? default;
            set => __pbn__IsShort = value;
        }
        public bool ShouldSerializeIsShort()
        {
            return __pbn__IsShort != null;
        }
        public void ResetIsShort()
        {
            // After a reset the field is omitted on the next serialization.
            __pbn__IsShort = null;
        }

        [global::ProtoBuf.ProtoMember(4, Name = @"current_day_only")]
        public bool CurrentDayOnly
        {
            get => __pbn__CurrentDayOnly ?? default;
            set => __pbn__CurrentDayOnly = value;
        }
        public bool ShouldSerializeCurrentDayOnly()
        {
            return __pbn__CurrentDayOnly != null;
        }
        public void ResetCurrentDayOnly()
        {
            __pbn__CurrentDayOnly = null;
        }

        /// <summary>
        /// A null value means the matching field is unset.
        /// </summary>
        private uint? __pbn__ContractId;
        private bool? __pbn__IsShort;
        private bool? __pbn__CurrentDayOnly;

        /// <summary>
        /// Stores fields that the contract does not declare, creating the store on demand.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006, CS8981
