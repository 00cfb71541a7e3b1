/*
 * Defines the protobuf-net message contracts for an authentication exchange: a Request and a
 * Response, plus the RoleValue entries a Response can list. Each message carries a numeric type
 * tag and a RequestId in fields 1 and 2, followed by optional payload objects numbered from 10.
 * Unset payloads stay null and are left off the wire. Response also has an optional error string
 * and several repeated lists. Every class keeps an extension object so the serializer has
 * somewhere to store fields it does not recognise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;
using Utils.Common;

#pragma warning disable CS1591

namespace BRARIVIA.Core.Server.Auth
{
    /// <summary>
    /// Nothing in this class ties RequestType to a payload, so the sender must set whichever of the
    /// payload properties the chosen type needs.
    /// </summary>
    [ProtoContract(Name = @"Request")]
    [Serializable]
    public class Request : IExtensible
    {
        /// <summary>
        /// Only the numeric Value values go on the wire, so changing them breaks peers built
        /// against the current numbering. The gap between 2 and 10 keeps those numbers free.
        /// </summary>
        [ProtoContract(Name = @"RequestTypes")]
        public enum RequestTypes
        {
            [ProtoEnum(Name = @"LOGON", Value = 0)]
            LOGON = 0,
            [ProtoEnum(Name = @"LOGOUT", Value = 1)]
            LOGOUT = 1,
            [ProtoEnum(Name = @"HEARTBEAT", Value = 2)]
            HEARTBEAT = 2,
            [ProtoEnum(Name = @"GET_CQG_DEMO", Value = 10)]
            GET_CQG_DEMO = 10,
            [ProtoEnum(Name = @"MESSAGE_STATE", Value = 11)]
            MESSAGE_STATE = 11
        }

        private RequestTypes _RequestType;
        /// <summary>
        /// IsRequired makes the tag always serialized, even for LOGON, whose value 0 is the enum
        /// default and would otherwise be skipped.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"RequestType", DataFormat = DataFormat.TwosComplement)]
        public RequestTypes RequestType
        {
            get => _RequestType;
            set => _RequestType = value;
        }

        private long _RequestId;
        /// <summary>
        /// Response declares a RequestId at the same field number, which lets a reply carry the id
        /// of the request it answers.
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = @"RequestId", DataFormat = DataFormat.TwosComplement)]
        public long RequestId
        {
            get => _RequestId;
            set => _RequestId = value;
        }

        /// <summary>
        /// Null means the payload is absent, and DefaultValue(null) keeps it from being written.
        /// The same holds for each payload field from 10 to 14.
        /// </summary>
        private Logon _Logon = null;
        [DefaultValue(null)]
        [ProtoMember(10, IsRequired = false, Name = @"Logon", DataFormat = DataFormat.Default)]
        public Logon Logon
        {
            get => _Logon;
            set => _Logon = value;
        }

        private Logout _Logout = null;
        [DefaultValue(null)]
        [ProtoMember(11, IsRequired = false, Name = @"Logout", DataFormat = DataFormat.Default)]
        public Logout Logout
        {
            get => _Logout;
            set => _Logout = value;
        }

        private Heartbeat _Heartbeat = null;
        [DefaultValue(null)]
        [ProtoMember(12, IsRequired = false, Name = @"Heartbeat", DataFormat = DataFormat.Default)]
        public Heartbeat Heartbeat
        {
            get => _Heartbeat;
            set => _Heartbeat = value;
        }

        private CqgDemoRequest _CqgDemo = null;
        [DefaultValue(null)]
        [ProtoMember(13, IsRequired = false, Name = @"CqgDemo", DataFormat = DataFormat.Default)]
        public CqgDemoRequest CqgDemo
        {
            get => _CqgDemo;
            set => _CqgDemo = value;
        }

        private SystemMessageStateValue _MessageState = null;
        [DefaultValue(null)]
        [ProtoMember(14, IsRequired = false, Name = @"MessageState", DataFormat = DataFormat.Default)]
        public SystemMessageStateValue MessageState
        {
            get => _MessageState;
            set => _MessageState = value;
        }

        /// <summary>
        /// The serializer keeps unrecognised fields from a peer here, so they can survive a
        /// deserialize and re-serialize round trip.
        /// </summary>
        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
        
        public override string ToString()
        {
            return this.ReflectionToString();
        }
    }

    [ProtoContract(Name = @"Response")]
    [Serializable]
    public class Response : IExtensible
    {

        /// <summary>
        /// This numbering is separate from Request.RequestTypes; for example CQG_DEMO is 5 here but
        /// GET_CQG_DEMO is 10 there, so values must never be cast from one enum to the other.
        /// </summary>
        [ProtoContract(Name = @"ResponseTypes")]
        public enum ResponseTypes
        {
            [ProtoEnum(Name = @"LOGON", Value = 0)]
            LOGON = 0,
            [ProtoEnum(Name = @"LOGOUT", Value = 1)]
            LOGOUT = 1,
            [ProtoEnum(Name = @"HEARTBEAT", Value = 2)]
            HEARTBEAT = 2,
            [ProtoEnum(Name = @"SERVER_DESCRIPTION", Value = 3)]
            SERVER_DESCRIPTION = 3,
            [ProtoEnum(Name = @"MESSAGE", Value = 4)]
            MESSAGE = 4,
            [ProtoEnum(Name = @"CQG_DEMO", Value = 5)]
            CQG_DEMO = 5,
            [ProtoEnum(Name = @"EXCHANGES", Value = 6)]
            EXCHANGES = 6,
            [ProtoEnum(Name = @"INSTRUMENT_GROUPS", Value = 7)]
            INSTRUMENT_GROUPS = 7,
            [ProtoEnum(Name = @"INSTRUMENTS", Value = 8)]
            INSTRUMENTS = 8,
            [ProtoEnum(Name = @"CONTRACTS", Value = 9)]
            CONTRACTS = 9,
            [ProtoEnum(Name = @"CURRENT_CONTRACTS", Value = 10)]
            CURRENT_CONTRACTS = 10,
            [ProtoEnum(Name = @"ROLES", Value = 11)]
            ROLES = 11
        }

        private ResponseTypes _ResponseType;
        [ProtoMember(1, IsRequired = true, Name = @"ResponseType", DataFormat = DataFormat.TwosComplement)]
        public ResponseTypes ResponseType
        {
            get => _ResponseType;
            set => _ResponseType = value;
        }

        private long _RequestId;
        /// <summary>
        /// Both fields 1 and 2 are required, so every Response carries them even when they are
        /// zero.
        /// </summary>
        [ProtoMember(2, IsRequired = true, Name = @"RequestId", DataFormat = DataFormat.TwosComplement)]
        public long RequestId
        {
            get => _RequestId;
            set => _RequestId = value;
        }

        private string _Error;
        [ProtoMember(3, IsRequired = false, Name = @"Error", DataFormat = DataFormat.Default)]
        public string Error
        {
            // Reading Error returns an empty string when nothing was set, so use ErrorSpecified to
            // tell an absent error from an empty one.
            get => _Error ?? string.Empty;
            set => _Error = value;
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool ErrorSpecified
        {
            get => _Error != null;
            // The setter only acts on a real state change. Setting true while unset stores the
            // empty string, and setting false while set clears the value to null; any other call
            // does nothing.
            set
            {
                if (value == (this._Error == null))
                    this._Error = value ? Error : null;
            }
        }

        /// <summary>
        /// protobuf-net finds ShouldSerializeError and ResetError by their names, so they are used
        /// even though no code here calls them. The first keeps an unset error off the wire, and
        /// the second clears it.
        /// </summary>
        private bool ShouldSerializeError()
        {
            return ErrorSpecified;
        }

        private void ResetError()
        {
            ErrorSpecified = false;
        }

        private LogonResponse _Logon = null;
        [DefaultValue(null)]
        [ProtoMember(10, IsRequired = false, Name = @"Logon", DataFormat = DataFormat.Default)]
        public LogonResponse Logon
        {
            get => _Logon;
            set => _Logon = value;
        }

        private LogoutResponse _Logout = null;
        [DefaultValue(null)]
        [ProtoMember(11, IsRequired = false, Name = @"Logout", DataFormat = DataFormat.Default)]
        public LogoutResponse Logout
        {
            get => _Logout;
            set => _Logout = value;
        }

        private Heartbeat _Heartbeat = null;
        [DefaultValue(null)]
        [ProtoMember(12, IsRequired = false, Name = @"Heartbeat", DataFormat = DataFormat.Default)]
        public Heartbeat Heartbeat
        {
            get => _Heartbeat;
            set => _Heartbeat = value;
        }

        private SystemMessageValue _SystemMessage = null;
        [DefaultValue(null)]
        [ProtoMember(13, IsRequired = false, Name = @"SystemMessage", DataFormat = DataFormat.Default)]
        public SystemMessageValue SystemMessage
        {
            get => _SystemMessage;
            set => _SystemMessage = value;
        }

        private CqgDemoResponse _CqgDemo = null;
        [DefaultValue(null)]
        [ProtoMember(14, IsRequired = false, Name = @"CqgDemo", DataFormat = DataFormat.Default)]
        public CqgDemoResponse CqgDemo
        {
            get => _CqgDemo;
            set => _CqgDemo = value;
        }

        /// <summary>
        /// Each repeated list is readonly and created up front, so it is never null.
        /// Deserialization appends to the existing list, and an empty list writes nothing.
        /// </summary>
        private readonly List<ServerResponse> _Servers = new List<ServerResponse>();
        [ProtoMember(15, Name = @"Servers", DataFormat = DataFormat.Default)]
        public List<ServerResponse> Servers => _Servers;

        private readonly List<ExchangeResponse> _Exchanges = new List<ExchangeResponse>();
        [ProtoMember(16, Name = @"Exchanges", DataFormat = DataFormat.Default)]
        public List<ExchangeResponse> Exchanges => _Exchanges;

        private readonly List<InstrumentGroupResponse> _InstrumentGroups = new List<InstrumentGroupResponse>();
        [ProtoMember(17, Name = @"InstrumentGroups", DataFormat = DataFormat.Default)]
        public List<InstrumentGroupResponse> InstrumentGroups => _InstrumentGroups;

        private readonly List<InstrumentResponse> _Instruments = new List<InstrumentResponse>();
        [ProtoMember(18, Name = @"Instruments", DataFormat = DataFormat.Default)]
        public List<InstrumentResponse> Instruments => _Instruments;

        private readonly List<ContractResponse> _Contracts = new List<ContractResponse>();
        [ProtoMember(19, Name = @"Contracts", DataFormat = DataFormat.Default)]
        public List<ContractResponse> Contracts => _Contracts;

        private readonly List<CurrentContractResponse> _CurrentContracts = new List<CurrentContractResponse>();
        [ProtoMember(20, Name = @"CurrentContracts", DataFormat = DataFormat.Default)]
        public List<CurrentContractResponse> CurrentContracts => _CurrentContracts;

        /// <summary>
        /// Roles is populated the same way as the other lists; each entry is a RoleValue defined
        /// below.
        /// </summary>
        private readonly List<RoleValue> _Roles = new List<RoleValue>();
        [ProtoMember(21, Name = @"Roles", DataFormat = DataFormat.Default)]
        public List<RoleValue> Roles => _Roles;

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        public override string ToString()
        {
            return this.ReflectionToString();
        }
    }

    /// <summary>
    /// Holds one role: a name, a login flag, an expiration value, a list of features, and an
    /// optional service-role flag.
    /// </summary>
    [ProtoContract(Name = @"RoleValue")]
    [Serializable]
    public class RoleValue : IExtensible
    {
        private string _Name;
        /// <summary>
        /// Name, AllowLogin and Expiration are all required, so each is written even when it holds
        /// its default value, such as an empty-state false or zero.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"Name", DataFormat = DataFormat.Default)]
        public string Name
        {
            get => _Name;
            set => _Name = value;
        }

        private bool _AllowLogin;
        [ProtoMember(2, IsRequired = true, Name = @"AllowLogin", DataFormat = DataFormat.Default)]
        public bool AllowLogin
        {
            get => _AllowLogin;
            set => _AllowLogin = value;
        }

        private long _Expiration;
        /// <summary>
        /// With TwosComplement this is a plain varint, so a negative value takes ten bytes on the
        /// wire.
        /// </summary>
        [ProtoMember(3, IsRequired = true, Name = @"Expiration", DataFormat = DataFormat.TwosComplement)]
        public long Expiration
        {
            get => _Expiration;
            set => _Expiration = value;
        }

        /// <summary>
        /// Like the Response lists, Features is never null and only gains entries during
        /// deserialization.
        /// </summary>
        private readonly List<FeatureValue> _Features = new List<FeatureValue>();
        [ProtoMember(4, Name = @"Features", DataFormat = DataFormat.Default)]
        public List<FeatureValue> Features => _Features;

        /// <summary>
        /// The nullable backing field tells a missing flag apart from an explicit false, while the
        /// getter folds the missing case into false.
        /// </summary>
        private bool? _IsServiceRole;
        [ProtoMember(5, IsRequired = false, Name = @"IsServiceRole", DataFormat = DataFormat.Default)]
        public bool IsServiceRole
        {
            get => _IsServiceRole ?? default(bool);
            set => _IsServiceRole = value;
        }

        [XmlIgnore]
        [Browsable(false)]
        public bool IsServiceRoleSpecified
        {
            get => _IsServiceRole != null;
            // Works like ErrorSpecified. Setting true while unset stores false explicitly, so the
            // field is then written. Setting false while set drops the value back to null.
            set
            {
                if (value == (this._IsServiceRole == null))
                    this._IsServiceRole = value ? IsServiceRole : (bool?) null;
            }
        }

        /// <summary>
        /// Found by name by protobuf-net, so a missing IsServiceRole is never serialized. Reset
        /// returns the field to null.
        /// </summary>
        private bool ShouldSerializeIsServiceRole()
        {
            return IsServiceRoleSpecified;
        }

        private void ResetIsServiceRole()
        {
            IsServiceRoleSpecified = false;
        }

        private IExtension extensionObject;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
#pragma warning restore CS1591
