/*
 * Defines protobuf-net message contracts for asking for time-and-sales history on a contract and
 * getting it back. A TimeAndSalesRequest carries a request id, a request type and a
 * TimeAndSalesParameters block. A TimeAndSalesReport answers under the same request id with
 * quotes, corrections, a result code and completion flags. Optional scalars sit in nullable
 * backing fields, and each ShouldSerializeX/ResetX pair lets the serializer write a field only
 * after it was set. Getters fall back to a default when the field is unset. The level, result_code
 * and request_type fields are plain uint, and callers compare them against the nested enums'
 * numbers.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.ComponentModel;

namespace Historical2
{
    /// <summary>
    /// Describes what to fetch: which contract, at what level of detail, over which time window,
    /// and with which optional extras. Fields 1 to 3 are required and are written even when they
    /// hold zero.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute]
    public class TimeAndSalesParameters : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// The level property stores the raw number, so use a cast to set it, for example
        /// (uint)Level.LevelTradesBbaVolumes gives 3. No member has the value 2.
        /// </summary>
        [global::ProtoBuf.ProtoContractAttribute()]
        public enum Level { [global::ProtoBuf.ProtoEnum(Name = @"LEVEL_TRADES")] LevelTrades = 1, [global::ProtoBuf.ProtoEnum(Name = @"LEVEL_TRADES_BBA_VOLUMES")] LevelTradesBbaVolumes = 3 }

        private uint _contract_id;
        private uint _level;
        private long _from_utc_time;
        /// <summary>
        /// Nullable so that "not set" can be told apart from an explicit 0, which would be a real
        /// timestamp.
        /// </summary>
        private long? _to_utc_time;
        private bool? _include_off_market_trades;
        private bool? _include_trade_attributes;
        /// <summary>
        /// Holds fields read from the wire that this contract does not declare. It stays null until
        /// the serializer asks for it with createIfMissing set to true.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;

        /// <summary>
        /// Explicit interface implementation that hands the lazy creation and reuse of
        /// extensionObject to protobuf-net's Extensible helper.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
          global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"contract_id", IsRequired = true)]
        public uint ContractId
        {
            get { return _contract_id; }
            set { _contract_id = value; }
        }

        /// <summary>
        /// Typed as uint rather than Level, so a value the enum lacks still round-trips. With no
        /// Name given, the field name is taken from the member name.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
        public uint level
        {
            get { return _level; }
            set { _level = value; }
        }

        /// <summary>
        /// ZigZag maps signed values to unsigned ones so small negatives stay short on the wire.
        /// For example, -1 encodes as 1 and 1 encodes as 2.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"from_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = true)]
        public long FromUtcTime
        {
            get { return _from_utc_time; }
            set { _from_utc_time = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"to_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = false)]
        public long ToUtcTime
        {
            // Reads 0 when unset. Call ShouldSerializeToUtcTime to tell an absent end time from an
            // explicit 0.
            get { return _to_utc_time ?? default; }
            set { _to_utc_time = value; }
        }
        /// <summary>
        /// protobuf-net calls ShouldSerializeX before it writes X. Assigning any value, even 0,
        /// makes this true, and only ResetToUtcTime clears it again.
        /// </summary>
        public bool ShouldSerializeToUtcTime() => _to_utc_time != null;
        public void ResetToUtcTime() => _to_utc_time = null;

        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"include_off_market_trades", IsRequired = false)]
        public bool IncludeOffMarketTrades
        {
            // Reads false both when the field is unset and when it was set to false. The paired
            // ShouldSerialize method is the only way to tell these apart.
            get { return _include_off_market_trades ?? default; }
            set { _include_off_market_trades = value; }
        }
        public bool ShouldSerializeIncludeOffMarketTrades() => _include_off_market_trades != null;
        public void ResetIncludeOffMarketTrades() => _include_off_market_trades = null;

        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"include_trade_attributes", IsRequired = false)]
        public bool IncludeTradeAttributes
        {
            get { return _include_trade_attributes ?? default; }
            set { _include_trade_attributes = value; }
        }
        public bool ShouldSerializeIncludeTradeAttributes() => _include_trade_attributes != null;
        public void ResetIncludeTradeAttributes() => _include_trade_attributes = null;
    }

    /// <summary>
    /// Response to a TimeAndSalesRequest, matched to it by RequestId. The report may arrive in
    /// parts, and IsReportComplete and UpToUtcTime describe how far it has got.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class TimeAndSalesReport : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Codes 0, 2 and 4 cover success, a dropped request and a disconnection. Codes 101 and
        /// above are the failure kinds.
        /// </summary>
        [global::ProtoBuf.ProtoContractAttribute()]
        public enum ResultCode { [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_SUCCESS")] ResultCodeSuccess = 0, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_DROPPED")] ResultCodeDropped = 2, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_DISCONNECTED")] ResultCodeDisconnected = 4, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_FAILURE")] ResultCodeFailure = 101, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_ACCESS_DENIED")] ResultCodeAccessDenied = 103, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_NOT_FOUND")] ResultCodeNotFound = 104, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_OUTSIDE_ALLOWED_RANGE")] ResultCodeOutsideAllowedRange = 105, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_ACTIVE_REQUESTS_LIMIT_VIOLATION")] ResultCodeActiveRequestsLimitViolation = 106, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_REQUEST_RATE_LIMIT_VIOLATION")] ResultCodeRequestRateLimitViolation = 107, [global::ProtoBuf.ProtoEnum(Name = @"RESULT_CODE_NOT_SUPPORTED")] ResultCodeNotSupported = 110 }
        private uint _request_id;
        private uint _result_code;
        /// <summary>
        /// Both lists are created up front and exposed without setters, so deserialization appends
        /// repeated entries into the existing list. Callers fill the list instead of replacing it.
        /// </summary>
        private List<MarketData2.Quote> _quotes = new List<MarketData2.Quote>();
        private List<MarketData2.Quote> _corrections = new List<MarketData2.Quote>();
        private long? _up_to_utc_time;
        private bool? _is_report_complete;
        private string _text_message;
        private bool? _truncated;
        private bool? _off_market_trades_included;
        private bool? _trade_attributes_included;
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
          global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"request_id", IsRequired = true)]
        public uint RequestId
        {
            get { return _request_id; }
            set { _request_id = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(2, IsRequired = true)]
        public uint result_code
        {
            get { return _result_code; }
            set { _result_code = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"quotes", IsRequired = false)]
        public List<MarketData2.Quote> Quotes => _quotes;

        /// <summary>
        /// Field number 10 is declared out of numeric order. Wire numbers come from the attribute,
        /// not from the order of declaration.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"corrections", IsRequired = false)]
        public List<MarketData2.Quote> Corrections => _corrections;

        /// <summary>
        /// Unlike the request times, this field has no ZigZag format, so it uses plain varint
        /// encoding. A negative value would take ten bytes on the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"up_to_utc_time", IsRequired = false)]
        public long UpToUtcTime
        {
            get { return _up_to_utc_time ?? default; }
            set { _up_to_utc_time = value; }
        }
        public bool ShouldSerializeUpToUtcTime() => _up_to_utc_time != null;
        public void ResetUpToUtcTime() => _up_to_utc_time = null;

        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"is_report_complete", IsRequired = false)]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool IsReportComplete
        {
            // An absent field reads as true. A report that never sends field 5 therefore counts as
            // complete, which matches the DefaultValue(true) attribute.
            get { return _is_report_complete ?? true; }
            set { _is_report_complete = value; }
        }
        /// <summary>
        /// Assigning true explicitly still makes this return true, so the serializer writes the
        /// field even though it equals the default.
        /// </summary>
        public bool ShouldSerializeIsReportComplete() => _is_report_complete != null;
        public void ResetIsReportComplete() => _is_report_complete = null;

        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"text_message", IsRequired = false)]
        [global::System.ComponentModel.DefaultValue("")]
        public string TextMessage
        {
            // Never returns null: an unset message reads as string.Empty, so callers need no null
            // check.
            get { return _text_message ?? string.Empty; }
            set { _text_message = value; }
        }
        public bool ShouldSerializeTextMessage() => _text_message != null;
        public void ResetTextMessage() => _text_message = null;

        [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"truncated", IsRequired = false)]
        public bool Truncated
        {
            // Reads false when unset, so an absent field means the report was not cut short.
            get { return _truncated ?? default; }
            set { _truncated = value; }
        }
        public bool ShouldSerializeTruncated() => _truncated != null;
        public void ResetTruncated() => _truncated = null;

        [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"off_market_trades_included", IsRequired = false)]
        public bool OffMarketTradesIncluded
        {
            get { return _off_market_trades_included ?? default; }
            set { _off_market_trades_included = value; }
        }
        public bool ShouldSerializeOffMarketTradesIncluded() => _off_market_trades_included != null;
        public void ResetOffMarketTradesIncluded() => _off_market_trades_included = null;

        [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"trade_attributes_included", IsRequired = false)]
        public bool TradeAttributesIncluded
        {
            get { return _trade_attributes_included ?? default; }
            set { _trade_attributes_included = value; }
        }
        public bool ShouldSerializeTradeAttributesIncluded() => _trade_attributes_included != null;
        public void ResetTradeAttributesIncluded() => _trade_attributes_included = null;
    }

    /// <summary>
    /// Starts or cancels a time-and-sales query under the caller's RequestId. The matching
    /// TimeAndSalesReport echoes that same id.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class TimeAndSalesRequest : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// The request_type property stores the raw number. For example,
        /// (uint)RequestType.RequestTypeDrop gives 3.
        /// </summary>
        [global::ProtoBuf.ProtoContractAttribute()]
        public enum RequestType { [global::ProtoBuf.ProtoEnum(Name = @"REQUEST_TYPE_GET")] RequestTypeGet = 1, [global::ProtoBuf.ProtoEnum(Name = @"REQUEST_TYPE_DROP")] RequestTypeDrop = 3 }
        private uint _request_id;
        private TimeAndSalesParameters _time_and_sales_parameters;
        private uint? _request_type;
        private global::ProtoBuf.IExtension extensionObject;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
          global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"request_id", IsRequired = true)]
        public uint RequestId
        {
            get { return _request_id; }
            set { _request_id = value; }
        }

        /// <summary>
        /// A null value means field 2 is left out of the message.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"time_and_sales_parameters", IsRequired = false)]
        public TimeAndSalesParameters TimeAndSalesParameters
        {
            get { return _time_and_sales_parameters; }
            set { _time_and_sales_parameters = value; }
        }

        [global::ProtoBuf.ProtoMemberAttribute(3, IsRequired = false)]
        public uint request_type
        {
            // Reads 0 when unset, and 0 matches no RequestType member. Check
            // ShouldSerializerequest_type before treating 0 as a real request type.
            get { return _request_type ?? default; }
            set { _request_type = value; }
        }
        /// <summary>
        /// The lowercase part of the name matches the property request_type exactly, because
        /// protobuf-net finds this method by the pattern ShouldSerialize followed by the member
        /// name.
        /// </summary>
        public bool ShouldSerializerequest_type() => _request_type != null;
        public void Resetrequest_type() => _request_type = null;
    }
}
