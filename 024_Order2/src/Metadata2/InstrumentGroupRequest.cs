/*
 * Asks for the instruments of one group, identified by a string id sent as required field 1.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1050, CS0612, CS1591
namespace Metadata2{
	[global::ProtoBuf.ProtoContract()]
	public class InstrumentGroupRequest : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        /// <summary>
        /// There is no null fallback here: an unset id reads back as null rather than an empty
        /// string, unlike the optional strings in InstrumentGroupItem.
        /// </summary>
        private string instrumentGroupId;

        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "instrument_group_id")]
        public string InstrumentGroupId
        {
            get { return instrumentGroupId; }
            set { instrumentGroupId = value; }
        }
    }
}
#pragma warning restore CA1050, CS0612, CS1591
