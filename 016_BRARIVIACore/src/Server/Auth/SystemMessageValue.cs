/*
 * Defines a protobuf-net message for a system message. Its first five fields (type, time, author,
 * header, message) are required. Seven optional fields follow, each kept in a nullable backing
 * field and paired with an XSpecified property and ShouldSerializeX/ResetX methods. Through that
 * pattern, protobuf-net writes an optional field only when it has been set, while getters still
 * return a plain default such as 0, false or an empty string. Unknown wire fields are kept in the
 * extension object for round-tripping.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;
namespace BRARIVIA.Core.Server.Auth
{
    [ProtoContract(Name = "SystemMessageValue")]
    [Serializable]
    public class SystemMessageValue : ProtoBuf.IExtensible
    {
        /// <summary>
        /// Info is 0, so a new instance's Type is Info before anything is assigned.
        /// </summary>
        [ProtoContract(Name = @"SystemMessageTypes")]
        public enum SystemMessageTypes
        {
            [ProtoEnum(Name = @"Info", Value = 0)]
            Info = 0,
            
            [ProtoEnum(Name = @"Warning", Value = 1)]
            Warning = 1,
            
            [ProtoEnum(Name = @"InfoModal", Value = 2)]
            InfoModal = 2,
        }
        
        private SystemMessageValue.SystemMessageTypes _Type;
        private long _Time;
        private string _Author;
        private string _Header;
        private string _Message;
        /// <summary>
        /// A null in any of these nullable backing fields means "not specified". That state is what
        /// the XSpecified properties report and what ShouldSerializeX uses to skip the field.
        /// </summary>
        private long? _Id;
        private string _Url;
        private string _UrlDescription;
        private bool? _AddApiKeyToUrl;
        private bool? _AddLocalizationToUrl;
        private bool? _SendToAmplitude;
        private string _PromotionId;
        private IExtension extensionObject;
        
        /// <summary>
        /// Required fields are written even when they hold default values.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public SystemMessageValue.SystemMessageTypes Type
        {
            get => _Type;
            set => _Type = value;
        }

        /// <summary>
        /// TwosComplement encodes this long as a plain varint. A negative value therefore takes the
        /// full ten bytes on the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"Time", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long Time
        {
            get => _Time;
            set => _Time = value;
        }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"Author", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string Author
        {
            get => _Author;
            set => _Author = value;
        }

        [global::ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"Header", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string Header
        {
            get => _Header;
            set => _Header = value;
        }

        [global::ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"Message", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string Message
        {
            get => _Message;
            set => _Message = value;
        }

        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"Id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public long Id
        {
            // Returns 0 when the Id is unset, so a zero here does not prove an Id of 0 was sent.
            get => _Id ?? default;
            set => _Id = value;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has value.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool IdSpecified
        {
            get => _Id != null;
            set
            {
                // Changes state only on a real transition. Setting true while unset stores 0 (the
                // getter default), and setting false while set clears the value to null.
                if(value == (_Id == null))
                    _Id = value ? Id : (long? )null;
            }
        }

        /// <summary>
        /// protobuf-net consults ShouldSerializeX before writing. ResetX clears the field through
        /// the same Specified setter.
        /// </summary>
        private bool ShouldSerializeId() => IdSpecified;
        private void ResetId() => IdSpecified = false;

        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"Url", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string Url
        {
            // Reads as an empty string when unset, so an empty result alone cannot distinguish
            // "unset" from "sent empty".
            get => _Url ?? string.Empty;
            // Assigning null clears the field and makes UrlSpecified false. Any other string,
            // including empty, marks it specified.
            set => _Url = value;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has value.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool UrlSpecified
        {
            get => _Url != null;
            set
            {
                // Setting true while null stores string.Empty, because the getter returns that for
                // a null field.
                if(value == (_Url == null))
                    _Url = value ? Url : (string )null;
            }
        }

        private bool ShouldSerializeUrl() => UrlSpecified;
        private void ResetUrl() => UrlSpecified = false;

        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"UrlDescription", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string UrlDescription
        {
            // Follows the same null-means-unset rule as Url, with an empty string on read.
            get => _UrlDescription ?? string.Empty;
            set => _UrlDescription = value;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has value.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool UrlDescriptionSpecified
        {
            get => _UrlDescription != null;
            set
            {
                if(value == (_UrlDescription == null))
                    _UrlDescription = value ? UrlDescription : (string )null;
            }
        }

        private bool ShouldSerializeUrlDescription() => UrlDescriptionSpecified;
        private void ResetUrlDescription() => UrlDescriptionSpecified = false;

        [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"AddApiKeyToUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public bool AddApiKeyToUrl
        {
            // Reads false when unset. Check AddApiKeyToUrlSpecified to see whether false was
            // actually sent.
            get => _AddApiKeyToUrl ?? default;
            // Assigning false still marks the field specified, so it is written out.
            set => _AddApiKeyToUrl = value;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has value.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool AddApiKeyToUrlSpecified
        {
            get => _AddApiKeyToUrl != null;
            set
            {
                if(value == (_AddApiKeyToUrl == null))
                    _AddApiKeyToUrl = value ? AddApiKeyToUrl : (bool? )null;
            }
        }

        private bool ShouldSerializeAddApiKeyToUrl() => AddApiKeyToUrlSpecified;
        private void ResetAddApiKeyToUrl() => AddApiKeyToUrlSpecified = false;

        [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"AddLocalizationToUrl", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public bool AddLocalizationToUrl
        {
            // Reads false when unset and becomes specified on any assignment, as AddApiKeyToUrl
            // does.
            get => _AddLocalizationToUrl ?? default;
            set => _AddLocalizationToUrl = value;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has value.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool AddLocalizationToUrlSpecified
        {
            get => _AddLocalizationToUrl != null;
            set
            {
                if(value == (_AddLocalizationToUrl == null))
                    _AddLocalizationToUrl = value ? AddLocalizationToUrl : (bool? )null;
            }
        }

        private bool ShouldSerializeAddLocalizationToUrl() => AddLocalizationToUrlSpecified;
        private void ResetAddLocalizationToUrl() => AddLocalizationToUrlSpecified = false;

        [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"SendToAmplitude", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public bool SendToAmplitude
        {
            // Reads false when unset. Any assignment, including false, marks it specified.
            get => _SendToAmplitude ?? default;
            set => _SendToAmplitude = value;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has value.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool SendToAmplitudeSpecified
        {
            get => _SendToAmplitude != null;
            set
            {
                if(value == (_SendToAmplitude == null))
                    _SendToAmplitude = value ? SendToAmplitude : (bool? )null;
            }
        }

        private bool ShouldSerializeSendToAmplitude() => SendToAmplitudeSpecified;
        private void ResetSendToAmplitude() => SendToAmplitudeSpecified = false;

        [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"PromotionId", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public string PromotionId
        {
            // Reads as an empty string when unset. Assigning null clears it again.
            get => _PromotionId ?? string.Empty;
            set => _PromotionId = value;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has value.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool PromotionIdSpecified
        {
            get => _PromotionId != null;
            set
            {
                if(value == (_PromotionId == null))
                    _PromotionId = value ? PromotionId : (string )null;
            }
        }

        private bool ShouldSerializePromotionId() => PromotionIdSpecified;
        private void ResetPromotionId() => PromotionIdSpecified = false;

        /// <summary>
        /// Holds wire fields with no matching member, created only when createIfMissing is true.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
