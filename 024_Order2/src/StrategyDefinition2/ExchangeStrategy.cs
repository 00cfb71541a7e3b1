/*
 * Protobuf-net message with one optional string at tag 1. A null backing field marks it absent, so
 * the getter yields an empty string and the field is omitted until a value, even an empty one, is
 * assigned.
 */
using ProtoBuf;
using StrategyDefinition2;

namespace StrategyDefinition2 {
	[ProtoContract()]
	public class ExchangeStrategy : IExtensible {

		private IExtension extensionObject;

		private string requestedCqgType;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, Name = "requested_cqg_type")]
		[System.ComponentModel.DefaultValue("")]
		public string RequestedCqgType {
			get {
				return requestedCqgType ?? string.Empty;
			}
			set {
				requestedCqgType = value;
			}
		}

		public bool ShouldSerializeRequestedCqgType() {
			return this.requestedCqgType != null;
		}

		public void ResetRequestedCqgType() {
			this.requestedCqgType = null;
		}
	}
}
