/*
 * Declares protobuf-net message contracts in two namespaces: a request and result pair for setting
 * a rule, and shared messages for sign-on, entitlements, notification targets, named values and
 * order status codes. Each class maps its properties to numbered wire fields through ProtoMember
 * attributes. Each class also keeps fields it does not recognise in a lazily created extension
 * object, so they survive a read-then-write round trip. Nested enums list fixed numeric codes
 * inside the classes that declare them. The classes hold data only and make no calls to one
 * another.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;

namespace Rules1
{
    [ProtoContract()]
    public class SetRuleRequest : IExtensible
    {
      /// <summary>
      /// Holds wire fields that have no matching member; it stays null until GetExtensionObject is
      /// called with createIfMissing true, and its contents are written back out on serialization.
      /// </summary>
      private IExtension extensionObject;
      private RuleDefinition _rule_definition;
        /// <summary>
        /// The field number, not the Name, identifies this value on the wire, so renumbering breaks
        /// compatibility with existing senders and readers; IsRequired makes protobuf-net write it
        /// even when it holds a default value.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"rule_definition")]
        public RuleDefinition RuleDefinition
        {
            get { return this._rule_definition; }
            set { this._rule_definition = value; }
        }

        /// <summary>
        /// The explicit implementation keeps this off the public surface, and passing the field by
        /// ref lets the helper store a newly created extension so later calls reuse it.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    [ProtoContract()]
    public class SetRuleResult : IExtensible
    {
      /// <summary>
      /// With no declared fields, this message encodes to an empty payload unless unknown fields
      /// were retained in the extension object.
      /// </summary>
      private IExtension extensionObject;


      IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
        Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

}

namespace Shared1
{
    [ProtoContract()]
    public class ApplePushNotif : IExtensible
    {
      private IExtension extensionObject;
      private string _device_token;
      private string _app_id;
        [ProtoMember(1, IsRequired = true, Name = @"device_token")]
        public string DeviceToken
        {
            get { return this._device_token; }
            set { this._device_token = value; }
        }
        [ProtoMember(2, IsRequired = true, Name = @"app_id")]
        public string AppId
        {
            get { return this._app_id; }
            set { this._app_id = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    [ProtoContract()]
    public class EmailNotif : IExtensible
    {
      private IExtension extensionObject;
      /// <summary>
      /// Created once and exposed without a setter; protobuf-net appends each repeated recipients
      /// entry from the wire to this same instance, and an empty list writes nothing.
      /// </summary>
      private readonly List<string> _recipients = new List<string>();
        [ProtoMember(1, Name = @"recipients")]
        public List<string> Recipients
        {
            get { return this._recipients; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    [ProtoContract()]
    public class Entitlement : IExtensible
    {
      private IExtension extensionObject;
      private uint _entitlement_type;
      private string _entitlement_code;
        /// <summary>
        /// Typed as uint rather than the nested EntitlementType, so any number, including one not
        /// in the enum, round-trips unchanged; compare by casting, for example
        /// (uint)EntitlementType.News is 10.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public uint entitlement_type
        {
            get { return this._entitlement_type; }
            set { this._entitlement_type = value; }
        }
        [ProtoMember(2, IsRequired = true, Name = @"entitlement_code")]
        public string EntitlementCode
        {
            get { return this._entitlement_code; }
            set { this._entitlement_code = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
      /// <summary>
      /// The values are sparse (8, 10, 26, 49 to 51), so each number is a fixed wire code that must
      /// not be shifted; ProtoEnum Name only sets the schema spelling.
      /// </summary>
      [ProtoContract()]
        public enum EntitlementType
        {

            [ProtoEnum(Name = @"FEATURE")]
            Feature = 8,
            [ProtoEnum(Name = @"NEWS")]
            News = 10,
            [ProtoEnum(Name = @"DJNEWS")]
            Djnews = 26,
            [ProtoEnum(Name = @"MANAGE_SECURITY_METADATA")]
            ManageSecurityMetadata = 49,
            [ProtoEnum(Name = @"MANAGE_CONTRACT_METADATA")]
            ManageContractMetadata = 50,
            [ProtoEnum(Name = @"OTC_MANAGE_TAILS")]
            OtcManageTails = 51,
        }

    }


    [ProtoContract()]
    public class EntitlementReport : IExtensible
    {
      private IExtension extensionObject;
      /// <summary>
      /// Like Recipients, deserialized entitlement entries are appended to this existing list in
      /// wire order.
      /// </summary>
      private readonly List<Entitlement> _entitlements = new List<Entitlement>();
        [ProtoMember(1, Name = @"entitlement")]
        public List<Entitlement> Entitlements
        {
            get { return this._entitlements; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    [ProtoContract()]
    public class EntitlementRequest : IExtensible
    {
      /// <summary>
      /// Only the message type carries meaning here; it declares no fields of its own.
      /// </summary>
      private IExtension extensionObject;

      IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
        Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    [ProtoContract()]
    public class GooglePushNotif : IExtensible
    {
      private IExtension extensionObject;
      private string _registration_token;
      private string _sender_id;
        /// <summary>
        /// Both tokens are marked required, so a default value is still written rather than
        /// omitted.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"registration_token")]
        public string RegistrationToken
        {
            get { return this._registration_token; }
            set { this._registration_token = value; }
        }
        [ProtoMember(2, IsRequired = true, Name = @"sender_id")]
        public string SenderId
        {
            get { return this._sender_id; }
            set { this._sender_id = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    [ProtoContract()]
    public class NamedValue : IExtensible
    {
      private IExtension extensionObject;
      private string _name;
      private string _value;
      /// <summary>
      /// The nullable backing fields let NamedValue tell never set apart from set to the default:
      /// null means absent, and the getters substitute the default on read.
      /// </summary>
      private bool? _deleted;
        [ProtoMember(1, IsRequired = true, Name = @"name")]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        [DefaultValue("")]
        [ProtoMember(2, Name = @"value")]
        public string Value
        {
            get { return this._value ?? string.Empty; }
            set { this._value = value; }
        }
        /// <summary>
        /// protobuf-net calls this to decide whether to write field 2: an assigned value, even an
        /// empty string, is written, while an unset one is not, although the getter returns an
        /// empty string in both cases.
        /// </summary>
        public bool ShouldSerializeValue() { return null != this._value; }
        /// <summary>
        /// Puts Value back into the unset state, so it is skipped on the next write.
        /// </summary>
        public void ResetValue() { this._value = null; }
        [DefaultValue(default(bool))]
        [ProtoMember(3, Name = @"deleted")]
        public bool Deleted
        {
            get { return this._deleted ?? default(bool); }
            set { this._deleted = value; }
        }
        /// <summary>
        /// Example: Deleted = false stores false, so this returns true and false is written; a
        /// fresh instance also reads Deleted as false but writes no field 3.
        /// </summary>
        public bool ShouldSerializeDeleted() { return null != this._deleted; }
        public void ResetDeleted() { this._deleted = null; }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    [ProtoContract()]
    public class NotificationProperty : IExtensible
    {
      private IExtension extensionObject;
      private string _property_name;
      private string _property_value;
        /// <summary>
        /// Both name and value are required, so each property is written on every serialization.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"property_name")]
        public string PropertyName
        {
            get { return this._property_name; }
            set { this._property_name = value; }
        }
        [ProtoMember(2, IsRequired = true, Name = @"property_value")]
        public string PropertyValue
        {
            get { return this._property_value; }
            set { this._property_value = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    /// <summary>
    /// Declares no fields; the nested Status enum is its only content.
    /// </summary>
    [ProtoContract()]
    public class OrderStatus : IExtensible
    {
      private IExtension extensionObject;

      IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
        Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
      /// <summary>
      /// Values run from 1 to 17 with no zero member; each number is the wire code, so a new state
      /// needs a new number instead of renumbering existing ones.
      /// </summary>
      [ProtoContract()]
        public enum Status
        {

            [ProtoEnum(Name = @"IN_TRANSIT")]
            InTransit = 1,
            [ProtoEnum(Name = @"REJECTED")]
            Rejected = 2,
            [ProtoEnum(Name = @"WORKING")]
            Working = 3,
            [ProtoEnum(Name = @"EXPIRED")]
            Expired = 4,
            [ProtoEnum(Name = @"IN_CANCEL")]
            InCancel = 5,
            [ProtoEnum(Name = @"IN_MODIFY")]
            InModify = 6,
            [ProtoEnum(Name = @"CANCELLED")]
            Cancelled = 7,
            [ProtoEnum(Name = @"FILLED")]
            Filled = 8,
            [ProtoEnum(Name = @"SUSPENDED")]
            Suspended = 9,
            [ProtoEnum(Name = @"DISCONNECTED")]
            Disconnected = 10,
            [ProtoEnum(Name = @"ACTIVEAT")]
            Activeat = 11,
            [ProtoEnum(Name = @"APPROVE_REQUIRED")]
            ApproveRequired = 12,
            [ProtoEnum(Name = @"APPROVED_BY_EXCHANGE")]
            ApprovedByExchange = 13,
            [ProtoEnum(Name = @"APPROVE_REJECTED")]
            ApproveRejected = 14,
            [ProtoEnum(Name = @"MATCHED")]
            Matched = 15,
            [ProtoEnum(Name = @"PARTIALLY_MATCHED")]
            PartiallyMatched = 16,
            [ProtoEnum(Name = @"TRADE_BROKEN")]
            TradeBroken = 17,
        }

    }


    [ProtoContract()]
    public class SignOnRequest : IExtensible
    {
      private IExtension extensionObject;
      private string _access_key;
        [ProtoMember(1, IsRequired = true, Name = @"access_key")]
        public string AccessKey
        {
            get { return this._access_key; }
            set { this._access_key = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }


    [ProtoContract()]
    public class SignOnResult : IExtensible
    {
      private IExtension extensionObject;
      private uint _result_code;
      private Text _details;
        /// <summary>
        /// Success is 0, the default, so IsRequired is what keeps a successful result on the wire;
        /// compare against (uint)ResultCode.Success or (uint)ResultCode.Failure, which is 101.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public uint result_code
        {
            get { return this._result_code; }
            set { this._result_code = value; }
        }
        /// <summary>
        /// Not required, so it is written only when set.
        /// </summary>
        [ProtoMember(2, Name = @"details")]
        public Text Details
        {
            get { return this._details; }
            set { this._details = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
      [ProtoContract()]
        public enum ResultCode
        {

            [ProtoEnum(Name = @"SUCCESS")]
            Success = 0,
            [ProtoEnum(Name = @"FAILURE")]
            Failure = 101,
        }

    }


    [ProtoContract()]
    public class SmsNotif : IExtensible
    {
      private IExtension extensionObject;
      private string _phone_number;
        /// <summary>
        /// The phone number is the only field and is required, so it is written on every
        /// serialization.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"phone_number")]
        public string PhoneNumber
        {
            get { return this._phone_number; }
            set { this._phone_number = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing) =>
          Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

}
