/*
 * Template ids that name each message type and go into the header's TemplateId field. SbeSession
 * uses the Logout id when it builds a logout message. The ids run from 1 to 48 with gaps, and
 * SbeSession.IsValidHeader accepts any template id from 1 to 256.
 */
namespace BRARIVIA.Sbe
{
    public enum SbeMessageType
    {
        Logon = 1,
        Logout = 2,
        Heartbeat = 10,
        Message = 11,
        SecurityListRequest = 20,
        SecurityList = 22,
        MarketDataRequest = 23,
        MarketDataRequestReject = 24,
        SecurityListReject = 25,
        AccountsRequest = 26,
        AccountsReport = 27,
        AccountReport = 28,
        PositionReport = 29,
        MarketDataSnapshotFullRefresh = 30,
        MarketDataIncrementalRefresh = 31,
        MarketDataIncrementalRefreshSingle = 32,
        MarketDataOIIncrementalRefreshSingle = 33,
        OrdersRequest = 40,
        OrderReport = 41,
        OrderRefresh = 42,
        OrderReject = 43,
        TradeReport = 44,
        NewOrder = 45,
        OrderCancelRequest = 46,
        OrderCancelReplaceRequest = 47,
        ResetAccountRequest = 48
    }
}
