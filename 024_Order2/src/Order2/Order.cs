using ProtoBuf;
using System;

namespace Order2
{
    /// <summary>
    /// An order as it is placed and as the server reports it back in OrderStatus. Prices are
    /// scaled integers (price / the contract's price scale). Field numbers chosen here: no file of
    /// the part names them.
    /// </summary>
    [ProtoContract]
    public class Order
    {
        [ProtoContract]
        public enum OrderType
        {
            [ProtoEnum(Name = "ORDER_TYPE_MKT")]
            OrderTypeMkt = 1,
            [ProtoEnum(Name = "ORDER_TYPE_LMT")]
            OrderTypeLmt = 2,
            [ProtoEnum(Name = "ORDER_TYPE_STP")]
            OrderTypeStp = 3,
            [ProtoEnum(Name = "ORDER_TYPE_STL")]
            OrderTypeStl = 4
        }

        [ProtoContract]
        public enum Side
        {
            [ProtoEnum(Name = "SIDE_BUY")]
            SideBuy = 1,
            [ProtoEnum(Name = "SIDE_SELL")]
            SideSell = 2
        }

        [ProtoContract]
        public enum Duration
        {
            [ProtoEnum(Name = "DURATION_DAY")]
            DurationDay = 1,
            [ProtoEnum(Name = "DURATION_GTC")]
            DurationGtc = 2,
            [ProtoEnum(Name = "DURATION_GTD")]
            DurationGtd = 3,
            [ProtoEnum(Name = "DURATION_GTT")]
            DurationGtt = 4,
            [ProtoEnum(Name = "DURATION_FAK")]
            DurationFak = 5,
            [ProtoEnum(Name = "DURATION_FOK")]
            DurationFok = 6,
            [ProtoEnum(Name = "DURATION_ATO")]
            DurationAto = 7,
            [ProtoEnum(Name = "DURATION_ATC")]
            DurationAtc = 8
        }

        [ProtoMember(1, IsRequired = true, Name = "account_id", DataFormat = DataFormat.ZigZag)]
        public int AccountId { get; set; }

        [ProtoMember(2, IsRequired = true, Name = "contract_id")]
        public uint ContractId { get; set; }

        [ProtoMember(3, IsRequired = true, Name = "cl_order_id")]
        public string ClOrderId { get; set; }

        [ProtoMember(4, IsRequired = true)]
        public uint order_type { get; set; }

        [ProtoMember(5, IsRequired = true)]
        public uint side { get; set; }

        [ProtoMember(6, IsRequired = true)]
        public uint duration { get; set; }

        [ProtoMember(7, Name = "scaled_limit_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledLimitPrice { get; set; }

        [ProtoMember(8, Name = "scaled_stop_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledStopPrice { get; set; }

        [ProtoMember(9, Name = "good_thru_date", DataFormat = DataFormat.ZigZag)]
        public long GoodThruDate { get; set; }

        [ProtoMember(10, Name = "good_thru_utc_timestamp", DataFormat = DataFormat.WellKnown)]
        public DateTime? GoodThruUtcTimestamp { get; set; }

        [ProtoMember(11, Name = "when_utc_timestamp", DataFormat = DataFormat.WellKnown)]
        public DateTime WhenUtcTimestamp { get; set; }

        [ProtoMember(12, Name = "qty")]
        public Cqg.Decimal Qty { get; set; }
    }

    /// <summary>
    /// The state of one order: its current status, the order as placed, the transactions that led
    /// there (with their fills) and the metadata of contracts the client has not seen yet. Field
    /// numbers chosen here.
    /// </summary>
    [ProtoContract]
    public class OrderStatus
    {
        [ProtoMember(1, IsRequired = true, Name = "status")]
        public uint Status { get; set; }

        [ProtoMember(2, IsRequired = true, Name = "order_id")]
        public string OrderId { get; set; }

        [ProtoMember(3, Name = "status_utc_timestamp", DataFormat = DataFormat.WellKnown)]
        public DateTime? StatusUtcTimestamp { get; set; }

        [ProtoMember(4, Name = "remaining_qty")]
        public Cqg.Decimal RemainingQty { get; set; }

        [ProtoMember(5, Name = "order")]
        public Order Order { get; set; }

        [ProtoMember(6, Name = "transaction_statuses")]
        public System.Collections.Generic.List<TransactionStatus> TransactionStatuses { get; } = new System.Collections.Generic.List<TransactionStatus>();

        [ProtoMember(7, Name = "contract_metadata")]
        public System.Collections.Generic.List<Metadata2.ContractMetadata> ContractMetadatas { get; } = new System.Collections.Generic.List<Metadata2.ContractMetadata>();
    }

    /// <summary>
    /// One transaction of an order (placement, fill, cancel, modify, reject): its client ids,
    /// reject code and text, and the trades of a fill. Field numbers chosen here.
    /// </summary>
    [ProtoContract]
    public class TransactionStatus
    {
        [ProtoMember(1, IsRequired = true, Name = "status")]
        public uint Status { get; set; }

        [ProtoMember(2, Name = "orig_cl_order_id")]
        public string OrigClOrderId { get; set; }

        [ProtoMember(3, Name = "reject_code")]
        public uint RejectCode { get; set; }

        [ProtoMember(4, Name = "text_message")]
        public string TextMessage { get; set; }

        [ProtoMember(5, Name = "trades")]
        public System.Collections.Generic.List<Trade> Trades { get; } = new System.Collections.Generic.List<Trade>();
    }

    /// <summary>
    /// One order request: a new order, a compound order, a change, a cancellation or a liquidation,
    /// under the client's request id. Field numbers chosen here.
    /// </summary>
    [ProtoContract]
    public class OrderRequest
    {
        [ProtoMember(1, IsRequired = true, Name = "request_id")]
        public uint RequestId { get; set; }

        [ProtoMember(2, Name = "new_order")]
        public NewOrder NewOrder { get; set; }

        [ProtoMember(3, Name = "modify_order")]
        public ModifyOrder ModifyOrder { get; set; }

        [ProtoMember(4, Name = "cancel_order")]
        public CancelOrder CancelOrder { get; set; }

        [ProtoMember(5, Name = "new_compound_order")]
        public NewCompoundOrder NewCompoundOrder { get; set; }

        [ProtoMember(6, Name = "liquidate_all")]
        public LiquidateAll LiquidateAll { get; set; }
    }

    /// <summary>A change of a working order under a new client id. Field numbers chosen here.</summary>
    [ProtoContract]
    public class ModifyOrder
    {
        [ProtoMember(1, IsRequired = true, Name = "order_id")]
        public string OrderId { get; set; }

        [ProtoMember(2, IsRequired = true, Name = "account_id", DataFormat = DataFormat.ZigZag)]
        public int AccountId { get; set; }

        [ProtoMember(3, IsRequired = true, Name = "orig_cl_order_id")]
        public string OrigClOrderId { get; set; }

        [ProtoMember(4, IsRequired = true, Name = "cl_order_id")]
        public string ClOrderId { get; set; }

        [ProtoMember(5, Name = "when_utc_timestamp", DataFormat = DataFormat.WellKnown)]
        public DateTime WhenUtcTimestamp { get; set; }

        [ProtoMember(6, Name = "qty")]
        public uint Qty { get; set; }

        [ProtoMember(7, Name = "scaled_limit_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledLimitPrice { get; set; }

        [ProtoMember(8, Name = "scaled_stop_price", DataFormat = DataFormat.ZigZag)]
        public long ScaledStopPrice { get; set; }

        [ProtoMember(9, Name = "duration")]
        public uint Duration { get; set; }

        [ProtoMember(10, Name = "good_thru_date", DataFormat = DataFormat.ZigZag)]
        public long GoodThruDate { get; set; }
    }

    /// <summary>The cancellation of a working order. Field numbers chosen here.</summary>
    [ProtoContract]
    public class CancelOrder
    {
        [ProtoMember(1, IsRequired = true, Name = "order_id")]
        public string OrderId { get; set; }

        [ProtoMember(2, IsRequired = true, Name = "account_id", DataFormat = DataFormat.ZigZag)]
        public int AccountId { get; set; }

        [ProtoMember(3, IsRequired = true, Name = "orig_cl_order_id")]
        public string OrigClOrderId { get; set; }

        [ProtoMember(4, IsRequired = true, Name = "cl_order_id")]
        public string ClOrderId { get; set; }

        [ProtoMember(5, Name = "when_utc_timestamp", DataFormat = DataFormat.WellKnown)]
        public DateTime WhenUtcTimestamp { get; set; }
    }

    /// <summary>A compound-order entry that names an order already placed; the part reads none of its fields.</summary>
    [ProtoContract]
    public class UseOrder
    {
    }
}
