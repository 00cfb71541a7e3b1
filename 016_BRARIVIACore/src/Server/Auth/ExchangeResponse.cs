/*
 * Describes an exchange as a protobuf-net message with a required id, codes, a name, a time-zone
 * string, a flag for converting trade times to local time, a repeated list of WorkingTimeResponse
 * entries and an optional first day of week. The list is created with the object and has no
 * setter, so protobuf-net fills the existing instance when reading, and callers add to it instead
 * of replacing it. FirstDayOfWeek uses a nullable backing field. Its presence is reported by
 * FirstDayOfWeekSpecified and checked through ShouldSerializeFirstDayOfWeek and
 * ResetFirstDayOfWeek. Unknown fields are retained in the extension object.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using ProtoBuf;
    
    
    [global::System.Serializable()]
    [ProtoContractAttribute(Name="ExchangeResponse")]
    public class ExchangeResponse : IExtensible
    {

        public ExchangeResponse() {
        }
        
        private long _Id;
        
        private string _Code;
        
        private string _ExchangeCode;
        
        private string _Name;
        
        private string _CountryCode;
        
        private string _TimeZone;
        
        private bool _ConvertTradeTimeToLocal;
        
        /// <summary>
        /// Never null and never reassigned; an empty list adds nothing to the message, and items
        /// are written in list order.
        /// </summary>
        private readonly List<WorkingTimeResponse> _WorkingTimes = new List<WorkingTimeResponse>();

        /// <summary>
        /// Null marks field 9 as absent; a stored 0 still counts as present and is written.
        /// </summary>
        private int? _FirstDayOfWeek;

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

        [ProtoMemberAttribute(2, IsRequired=true, Name="Code", DataFormat=DataFormat.Default)]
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

        [ProtoMemberAttribute(3, IsRequired=true, Name="ExchangeCode", DataFormat=DataFormat.Default)]
        public string ExchangeCode
        {
            get
            {
                return this._ExchangeCode;
            }
            set
            {
                this._ExchangeCode = value;
            }
        }

        [ProtoMemberAttribute(4, IsRequired=true, Name="Name", DataFormat=DataFormat.Default)]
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

        [ProtoMemberAttribute(5, IsRequired=true, Name="CountryCode", DataFormat=DataFormat.Default)]
        public string CountryCode
        {
            get
            {
                return this._CountryCode;
            }
            set
            {
                this._CountryCode = value;
            }
        }

        [ProtoMemberAttribute(6, IsRequired=true, Name="TimeZone", DataFormat=DataFormat.Default)]
        public string TimeZone
        {
            get
            {
                return this._TimeZone;
            }
            set
            {
                this._TimeZone = value;
            }
        }

        [ProtoMemberAttribute(7, IsRequired=true, Name="ConvertTradeTimeToLocal", DataFormat=DataFormat.Default)]
        public bool ConvertTradeTimeToLocal
        {
            get
            {
                return this._ConvertTradeTimeToLocal;
            }
            set
            {
                this._ConvertTradeTimeToLocal = value;
            }
        }
        
        /// <summary>
        /// Not marked required; it is written as a repeated field with one entry per list item.
        /// </summary>
        [ProtoMemberAttribute(8, Name="WorkingTimes", DataFormat=DataFormat.Default)]
        public List<WorkingTimeResponse> WorkingTimes
        {
            get
            {
                return this._WorkingTimes;
            }
        }

        [ProtoMemberAttribute(9, IsRequired=false, Name="FirstDayOfWeek", DataFormat=DataFormat.TwosComplement)]
        public int FirstDayOfWeek
        {
            get
            {
                // Reads as 0 when absent, so it can only be told apart from an explicit 0 through
                // FirstDayOfWeekSpecified.
                return this._FirstDayOfWeek ?? default;
            }
            set
            {
                this._FirstDayOfWeek = value;
            }
        }

        [XmlIgnoreAttribute()]
        [Browsable(false)]
        public bool FirstDayOfWeekSpecified
        {
            get
            {
                return this._FirstDayOfWeek != null;
            }
            set
            {
                // Changes state only when asked for the opposite of the current one. True on an
                // absent value stores 0, false on a present value stores null, and any other call
                // does nothing.
                if (value == (this._FirstDayOfWeek == null)) this._FirstDayOfWeek = value ? FirstDayOfWeek : (int?)null;
            }
        }

        /// <summary>
        /// protobuf-net finds this by name to decide whether field 9 is written, so renaming it
        /// breaks that link.
        /// </summary>
        private bool ShouldSerializeFirstDayOfWeek()
        {
            return FirstDayOfWeekSpecified;
        }

        /// <summary>
        /// Found by name and used to return the property to absent.
        /// </summary>
        private void ResetFirstDayOfWeek()
        {
            FirstDayOfWeekSpecified = false;
        }
        
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
