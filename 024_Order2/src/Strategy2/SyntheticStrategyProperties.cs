/*
 * Protobuf-net message holding a synthetic strategy's trading parameters, origin and root order
 * ids, and a node index. Each scalar keeps a nullable backing field, so presence is tracked apart
 * from value. Getters report an empty string or 0 when a field is unset. ShouldSerialize methods
 * let only assigned fields be written, and Reset methods return them to unset.
 */
using ProtoBuf;
using Strategy2;
using StrategyDefinition2;

namespace Strategy2 {
	[ProtoContract()]
	public class SyntheticStrategyProperties : IExtensible {

		private IExtension extensionObject;

		private string originOrderId;

		private string rootOrderId;

		private uint? nodeIndex;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, Name = "strategy_trading_parameters")]
		public StrategyTradingParameters StrategyTradingParameters { get; set; }

		[ProtoMember(2, Name = "origin_order_id")]
		[System.ComponentModel.DefaultValue("")]
		public string OriginOrderId {
			get {
				return originOrderId ?? string.Empty;
			}
			set {
				originOrderId = value;
			}
		}

		/// <summary>
		/// This returns true once any value is assigned, even an empty string, so an explicit empty
		/// id is still written to the wire.
		/// </summary>
		public bool ShouldSerializeOriginOrderId() {
			return this.originOrderId != null;
		}

		public void ResetOriginOrderId() {
			this.originOrderId = null;
		}

		[ProtoMember(3, Name = "root_order_id")]
		[System.ComponentModel.DefaultValue("")]
		public string RootOrderId {
			get {
				return rootOrderId ?? string.Empty;
			}
			set {
				rootOrderId = value;
			}
		}

		public bool ShouldSerializeRootOrderId() {
			return this.rootOrderId != null;
		}

		public void ResetRootOrderId() {
			this.rootOrderId = null;
		}

		[ProtoMember(4, Name = "node_index")]
		public uint NodeIndex {
			get {
				return nodeIndex ?? default;
			}
			set {
				nodeIndex = value;
			}
		}

		public bool ShouldSerializeNodeIndex() {
			return this.nodeIndex != null;
		}

		public void ResetNodeIndex() {
			this.nodeIndex = default;
		}
	}
}
