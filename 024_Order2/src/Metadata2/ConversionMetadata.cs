/*
 * Holds two optional unsigned contract ids, one for a currency rate and one for a currency hedge,
 * as fields 1 and 2. Each uses a nullable backing field, so protobuf-net writes it only when
 * assigned, while the getter reports 0 when unset.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1029, CA1050, CS0675, CS1591
namespace Metadata2 {
	[global::ProtoBuf.ProtoContract()]
	public class ConversionMetadata : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
			global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		/// <summary>
		/// This uses plain varint encoding rather than ZigZag, since the value is unsigned. An id
		/// assigned 0 is written and an unset one is not, yet both read back as 0.
		/// </summary>
		private uint? currencyRateContractId;

        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = "currency_rate_contract_id")]
        public uint CurrencyRateContractId
        {
            get { return currencyRateContractId ?? default; }
            set { currencyRateContractId = value; }
        }

        public bool ShouldSerializeCurrencyRateContractId() => currencyRateContractId != null;
        public void ResetCurrencyRateContractId() => currencyRateContractId = null;

        private uint? currencyHedgeContractId;

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "currency_hedge_contract_id")]
        public uint CurrencyHedgeContractId
        {
            get { return currencyHedgeContractId ?? default; }
            set { currencyHedgeContractId = value; }
        }

        public bool ShouldSerializeCurrencyHedgeContractId() => currencyHedgeContractId != null;
        public void ResetCurrencyHedgeContractId() => currencyHedgeContractId = null;
    }
}
#pragma warning restore CA1029, CA1050, CS0675, CS1591
