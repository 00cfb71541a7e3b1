/*
 * Protobuf-net message pairing an algo strategy's abbreviation (tag 1) with its definition text
 * (tag 2). Null backing fields mark absence: getters return an empty string when a field is unset,
 * ShouldSerialize methods keep unset fields off the wire, and Reset methods clear them back to
 * null.
 */
using ProtoBuf;

namespace StrategyDefinition2 {
	[ProtoContract()]
	public class AlgoStrategyDefinition : IExtensible {

		private IExtension extensionObject;

		private string abbreviation;

		private string definition;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing) {
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, Name = "abbreviation")]
		[System.ComponentModel.DefaultValue("")]
		public string Abbreviation {
			get {
				return abbreviation ?? string.Empty;
			}
			set {
				abbreviation = value;
			}
		}

		public bool ShouldSerializeAbbreviation() {
			return this.abbreviation != null;
		}

		public void ResetAbbreviation() {
			this.abbreviation = null;
		}

		[ProtoMember(2, Name = "definition")]
		[System.ComponentModel.DefaultValue("")]
		public string Definition {
			get {
				return definition ?? string.Empty;
			}
			set {
				definition = value;
			}
		}

		public bool ShouldSerializeDefinition() {
			return this.definition != null;
		}

		public void ResetDefinition() {
			this.definition = null;
		}
	}
}
