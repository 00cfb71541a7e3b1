/*
 * Defines a protobuf-net message that reports the outcome of a volume profile request. It carries
 * a required request id and numeric result code, a list of profile items, optional cumulative
 * statistics, and optional time, text, truncation and completion fields. The nested ResultCode
 * enum names the values carried in result_code, which is stored as a plain uint. Optional scalars
 * keep a nullable backing field so an explicit default can be told apart from an absent field, and
 * the paired ShouldSerialize and Reset methods are the protobuf-net hooks for that.
 */
using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

namespace Historical2
{
    [global::ProtoBuf.ProtoContract()]
    public class VolumeProfileReport : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Unknown fields met while deserializing are kept in extensionObject, so a message that is
        /// read and written again still carries them.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"request_id")]
        public uint RequestId { get; set; }
        
        /// <summary>
        /// Typed as uint rather than ResultCode, so codes outside the enum still deserialize; cast
        /// to ResultCode to compare, e.g. 104 is ResultCodeNotFound.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = true)]
        public uint result_code { get; set; }
        /// <summary>
        /// The list is created once and never replaced; deserialization appends items into it, and
        /// an empty list puts nothing on the wire.
        /// </summary>
        private readonly global::System.Collections.Generic.List<Historical2.VolumeProfileItem> _volume_profile_items = new global::System.Collections.Generic.List<Historical2.VolumeProfileItem>();
        [global::ProtoBuf.ProtoMember(3, Name=@"volume_profile_items")]
        public global::System.Collections.Generic.List<Historical2.VolumeProfileItem> VolumeProfileItems
        {
        get { return _volume_profile_items; }
        }
  
        private Historical2.VolumeProfileLastQuotesCumulativeStatistics _last_quotes_cumulative_statistics = null;
        /// <summary>
        /// Declared out of order but written as field 8, because the tag and not the position in
        /// the class identifies it; a null value is not written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, Name=@"last_quotes_cumulative_statistics")]
        public Historical2.VolumeProfileLastQuotesCumulativeStatistics LastQuotesCumulativeStatistics
        {
            get { return _last_quotes_cumulative_statistics; }
            set { _last_quotes_cumulative_statistics = value; }
        }
        
        private long? _up_to_utc_time;
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"up_to_utc_time")]
        public long UpToUtcTime
        {
            // An unset value reads as 0; use ShouldSerializeUpToUtcTime to tell absence from an
            // explicit 0.
            get { return _up_to_utc_time ?? default(long); }
            set { _up_to_utc_time = value; }
        }
        public bool ShouldSerializeUpToUtcTime() => _up_to_utc_time != null;
        /// <summary>
        /// The default for long? is null, so this clears the field rather than setting 0.
        /// </summary>
        public void ResetUpToUtcTime() => _up_to_utc_time = default;
        
        private string _text_message;
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"text_message")]
        [global::System.ComponentModel.DefaultValue("")]
        public string TextMessage
        {
            // Never returns null: an unset text reads as the empty string, while
            // ShouldSerializeTextMessage still reports it as absent.
            get { return _text_message ?? string.Empty; }
            set { _text_message = value; }
        }
        public bool ShouldSerializeTextMessage() => _text_message != null;
        public void ResetTextMessage() => _text_message = null;
        
        private bool? _truncated;
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"truncated")]
        public bool Truncated
        {
            get { return _truncated ?? default(bool); }
            set { _truncated = value; }
        }
        public bool ShouldSerializeTruncated() => _truncated != null;
        public void ResetTruncated() => _truncated = default;
        
        private bool? _is_report_complete;
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"is_report_complete")]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool IsReportComplete
        {
            // An absent field reads as true, so a report that never sets it counts as complete;
            // only an explicit false marks it otherwise, and that false is still written because
            // the backing field is non-null.
            get { return _is_report_complete ?? true; }
            set { _is_report_complete = value; }
        }
        public bool ShouldSerializeIsReportComplete() => _is_report_complete != null;
        public void ResetIsReportComplete() => _is_report_complete = null;
        [global::ProtoBuf.ProtoContract()]
        public enum ResultCode
        {
            
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_SUCCESS")]
            ResultCodeSuccess = 0,
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_DROPPED")]
            ResultCodeDropped = 2,
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_DISCONNECTED")]
            ResultCodeDisconnected = 4,
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_FAILURE")]
            ResultCodeFailure = 101,
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_ACCESS_DENIED")]
            ResultCodeAccessDenied = 103,
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_NOT_FOUND")]
            ResultCodeNotFound = 104,
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_OUTSIDE_ALLOWED_RANGE")]
            ResultCodeOutsideAllowedRange = 105,
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_ACTIVE_REQUESTS_LIMIT_VIOLATION")]
            ResultCodeActiveRequestsLimitViolation = 106,
            [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_NOT_SUPPORTED")]
            ResultCodeNotSupported = 110,
        }
    
    }
}
