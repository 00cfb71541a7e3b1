/*
 * Defines protobuf-net message contracts for a request and report exchange about OTC instances.
 * OtcRequest carries a request id plus optional sub-messages, such as an instance subscription or
 * a hedge-balance offset. OtcReport carries the same request id, a numeric status code, optional
 * details and matching result or report sub-messages. Scalar fields sit in nullable backing
 * fields, so a field that was set can be told apart from one that is zero or empty. The paired
 * ShouldSerialize and Reset methods follow the protobuf-net naming convention for writing and
 * clearing a field. Every class keeps unknown wire fields in a lazily created extension object, so
 * they survive a read and a re-write.
 */
using System;
using BRARIVIA.Attributes;

namespace Otc1
{
    using Shared1;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Runtime.Serialization;
    using global::ProtoBuf;
    
    
    /// <summary>
    /// Names which OTC instance and which hedge balance to adjust, and by how much. It travels
    /// inside OtcRequest as field 5 and pairs with OffsetHedgeBalanceResult in OtcReport field 7.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class OffsetHedgeBalanceRequest : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Holds fields read from the wire that this contract does not declare. It is allocated
        /// only when GetExtensionObject asks for it.
        /// </summary>
        private global::ProtoBuf.IExtension extensionObject;
        
        /// <summary>
        /// Null means the field was never set or read. The getter then yields 0, so use
        /// ShouldSerializeOtcInstanceId to tell an absent id from an id of 0.
        /// </summary>
        private uint? otc_instance_id;
        [global::ProtoBuf.ProtoMember(1, Name=@"otc_instance_id")]
        public uint OtcInstanceId
        {
            get { return this.otc_instance_id ?? default(uint); }
            set { this.otc_instance_id = value; }
        }
        /// <summary>
        /// protobuf-net finds this method by its name and calls it to decide whether field 1 is
        /// written. It returns true after any set, including a set to 0.
        /// </summary>
        public bool ShouldSerializeOtcInstanceId() { return this.otc_instance_id != null; }
        /// <summary>
        /// Puts the field back in the absent state, so the next serialization leaves it out.
        /// </summary>
        public void ResetOtcInstanceId() { this.otc_instance_id = null; }
        
        /// <summary>
        /// A reference field with no presence helper: a null key is simply not written.
        /// </summary>
        private HedgeBalanceKey hedge_balance_key;
        [global::ProtoBuf.ProtoMember(2, Name=@"hedge_balance_key")]
        public HedgeBalanceKey HedgeBalanceKey
        {
            get { return this.hedge_balance_key; }
            set { this.hedge_balance_key = value; }
        }
        
        /// <summary>
        /// The offset amount, held as the shared decimal message type. Null leaves field 3 out.
        /// </summary>
        private Cqg.Decimal hedge_balance_offset;
        [global::ProtoBuf.ProtoMember(3, Name=@"hedge_balance_offset")]
        public Cqg.Decimal HedgeBalanceOffset
        {
            get { return this.hedge_balance_offset; }
            set { this.hedge_balance_offset = value; }
        }

        /// <summary>
        /// Explicit interface member used by protobuf-net. Extensible.GetExtensionObject stores a
        /// new extension in the ref field only when createIfMissing is true; otherwise it returns
        /// what is already there.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
    
    /// <summary>
    /// Has no declared fields. Any fields that arrive with it are kept in the extension object.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class OffsetHedgeBalanceResult : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
    
    [global::ProtoBuf.ProtoContract()]
    public class OtcInstanceState : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        
        /// <summary>
        /// Same nullable presence pattern as OtcInstanceId: reading an unset id returns 0.
        /// </summary>
        private uint? instance_id;
        [global::ProtoBuf.ProtoMember(1, Name=@"instance_id")]
        public uint InstanceId
        {
            get { return this.instance_id ?? default(uint); }
            set { this.instance_id = value; }
        }
        public bool ShouldSerializeInstanceId() { return this.instance_id != null; }
        public void ResetInstanceId() { this.instance_id = null; }
        
        /// <summary>
        /// An unset name reads back as an empty string, matching the DefaultValue attribute.
        /// ShouldSerializeName still reports whether any value, even an empty one, was assigned.
        /// </summary>
        private string name;
        [global::ProtoBuf.ProtoMember(2, Name=@"name", IsRequired = false)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Name
        {
            get { return this.name ?? ""; }
            set { this.name = value; }
        }
        public bool ShouldSerializeName() { return this.name != null; }
        public void ResetName() { this.name = null; }
        
        /// <summary>
        /// A raw numeric state with no enum attached in this file. Reading it while unset returns
        /// 0.
        /// </summary>
        private uint? state;
        [global::ProtoBuf.ProtoMember(3, Name=@"state")]
        public uint State
        {
            get { return this.state ?? default(uint); }
            set { this.state = value; }
        }
        public bool ShouldSerializeState() { return this.state != null; }
        public void ResetState() { this.state = null; }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
    
    /// <summary>
    /// Wraps the list of instance states that OtcReport carries in field 4.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class OtcInstancesReport : global::ProtoBuf.IExtensible
    {
        public OtcInstancesReport() {}
        
        /// <summary>
        /// Created once and exposed without a setter, so the list is never null. protobuf-net fills
        /// it by adding entries on read, and callers add or clear entries rather than replace the
        /// list. An empty list writes nothing for field 1.
        /// </summary>
        private readonly List<Otc1.OtcInstanceState> _OtcInstanceStates = new List<Otc1.OtcInstanceState>();
        [global::ProtoBuf.ProtoMember(1, Name=@"otc_instance_states")]
        public List<Otc1.OtcInstanceState> OtcInstanceStates
        {
            get { return this._OtcInstanceStates; }
        }

        private global::ProtoBuf.IExtension extensionObject;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
    
    [global::ProtoBuf.ProtoContract()]
    public class OtcInstancesSubscription : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        
        /// <summary>
        /// Reading it while unset returns true, so a freshly built subscription means subscribe.
        /// Assign false explicitly to send an unsubscribe.
        /// </summary>
        private bool? subscribe;
        [global::ProtoBuf.ProtoMember(1, Name=@"subscribe", IsRequired = false)]
        [global::System.ComponentModel.DefaultValue(true)]
        public bool Subscribe
        {
            get { return this.subscribe ?? true; }
            set { this.subscribe = value; }
        }
        /// <summary>
        /// Presence is checked by null, not by value, so an explicit true and an unset field stay
        /// distinguishable in memory.
        /// </summary>
        public bool ShouldSerializeSubscribe() => this.subscribe != null;
        public void ResetSubscribe() => this.subscribe = null;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
    
    /// <summary>
    /// The reply envelope: RequestId shares field number and name with OtcRequest, status_code
    /// gives the outcome, and the applicable result or report sub-message is set.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class OtcReport : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        
        private string request_id;
        [global::ProtoBuf.ProtoMember(1, Name=@"request_id", IsRequired = false)]
        [global::System.ComponentModel.DefaultValue("")]
        public string RequestId
        {
            get { return this.request_id ?? ""; }
            set { this.request_id = value; }
        }
        public bool ShouldSerializeRequestId() { return this.request_id != null; }
        public void ResetRequestId() { this.request_id = null; }
        
        /// <summary>
        /// Holds the raw number rather than the nested enum. Compare it by casting; for example,
        /// (uint)StatusCode.StatusCodeNotFound is 106.
        /// </summary>
        private uint? statusCode;
        [global::ProtoBuf.ProtoMember(2)]
        public uint status_code
        {
            get { return this.statusCode ?? default(uint); }
            set { this.statusCode = value; }
        }
        /// <summary>
        /// Named after the property status_code, so protobuf-net's naming convention pairs the two.
        /// </summary>
        public bool ShouldSerializestatus_code() => this.statusCode != null;
        public void Resetstatus_code() => this.statusCode = null;
        
        /// <summary>
        /// This and the sub-message properties below are plain references. Any left null are not
        /// written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, Name=@"details")]
        public Text Details { get; set; }
        
        [global::ProtoBuf.ProtoMember(4, Name=@"otc_instances_report")]
        public OtcInstancesReport OtcInstancesReport { get; set; }
        
        [global::ProtoBuf.ProtoMember(5, Name=@"hedge_books_report")]
        public HedgeBooksReport HedgeBooksReport { get; set; }
        
        [global::ProtoBuf.ProtoMember(6, Name=@"hedge_book_details_report")]
        public HedgeBookDetailsReport HedgeBookDetailsReport { get; set; }
        
        [global::ProtoBuf.ProtoMember(7, Name=@"offset_hedge_balance_result")]
        public OffsetHedgeBalanceResult OffsetHedgeBalanceResult { get; set; }
        
        [global::ProtoBuf.ProtoMember(8, Name=@"change_otc_state_result")]
        public ChangeOtcStateResult ChangeOtcStateResult { get; set; }
        
        [global::ProtoBuf.ProtoMember(9, Name=@"fill_cash_order_result")]
        public FillCashOrderResult FillCashOrderResult { get; set; }
        
        /// <summary>
        /// Values 0 to 4 and 101 to 107 form two separate ranges. The upper range holds names of
        /// failures such as FAILURE, ACCESS_DENIED and TIMEOUT, so the value 101 means FAILURE, not
        /// a successor of DISCONNECTED.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public enum StatusCode
        {
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_SUCCESS")]
            StatusCodeSuccess = 0,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_SUBSCRIBED")]
            StatusCodeSubscribed = 1,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_DROPPED")]
            StatusCodeDropped = 2,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_UPDATE")]
            StatusCodeUpdate = 3,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_DISCONNECTED")]
            StatusCodeDisconnected = 4,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_FAILURE")]
            StatusCodeFailure = 101,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_INVALID_PARAMS")]
            StatusCodeInvalidParams = 102,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_ACCESS_DENIED")]
            StatusCodeAccessDenied = 103,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_SUBSCRIPTION_LIMIT_VIOLATION")]
            StatusCodeSubscriptionLimitViolation = 104,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_SUBSCRIPTION_RATE_LIMIT_VIOLATION")]
            StatusCodeSubscriptionRateLimitViolation = 105,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_NOT_FOUND")]
            StatusCodeNotFound = 106,
            
            [global::ProtoBuf.ProtoEnum(Name=@"STATUS_CODE_TIMEOUT")]
            StatusCodeTimeout = 107
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }
    
    /// <summary>
    /// Request envelope whose sub-message fields 2 to 7 line up by name with the report's results.
    /// For example, an OffsetHedgeBalanceRequest set here pairs with OffsetHedgeBalanceResult in
    /// OtcReport.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class OtcRequest : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        
        private string request_id;
        [global::ProtoBuf.ProtoMember(1, Name=@"request_id", IsRequired = false)]
        [global::System.ComponentModel.DefaultValue("")]
        public string RequestId
        {
            get { return this.request_id ?? ""; }
            set { this.request_id = value; }
        }
        public bool ShouldSerializeRequestId() { return this.request_id != null; }
        public void ResetRequestId() { this.request_id = null; }
        
        [global::ProtoBuf.ProtoMember(2, Name=@"otc_instances_subscription")]
        public OtcInstancesSubscription OtcInstancesSubscription { get; set; }
        
        [global::ProtoBuf.ProtoMember(3, Name=@"hedge_books_subscription")]
        public HedgeBooksSubscription HedgeBooksSubscription { get; set; }
        
        [global::ProtoBuf.ProtoMember(4, Name=@"hedge_book_details_subscription")]
        public HedgeBookDetailsSubscription HedgeBookDetailsSubscription { get; set; }
        
        [global::ProtoBuf.ProtoMember(5, Name=@"offset_hedge_balance_request")]
        public OffsetHedgeBalanceRequest OffsetHedgeBalanceRequest { get; set; }
        
        [global::ProtoBuf.ProtoMember(6, Name=@"change_otc_state_request")]
        public ChangeOtcStateRequest ChangeOtcStateRequest { get; set; }
        
        [global::ProtoBuf.ProtoMember(7, Name=@"fill_cash_order_request")]
        public FillCashOrderRequest FillCashOrderRequest { get; set; }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
    }

}
