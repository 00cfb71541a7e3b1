/*
 * Represents a group as a protobuf-net message with a required id, parent id and name, plus an
 * optional integer Order. Order uses a nullable backing field whose presence is reported by
 * OrderSpecified and checked through the ShouldSerializeOrder and ResetOrder name conventions. An
 * unset Order is left out of the message, while an explicit 0 is written.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using ProtoBuf;
    
    
    /// <summary>
    /// Группа инструментов
    /// </summary>
    [global::System.Serializable()]
    [ProtoContractAttribute(Name="InstrumentGroupResponse")]
    public class InstrumentGroupResponse : IExtensible
    {
        
        private long _Id;
        
        private long _ParentId;
        
        private string _Name;
        
        /// <summary>
        /// Null means absent; the getter then returns 0.
        /// </summary>
        private int? _Order;
        
        private IExtension extensionObject;
        
        [ProtoMemberAttribute(1, IsRequired=true, Name="Id", DataFormat=DataFormat.TwosComplement)]
        public long Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                this._Id = value;
            }
        }
        
        [ProtoMemberAttribute(2, IsRequired=true, Name="ParentId", DataFormat=DataFormat.TwosComplement)]
        public long ParentId
        {
            get
            {
                return this._ParentId;
            }
            set
            {
                this._ParentId = value;
            }
        }
        
        [ProtoMemberAttribute(3, IsRequired=true, Name="Name", DataFormat=DataFormat.Default)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }
        
        [ProtoMemberAttribute(4, IsRequired=false, Name="Order", DataFormat=DataFormat.TwosComplement)]
        public int Order
        {
            get
            {
                return this._Order ?? default;
            }
            set
            {
                this._Order = value;
            }
        }

        [XmlIgnoreAttribute()]
        [Browsable(false)]
        public bool OrderSpecified
        {
            get
            {
                return this._Order != null;
            }
            set
            {
                // Acts only on a change of state. With Order unset, setting OrderSpecified to true
                // stores 0. With Order = 3, setting it to false clears it, and setting it to true
                // leaves it at 3.
                if (value == (this._Order == null)) this._Order = value ? Order : (int?)null;
            }
        }
        
        private bool ShouldSerializeOrder()
        {
            return OrderSpecified;
        }
        
        /// <summary>
        /// Makes Order absent again, so field 4 is skipped on the next write.
        /// </summary>
        private void ResetOrder()
        {
            OrderSpecified = false;
        }
        
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
