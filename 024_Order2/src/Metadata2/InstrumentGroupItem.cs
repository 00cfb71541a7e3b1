/*
 * Describes one instrument in an instrument group. It mixes three required strings (id, name,
 * description) with optional fields: cfi_code, nested contract metadata, a deleted flag, last
 * trading date, maturity month-year, group name and two reserved values. Optional scalars and
 * strings use nullable backing fields with ShouldSerialize and Reset methods, so protobuf-net
 * writes only assigned values, while their getters fill in "", 0 or false. The wire layout comes
 * from the ProtoMember numbers, not from declaration order.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1050, CS0612, CS1591
namespace Metadata2{
	[global::ProtoBuf.ProtoContract()]
	public class InstrumentGroupItem : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
			global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		private string id;

        /// <summary>
        /// Required strings have no null fallback: an unset Id reads back as null, unlike the
        /// optional strings below, which return "".
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "id")]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        private string name;

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = "name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string description;

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = "description")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private string cfiCode;

        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = "cfi_code")]
        [global::System.ComponentModel.DefaultValue("")]
        public string CfiCode
        {
            get { return cfiCode ?? string.Empty; }
            set { cfiCode = value; }
        }

        public bool ShouldSerializeCfiCode() => cfiCode != null;
        public void ResetCfiCode() => cfiCode = null;

        private ContractMetadata contractMetadata;

        /// <summary>
        /// Field 6 is a nested message with no ShouldSerialize pair, so its presence follows the
        /// reference and null leaves it out.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = "contract_metadata")]
        public ContractMetadata ContractMetadata
        {
            get { return contractMetadata; }
            set { contractMetadata = value; }
        }

        /// <summary>
        /// Deleted reads false both when unset and when explicitly false; ShouldSerializeDeleted is
        /// the only way to tell which.
        /// </summary>
        private bool? deleted;

        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = "deleted")]
        public bool Deleted
        {
            get { return deleted ?? default; }
            set { deleted = value; }
        }

        public bool ShouldSerializeDeleted() => deleted != null;
        public void ResetDeleted() => deleted = null;

        private long? lastTradingDate;

        /// <summary>
        /// ZigZag keeps negative values as short as positive ones: -2 is written as 3 and 2 as 4,
        /// and an unset value reads as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = "last_trading_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public long LastTradingDate
        {
            get { return lastTradingDate ?? default; }
            set { lastTradingDate = value; }
        }

        public bool ShouldSerializeLastTradingDate() => lastTradingDate != null;
        public void ResetLastTradingDate() => lastTradingDate = null;

        private string maturityMonthYear;

        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = "maturity_month_year")]
        [global::System.ComponentModel.DefaultValue("")]
        public string MaturityMonthYear
        {
            get { return maturityMonthYear ?? string.Empty; }
            set { maturityMonthYear = value; }
        }

        public bool ShouldSerializeMaturityMonthYear() => maturityMonthYear != null;
        public void ResetMaturityMonthYear() => maturityMonthYear = null;

        private string instrumentGroupName;

        [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = "instrument_group_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string InstrumentGroupName
        {
            get { return instrumentGroupName ?? string.Empty; }
            set { instrumentGroupName = value; }
        }

        public bool ShouldSerializeInstrumentGroupName() => instrumentGroupName != null;
        public void ResetInstrumentGroupName() => instrumentGroupName = null;

        private bool? reserved1;

        /// <summary>
        /// Declared last but numbered 5, it fills the gap between fields 4 and 6. Moving this
        /// declaration would not change the wire layout, but renumbering it would break
        /// compatibility with existing data.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = "reserved1")]
        public bool Reserved1
        {
            get { return reserved1 ?? default; }
            set { reserved1 = value; }
        }
        public bool ShouldSerializeReserved1() => reserved1 != null;
        public void ResetReserved1() => reserved1 = null;

        private string reserved2;

        /// <summary>
        /// Field 11 follows the highest numbered field, and like the other optional strings it is
        /// written only when assigned.
        /// </summary>
        [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = "reserved2")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Reserved2
        {
            get { return reserved2 ?? string.Empty; }
            set { reserved2 = value; }
        }
        public bool ShouldSerializeReserved2() => reserved2 != null;
        public void ResetReserved2() => reserved2 = null;
    }

}
#pragma warning restore CA1050, CS0612, CS1591
