/*
 * Protobuf-net message describing which orders of an account to select. Only AccountId is
 * required. Every other field sits in a nullable backing field, so an unset field is left off the
 * wire through its ShouldSerialize method, while its getter still returns a fallback value. Reset
 * methods return a field to the unset state. Fields that the contract does not declare go to the
 * extension store.
 */
#pragma warning disable CS1591, CS0612, CS3021, IDE1006, CS8981
namespace Order2
{

    [global::ProtoBuf.ProtoContract()]
    public class AccountOrderFilter : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Created lazily by Extensible.GetExtensionObject when createIfMissing is true.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// ZigZag encoding keeps negative ids compact on the wire. Because the field is required,
        /// it is written even when its value is 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name = @"account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = true)]
        public int AccountId { get; set; }

        [global::ProtoBuf.ProtoMember(2, Name = @"mine")]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool Mine
        {
            // An unset field reads as true, matching the DefaultValue attribute. Explicitly
            // assigning true or false still marks the field for serialization.
            get => __pbn__Mine ?? true;
            set => __pbn__Mine = value;
        }
        public bool ShouldSerializeMine()
        {
            // Tells protobuf-net whether to write the field. It returns true after any assignment,
            // including an assignment of the default value.
            return __pbn__Mine != null;
        }
        public void ResetMine()
        {
            __pbn__Mine = null;
        }

        [global::ProtoBuf.ProtoMember(3, Name = @"suspended")]
        [global::System.ComponentModel.DefaultValue(false)]
        public bool Suspended
        {
            get => __pbn__Suspended ?? default;
            set => __pbn__Suspended = value;
        }
        public bool ShouldSerializeSuspended()
        {
            return __pbn__Suspended != null;
        }
        public void ResetSuspended()
        {
            __pbn__Suspended = null;
        }

        /// <summary>
        /// An unset field reads as 0, the same as an explicit 0, so only ShouldSerializeSide tells
        /// the two apart.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, Name = @"side")]
        public uint Side
        {
            get => __pbn__Side ?? default;
            set => __pbn__Side = value;
        }
        public bool ShouldSerializeSide()
        {
            return __pbn__Side != null;
        }
        public void ResetSide()
        {
            __pbn__Side = null;
        }

        [global::ProtoBuf.ProtoMember(5, Name = @"contract_id")]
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

        [global::ProtoBuf.ProtoMember(6, Name = @"current_day_only")]
        [global::System.ComponentModel.DefaultValue(false)]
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
        /// A null value means the field was never assigned or has been reset.
        /// </summary>
        private bool? __pbn__Mine;
        private bool? __pbn__Suspended;
        private uint? __pbn__Side;
        private uint? __pbn__ContractId;
        private bool? __pbn__CurrentDayOnly;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

}

#pragma warning restore CS1591, CS0612, CS3021, IDE1006, CS8981
