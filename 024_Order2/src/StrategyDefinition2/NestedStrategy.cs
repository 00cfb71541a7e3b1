/*
 * Protobuf-net message embedding a whole StrategyDefinition as one part of another strategy,
 * together with an optional contract id and quantity and price ratios. Definition is marked
 * required. The other scalars use nullable backing fields, so ShouldSerialize methods send only
 * assigned values and Reset methods clear them.
 */
using ProtoBuf;
using System;
using Strategy2;
using StrategyDefinition2;

namespace StrategyDefinition2 {

	[ProtoContract()]
	public class NestedStrategy : IExtensible {

		private IExtension extensionObject;

		private uint? contractId;

		private double? doubleQtyRatio;

		private double? priceRatio;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, IsRequired = true, Name = "definition")]
		public StrategyDefinition Definition { get; set; }

		/// <summary>
		/// Tag 4 is declared ahead of tag 2, and wire identity comes from the tag numbers alone. An
		/// unset ContractId reads as 0, and only ShouldSerializeContractId tells it apart from an
		/// assigned 0.
		/// </summary>
		[ProtoMember(4, Name = "contract_id")]
		public uint ContractId {
			get {
				return contractId ?? default;
			}
			set {
				contractId = value;
			}
		}

		public bool ShouldSerializeContractId() {
			return this.contractId != null;
		}

		public void ResetContractId() {
			this.contractId = default;
		}

		[ProtoMember(2, Name = "double_qty_ratio")]
		[System.Obsolete]
		public double DoubleQtyRatio {
			get {
				return doubleQtyRatio ?? default;
			}
			set {
				doubleQtyRatio = value;
			}
		}

		public bool ShouldSerializeDoubleQtyRatio() {
			return this.doubleQtyRatio != null;
		}

		public void ResetDoubleQtyRatio() {
			this.doubleQtyRatio = default;
		}

		[ProtoMember(5, Name = "qty_ratio")]
		public Cqg.Decimal QtyRatio { get; set; }

		[ProtoMember(3, Name = "price_ratio")]
		public double PriceRatio {
			get {
				return priceRatio ?? default;
			}
			set {
				priceRatio = value;
			}
		}

		public bool ShouldSerializePriceRatio() {
			return this.priceRatio != null;
		}

		public void ResetPriceRatio() {
			this.priceRatio = default;
		}
	}
}
