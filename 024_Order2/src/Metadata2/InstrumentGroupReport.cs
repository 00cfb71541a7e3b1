/*
 * Returns the instruments of a group as repeated field 1, keeping unknown fields in the extension
 * buffer.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1002, CA1034, CA2227, CA1707, CA1819, CS1591
namespace Metadata2{
	[global::ProtoBuf.ProtoContract()]
	public class InstrumentGroupReport : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
			global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		/// <summary>
		/// Read-only and created up front, so callers add items rather than assign a list, and
		/// deserialization fills this same instance.
		/// </summary>
		private readonly global::System.Collections.Generic.List<InstrumentGroupItem> instruments = new global::System.Collections.Generic.List<InstrumentGroupItem>();

        [global::ProtoBuf.ProtoMember(1, Name = "instruments")]
        public global::System.Collections.Generic.List<InstrumentGroupItem> Instruments => this.instruments;
    }
}
#pragma warning restore CA1002, CA1034, CA2227, CA1707, CA1819, CS1591
