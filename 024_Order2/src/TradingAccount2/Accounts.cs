using ProtoBuf;
using System.Collections.Generic;

namespace TradingAccount2
{
    /// <summary>A request for the user's accounts; it has no parameters.</summary>
    [ProtoContract]
    public class AccountsRequest
    {
    }

    /// <summary>
    /// The user's accounts: brokerages, their sales series, their accounts. Field numbers chosen
    /// here.
    /// </summary>
    [ProtoContract]
    public class AccountsReport
    {
        [ProtoMember(1, Name = "brokerages")]
        public List<Brokerage> Brokerages { get; } = new List<Brokerage>();
    }

    /// <summary>A brokerage and its sales series. Field numbers chosen here.</summary>
    [ProtoContract]
    public class Brokerage
    {
        [ProtoMember(3, Name = "sales_series")]
        public List<SalesSeries> SalesSeries { get; } = new List<SalesSeries>();
    }

    /// <summary>One trading account. Field numbers chosen here.</summary>
    [ProtoContract]
    public class Account
    {
        [ProtoMember(1, IsRequired = true, Name = "account_id", DataFormat = DataFormat.ZigZag)]
        public int AccountId { get; set; }

        [ProtoMember(2, Name = "brokerage_account_id")]
        public string BrokerageAccountId { get; set; }

        [ProtoMember(3, Name = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// The last statement balance of one account in one currency; Deleted tells that the balance
    /// is gone. Field numbers chosen here.
    /// </summary>
    [ProtoContract]
    public class Balance
    {
        [ProtoMember(1, IsRequired = true, Name = "account_id", DataFormat = DataFormat.ZigZag)]
        public int AccountId { get; set; }

        [ProtoMember(2, Name = "currency")]
        public string Currency { get; set; }

        [ProtoMember(3)]
        public double balance { get; set; }

        [ProtoMember(4, Name = "deleted")]
        public bool Deleted { get; set; }
    }
}
