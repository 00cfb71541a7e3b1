/*
 * Defines two protobuf-net message contracts: one describing a tradable instrument and one
 * carrying a logon request. Each class keeps its values in private fields and exposes them through
 * properties tagged with wire field numbers. Required fields are always written, while the
 * optional ones (DefaultScale and Culture) are held as nullable fields. For those, a Specified
 * flag and a ShouldSerialize/Reset pair decide whether the field goes on the wire. Each class also
 * holds an extension object, so fields the contract does not declare are kept rather than dropped.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Text.RegularExpressions;
using ProtoBuf;

namespace BRARIVIA.Core.Server.Auth
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "InstrumentResponse")]
    public class InstrumentResponse : ProtoBuf.IExtensible
    {
        private long _Id;
        private long _Group;
        private long _ExchangeId;
        private string _Code;
        private string _Name;
        /// <summary>
        /// A new instance holds UsFutures here (enum value 0), not Unknown (-1), because the field
        /// starts at the enum's zero default.
        /// </summary>
        private InstrumentResponse.InstrumentTypes _Type;
        /// <summary>
        /// Nullable so that "never set" can be told apart from an explicit scale of 0.
        /// </summary>
        private int? _DefaultScale;
        private ProtoBuf.IExtension extensionObject;

        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "Id", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public long Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = "Group", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public long Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = "ExchangeId", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public long ExchangeId
        {
            get { return _ExchangeId; }
            set { _ExchangeId = value; }
        }

        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = "Code", DataFormat = ProtoBuf.DataFormat.Default)]
        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }

        [ProtoBuf.ProtoMember(5, IsRequired = true, Name = "Name", DataFormat = ProtoBuf.DataFormat.Default)]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        [ProtoBuf.ProtoMember(6, IsRequired = true, Name = "Type", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public InstrumentResponse.InstrumentTypes Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        [ProtoBuf.ProtoMember(7, IsRequired = false, Name = "DefaultScale", DataFormat = ProtoBuf.DataFormat.TwosComplement)]
        public int DefaultScale
        {
            // Returns 0 when unset, so callers must check DefaultScaleSpecified to know whether 0
            // came from the message or is just the fallback.
            get { return _DefaultScale ?? default(int); }
            set { _DefaultScale = value; }
        }

        [global::System.Xml.Serialization.XmlIgnore]
        [global::System.ComponentModel.Browsable(false)]
        public bool DefaultScaleSpecified
        {
            get { return _DefaultScale != null; }
            set
            {
                // Acts only when the requested state differs from the current one. Setting true on
                // an unset field stores the getter's fallback, so the field becomes an explicit 0
                // and is then serialized. Setting false clears it to null. Setting true on a field
                // that is already set leaves its value alone.
                if (value == (_DefaultScale == null))
                    _DefaultScale = value ? this.DefaultScale : (int?)null;
            }
        }

        /// <summary>
        /// protobuf-net finds these two methods by their name pattern. The return value decides
        /// whether field 7 is written, and Reset unsets the field.
        /// </summary>
        private bool ShouldSerializeDefaultScale() { return DefaultScaleSpecified; }
        private void ResetDefaultScale() { DefaultScaleSpecified = false; }

        /// <summary>
        /// Forwards to protobuf-net's helper, which creates the extension store on first use only
        /// when createIfMissing is true. It keeps that store in extensionObject for later calls.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        [global::ProtoBuf.ProtoContract(Name = @"InstrumentTypes")]
        public enum InstrumentTypes
        {
            [global::ProtoBuf.ProtoEnum(Name = @"Unknown", Value = -1)]
            Unknown = -1,
            [global::ProtoBuf.ProtoEnum(Name = @"UsFutures", Value = 0)]
            UsFutures = 0,
            [global::ProtoBuf.ProtoEnum(Name = @"UsStocks", Value = 1)]
            UsStocks = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"RusFutures", Value = 2)]
            RusFutures = 2,
            [global::ProtoBuf.ProtoEnum(Name = @"RusStocks", Value = 3)]
            RusStocks = 3,
            [global::ProtoBuf.ProtoEnum(Name = @"RusCurrency", Value = 4)]
            RusCurrency = 4,
            [global::ProtoBuf.ProtoEnum(Name = @"Forex", Value = 5)]
            Forex = 5,
            [global::ProtoBuf.ProtoEnum(Name = @"Crypto", Value = 6)]
            Crypto = 6,
        }
    }

    [System.Serializable]
    [ProtoBuf.ProtoContract(Name = "Logon")]
    public class Logon : ProtoBuf.IExtensible
    {
        /// <summary>
        /// Holds the wire fields that the Logon contract does not declare, so they can be written
        /// back out unchanged.
        /// </summary>
        private ProtoBuf.IExtension extensionObject;

        private string _Login;
        [ProtoBuf.ProtoMember(1, IsRequired = true, Name = "Login", DataFormat = ProtoBuf.DataFormat.Default)]
        public string Login
        {
            get { return _Login; }
            set { _Login = value; }
        }

        private string _Password;
        [ProtoBuf.ProtoMember(2, IsRequired = true, Name = "Password", DataFormat = ProtoBuf.DataFormat.Default)]
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        private bool _KickSession;
        [ProtoBuf.ProtoMember(3, IsRequired = true, Name = "KickSession", DataFormat = ProtoBuf.DataFormat.Default)]
        public bool KickSession
        {
            get { return _KickSession; }
            set { _KickSession = value; }
        }

        /// <summary>
        /// Required raw bytes sent as a length-prefixed protobuf field. Null is not replaced by an
        /// empty array here.
        /// </summary>
        private byte[] _UserKey;
        [ProtoBuf.ProtoMember(4, IsRequired = true, Name = "UserKey", DataFormat = ProtoBuf.DataFormat.Default)]
        public byte[] UserKey
        {
            get { return _UserKey; }
            set { _UserKey = value; }
        }

        private string _Culture;
        [ProtoBuf.ProtoMember(5, IsRequired = false, Name = "Culture", DataFormat = ProtoBuf.DataFormat.Default)]
        public string Culture
        {
            // Falls back to an empty string when unset, so reading Culture never yields null even
            // if the message lacked field 5.
            get { return _Culture ?? string.Empty; }
            set { _Culture = value; }
        }

        [global::System.Xml.Serialization.XmlIgnore]
        [global::System.ComponentModel.Browsable(false)]
        public bool CultureSpecified
        {
            get { return _Culture != null; }
            set
            {
                // Same toggle rule as DefaultScaleSpecified. Switching it on for an unset culture
                // stores an empty string, which is then serialized as an explicit empty field 5.
                if (value == (_Culture == null))
                    _Culture = value ? this.Culture : (string)null;
            }
        }

        /// <summary>
        /// Lets protobuf-net skip field 5 whenever _Culture is null.
        /// </summary>
        private bool ShouldSerializeCulture() { return CultureSpecified; }
        private void ResetCulture() { CultureSpecified = false; }

        /// <summary>
        /// Same lazy extension lookup as in InstrumentResponse, backed by this instance's own
        /// extensionObject.
        /// </summary>
        ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
