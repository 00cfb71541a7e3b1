using ProtoBuf;
using System.Collections.Generic;

namespace TradeRouting2
{
    /// <summary>
    /// The positions of one account in one contract: its open lots and the purchase-and-sales
    /// groups closed so far; a snapshot status replaces what the client holds. Field numbers chosen
    /// here: no file of the part names them.
    /// </summary>
    [ProtoContract]
    public class PositionStatus
    {
        [ProtoMember(1, IsRequired = true, Name = "account_id", DataFormat = DataFormat.ZigZag)]
        public int AccountId { get; set; }

        [ProtoMember(2, IsRequired = true, Name = "contract_id")]
        public uint ContractId { get; set; }

        [ProtoMember(3, IsRequired = true, Name = "is_snapshot")]
        public bool IsSnapshot { get; set; }

        [ProtoMember(4, Name = "open_positions")]
        public List<OpenPosition> OpenPositions { get; } = new List<OpenPosition>();

        [ProtoMember(5, Name = "purchase_and_sales_groups")]
        public List<PurchaseAndSalesGroup> PurchaseAndSalesGroups { get; } = new List<PurchaseAndSalesGroup>();

        [ProtoMember(6, Name = "contract_metadata")]
        public Metadata2.ContractMetadata ContractMetadata { get; set; }
    }

    /// <summary>One open lot: its quantity (zero once closed), price and side. Field numbers chosen here.</summary>
    [ProtoContract]
    public class OpenPosition
    {
        [ProtoMember(1, IsRequired = true, Name = "id", DataFormat = DataFormat.ZigZag)]
        public int Id { get; set; }

        [ProtoMember(2, Name = "qty")]
        public Cqg.Decimal Qty { get; set; }

        [ProtoMember(3, Name = "price_correct")]
        public double PriceCorrect { get; set; }

        [ProtoMember(4, Name = "is_short")]
        public bool IsShort { get; set; }
    }

    /// <summary>The collateral of an account; the part reads none of its fields.</summary>
    [ProtoContract]
    public class CollateralStatus
    {
    }

    /// <summary>One matched trade of a purchase-and-sales group; the part reads none of its fields.</summary>
    [ProtoContract]
    public class MatchedTrade
    {
    }

    /// <summary>What orders a trade subscription's snapshot holds; the part sets none of its fields.</summary>
    [ProtoContract]
    public class OrderSnapshotFilter
    {
    }

    /// <summary>What a trade subscription publishes. The number is chosen here.</summary>
    public enum TradeSubscriptionPublicationType
    {
        TradeSubscriptionPublicationTypeSnapshotTradeOrder = 1
    }

    /// <summary>The scopes of a trade subscription. Numbers chosen here.</summary>
    public enum TradeSubscriptionScope
    {
        TradeScopeOrder = 1,
        TradeScopeActivity = 2
    }
}
