/*
 * Carries one reply to a time bar request as a protobuf-net message. The request id and status
 * code are written on every serialize. A list of bars follows, and optional fields cover the time
 * reached, completeness, truncation and text. Each optional scalar keeps a nullable backing field,
 * so the serializer can tell an unset value from one set to its default.
 */
using global::System;
using global::System.Collections;
using ProtoBuf;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Diagnostics;
using global::ProtoBuf.Meta;

#pragma warning disable CS1591, CS0612

namespace Historical2
{ 
    [ProtoContract()]
    public class TimeBarReport : IExtensible
    {
        /// <summary>
        /// Gives protobuf-net the store for fields whose tags this class does not declare, creating
        /// it on demand when createIfMissing is true, so those fields survive a read and rewrite.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        /// <summary>
        /// Required, so it is written even when zero; a message that lacks it reads as 0.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"request_id")]
        public uint RequestId
        {
            get { return __pbn__RequestId; }
            set { __pbn__RequestId = value; }
        }
        
        [ProtoMember(2, IsRequired = true, Name = @"status_code")]
        public uint StatusCode
        {
            get { return __pbn__StatusCode; }
            set { __pbn__StatusCode = value; }
        }

        /// <summary>
        /// The list is created up front and has no setter, so TimeBars is never null. Deserializing
        /// appends to this same list rather than replacing it, and an empty list puts nothing on
        /// the wire.
        /// </summary>
        private readonly global::System.Collections.Generic.List<TimeBar> _time_bars = new global::System.Collections.Generic.List<TimeBar>();
        [ProtoMember(3, Name = @"time_bars", DataFormat = DataFormat.Default)]
        public List<TimeBar> TimeBars
        {
            get { return _time_bars; }
        }

        [ProtoMember(4, IsRequired = false, Name = @"up_to_utc_time")]
        public long UpToUtcTime
        {
            // Unset reads as 0, so callers that must tell absent from 0 check
            // ShouldSerializeUpToUtcTime instead.
            get { return __pbn__UpToUtcTime ?? default(long); }
            set { __pbn__UpToUtcTime = value; }
        }
        /// <summary>
        /// protobuf-net calls this to decide whether tag 4 is written; ResetUpToUtcTime clears the
        /// field back to absent.
        /// </summary>
        public bool ShouldSerializeUpToUtcTime() => __pbn__UpToUtcTime != null;
        public void ResetUpToUtcTime() => __pbn__UpToUtcTime = null;

        [ProtoMember(5, IsRequired = false, Name = @"is_report_complete")]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool IsReportComplete
        {
            // Absent reads as true, matching the DefaultValue attribute. Only an explicit set,
            // even to true, makes the field serialize.
            get { return __pbn__IsReportComplete ?? true; }
            set { __pbn__IsReportComplete = value; }
        }
        public bool ShouldSerializeIsReportComplete() => __pbn__IsReportComplete != null;
        public void ResetIsReportComplete() => __pbn__IsReportComplete = null;

        [ProtoMember(6, IsRequired = false, Name = @"text_message")]
        [global::System.ComponentModel.DefaultValue("")]
        [global::System.Obsolete]
        public string TextMessage
        {
            // An unset message reads as an empty string rather than null.
            get { return __pbn__TextMessage ?? ""; }
            set { __pbn__TextMessage = value; }
        }
        public bool ShouldSerializeTextMessage() => __pbn__TextMessage != null;
        public void ResetTextMessage() => __pbn__TextMessage = null;

        [ProtoMember(7, IsRequired = false, Name = @"truncated")]
        public bool Truncated
        {
            // Unset reads as false, which only ShouldSerializeTruncated can tell apart from an
            // explicit false.
            get { return __pbn__Truncated ?? default(bool); }
            set { __pbn__Truncated = value; }
        }
        public bool ShouldSerializeTruncated() => __pbn__Truncated != null;
        public void ResetTruncated() => __pbn__Truncated = null;

        [ProtoMember(8, IsRequired = false, Name = @"details", DataFormat = DataFormat.Default)]
        public global::Shared1.Text Details
        {
            // There is no presence method here: a null reference is simply not written.
            get { return __pbn__Details; }
            set { __pbn__Details = value; }
        }
        /// <summary>
        /// Presence lives in these fields. Required ones are plain values and optional ones are
        /// nullable, with null meaning absent.
        /// </summary>
        private uint __pbn__RequestId;
        private uint __pbn__StatusCode;
        private long? __pbn__UpToUtcTime;
        private bool? __pbn__IsReportComplete;
        private string __pbn__TextMessage;
        private bool? __pbn__Truncated;
        private global::Shared1.Text __pbn__Details;
        private IExtension extensionObject;
    }
}

#pragma warning restore CS1591, CS0612
