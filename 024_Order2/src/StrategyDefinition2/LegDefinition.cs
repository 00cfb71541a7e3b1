/*
 * Protobuf-net message describing one leg of a strategy: the contract and node it refers to,
 * quantity and price ratios, a price offset, a covering price and an option delta. The optional
 * doubles use nullable backing fields, with ShouldSerialize and Reset methods deciding whether
 * they are written.
 */
using ProtoBuf;
using System;
using Strategy2;
using StrategyDefinition2;

namespace StrategyDefinition2 {
	[ProtoContract()]
	public class LegDefinition : IExtensible {

		private IExtension extensionObject;

		private double? doubleQtyRatio;

		private double? priceRatio;

		private double? priceOffset;

		private double? coveringPrice;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// IsRequired makes protobuf-net write ContractId and NodeIndex even when they hold 0,
		/// which is what an unassigned instance holds.
		/// </summary>
		[ProtoMember(1, IsRequired = true, Name = "contract_id")]
		public uint ContractId { get; set; }

		[ProtoMember(2, IsRequired = true, Name = "node_index")]
		public uint NodeIndex { get; set; }

		[ProtoMember(3, Name = "double_qty_ratio")]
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

		/// <summary>
		/// Tag 8 is declared between tags 3 and 4. Only the tag numbers fix the wire layout, not
		/// the order of declaration, so no tag may be renumbered.
		/// </summary>
		[ProtoMember(8, Name = "qty_ratio")]
		public Cqg.Decimal QtyRatio { get; set; }

		[ProtoMember(4, Name = "price_ratio")]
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

		[ProtoMember(5, Name = "price_offset")]
		public double PriceOffset {
			get {
				return priceOffset ?? default;
			}
			set {
				priceOffset = value;
			}
		}

		public bool ShouldSerializePriceOffset() {
			return this.priceOffset != null;
		}

		/// <summary>
		/// Reset sets the nullable to null, so PriceOffset then reads 0 but is not written.
		/// Assigning 0 reads the same, yet the 0 is written.
		/// </summary>
		public void ResetPriceOffset() {
			this.priceOffset = default;
		}

		[ProtoMember(6, Name = "covering_price")]
		public double CoveringPrice {
			get {
				return coveringPrice ?? default;
			}
			set {
				coveringPrice = value;
			}
		}

		public bool ShouldSerializeCoveringPrice() {
			return this.coveringPrice != null;
		}

		public void ResetCoveringPrice() {
			this.coveringPrice = default;
		}

		[ProtoMember(7, Name = "option_delta")]
		public Cqg.Decimal OptionDelta { get; set; }
	}
}
