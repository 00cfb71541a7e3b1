/*
 * Describes one contract as a protobuf-net message with an id, an instrument id, a code, an
 * optional expiration and four double-valued trading parameters. Seven of the eight fields are
 * marked required, so protobuf-net writes them even when they hold zero. Only Expiration, field 4,
 * may be left out. Whether it is present is decided by the nullable backing field, reported by
 * ExpirationSpecified and checked through the ShouldSerializeExpiration and ResetExpiration name
 * conventions. Fields this class does not define are kept in the extension object.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using ProtoBuf;
    
    
    [global::System.Serializable()]
    [ProtoContractAttribute(Name="ContractResponse")]
    public class ContractResponse : IExtensible
    {
        
        private long _Id;
        
        private long _InstrumentId;
        
        private string _Code;
        
        /// <summary>
        /// Null means Expiration is absent on the wire; any stored value, including 0, means
        /// present.
        /// </summary>
        private long? _Expiration;
        
        private double _TickSize;
        
        private double _TickCost;
        
        private double _MinLot;
        
        private double _LotSize;
        
        private IExtension extensionObject;
        
        /// <summary>
        /// Field numbers 1 to 8 identify the values on the wire, so renumbering one breaks reading
        /// of messages written with the old number.
        /// </summary>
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
        
        [ProtoMemberAttribute(2, IsRequired=true, Name="InstrumentId", DataFormat=DataFormat.TwosComplement)]
        public long InstrumentId
        {
            get
            {
                return this._InstrumentId;
            }
            set
            {
                this._InstrumentId = value;
            }
        }
        
        [ProtoMemberAttribute(3, IsRequired=true, Name="Code", DataFormat=DataFormat.Default)]
        public string Code
        {
            get
            {
                return this._Code;
            }
            set
            {
                this._Code = value;
            }
        }

        [ProtoMemberAttribute(4, IsRequired=false, Name="Expiration", DataFormat=DataFormat.TwosComplement)]
        public long Expiration
        {
            get
            {
                // When absent the getter yields 0, so absent and zero can only be told apart
                // through ExpirationSpecified.
                return this._Expiration ?? default;
            }
            set
            {
                this._Expiration = value;
            }
        }

        [XmlIgnoreAttribute()]
        [Browsable(false)]
        public bool ExpirationSpecified
        {
            get
            {
                return this._Expiration != null;
            }
            set
            {
                // Acts only when the requested state differs from the current one. Setting true on
                // an absent value stores Expiration, which is 0 at that point, and setting false
                // on a present value clears it to null. After Expiration = 5, setting true changes
                // nothing.
                if (value == (this._Expiration == null)) this._Expiration = value ? Expiration : (long?)null;
            }
        }

        /// <summary>
        /// protobuf-net finds this by name, so renaming it or the property changes whether field 4
        /// is written.
        /// </summary>
        private bool ShouldSerializeExpiration()
        {
            return ExpirationSpecified;
        }

        private void ResetExpiration()
        {
            ExpirationSpecified = false;
        }

        [ProtoMemberAttribute(5, IsRequired=true, Name="TickSize", DataFormat=DataFormat.TwosComplement)]
        public double TickSize
        {
            get
            {
                return this._TickSize;
            }
            set
            {
                this._TickSize = value;
            }
        }
        
        [ProtoMemberAttribute(6, IsRequired=true, Name="TickCost", DataFormat=DataFormat.TwosComplement)]
        public double TickCost
        {
            get
            {
                return this._TickCost;
            }
            set
            {
                this._TickCost = value;
            }
        }
        
        [ProtoMemberAttribute(7, IsRequired=true, Name="MinLot", DataFormat=DataFormat.TwosComplement)]
        public double MinLot
        {
            get
            {
                return this._MinLot;
            }
            set
            {
                this._MinLot = value;
            }
        }
        
        [ProtoMemberAttribute(8, IsRequired=true, Name="LotSize", DataFormat=DataFormat.TwosComplement)]
        public double LotSize
        {
            get
            {
                return this._LotSize;
            }
            set
            {
                this._LotSize = value;
            }
        }
        
        /// <summary>
        /// Hands protobuf-net the store for unknown fields, creating it only when createIfMissing
        /// is true.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
