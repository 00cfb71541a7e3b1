using ProtoBuf;
using System.Collections.Generic;
using Utils.Common;

namespace WebAPI2
{
    /// <summary>
    /// One message to the server. Numbered as ServerMsg is: session requests from 100 up (logon 100,
    /// logoff 102, obtain_demo_credentials 105, pong 108, the numbers of their results in ServerMsg),
    /// the request lists from 1 up; the list numbers are chosen here, no file of the part names them.
    /// </summary>
    [ProtoContract]
    public class ClientMsg
    {
        [ProtoMember(100, Name = "logon")]
        public UserSession2.Logon Logon { get; set; }

        [ProtoMember(102, Name = "logoff")]
        public UserSession2.Logoff Logoff { get; set; }

        [ProtoMember(105, Name = "obtain_demo_credentials")]
        public UserSession2.ObtainDemoCredentials ObtainDemoCredentials { get; set; }

        [ProtoMember(108, Name = "pong")]
        public UserSession2.Pong Pong { get; set; }

        [ProtoMember(1, Name = "information_requests")]
        public List<InformationRequest> InformationRequests { get; } = new List<InformationRequest>();

        [ProtoMember(2, Name = "trade_subscriptions")]
        public List<TradeRouting2.TradeSubscription> TradeSubscriptions { get; } = new List<TradeRouting2.TradeSubscription>();

        [ProtoMember(3, Name = "order_requests")]
        public List<Order2.OrderRequest> OrderRequests { get; } = new List<Order2.OrderRequest>();

        [ProtoMember(4, Name = "market_data_subscriptions")]
        public List<MarketData2.MarketDataSubscription> MarketDataSubscriptions { get; } = new List<MarketData2.MarketDataSubscription>();

        public override string ToString()
            => this.ReflectionToString();
    }

    /// <summary>
    /// A request for information: one of its requests is set. Field numbers chosen here.
    /// </summary>
    [ProtoContract]
    public class InformationRequest
    {
        [ProtoMember(1, IsRequired = true, Name = "id")]
        public uint Id { get; set; }

        [ProtoMember(2, Name = "subscribe")]
        public bool Subscribe { get; set; }

        [ProtoMember(3, Name = "accounts_request")]
        public TradingAccount2.AccountsRequest AccountsRequest { get; set; }

        [ProtoMember(4, Name = "last_statement_balances_request")]
        public TradingAccount2.LastStatementBalancesRequest LastStatementBalancesRequest { get; set; }

        [ProtoMember(5, Name = "symbol_resolution_request")]
        public Metadata2.SymbolResolutionRequest SymbolResolutionRequest { get; set; }
    }

    /// <summary>
    /// The answer to an InformationRequest of the same id: a status and, on success, the report
    /// that answers the request. Field numbers chosen here, in the order of InformationRequest.
    /// </summary>
    [ProtoContract]
    public class InformationReport
    {
        [ProtoContract]
        public enum StatusCode
        {
            [ProtoEnum(Name = "STATUS_CODE_SUCCESS")]
            StatusCodeSuccess = 0,
            [ProtoEnum(Name = "STATUS_CODE_SUBSCRIBED")]
            StatusCodeSubscribed = 1,
            [ProtoEnum(Name = "STATUS_CODE_DROPPED")]
            StatusCodeDropped = 2,
            [ProtoEnum(Name = "STATUS_CODE_UPDATE")]
            StatusCodeUpdate = 3,
            [ProtoEnum(Name = "STATUS_CODE_DISCONNECTED")]
            StatusCodeDisconnected = 4,
            [ProtoEnum(Name = "STATUS_CODE_FAILURE")]
            StatusCodeFailure = 101,
            [ProtoEnum(Name = "STATUS_CODE_NOT_FOUND")]
            StatusCodeNotFound = 104
        }

        [ProtoMember(1, IsRequired = true, Name = "id")]
        public uint Id { get; set; }

        [ProtoMember(2, IsRequired = true)]
        public uint status_code { get; set; }

        [ProtoMember(3, Name = "accounts_report")]
        public TradingAccount2.AccountsReport AccountsReport { get; set; }

        [ProtoMember(4, Name = "last_statement_balances_report")]
        public TradingAccount2.LastStatementBalancesReport LastStatementBalancesReport { get; set; }

        [ProtoMember(5, Name = "symbol_resolution_report")]
        public Metadata2.SymbolResolutionReport SymbolResolutionReport { get; set; }

        [ProtoMember(6, Name = "session_information_report")]
        public TradingSession2.SessionInformationReport SessionInformationReport { get; set; }
    }
}
