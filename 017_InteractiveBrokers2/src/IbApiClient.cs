/*
 * Thin front for the IB API client socket: each method writes a debug log entry with its key
 * arguments and then forwards the call to the EClientSocket built in the constructor. Requests go
 * out through these methods, while replies come back as callbacks on the SubscriptionTracker
 * passed in as the wrapper, matched to requests by the ids given here. Connect has to run before
 * any request can reach the server.
 */
using System.Collections.Generic;
using IBApi;
using BRARIVIA.InteractiveBrokers2;
using Utils.Common.Logging;

internal sealed class IbApiClient
{
    /// <summary>
    /// Visible to the whole assembly and not readonly, so other code can reach the socket directly
    /// and skip the logging done here.
    /// </summary>
    internal EClientSocket ClientSocket;

    /// <summary>
    /// The tracker becomes the socket's callback target, and the signal object is handed to it as
    /// its reader signal.
    /// </summary>
    public IbApiClient(SubscriptionTracker wrapper, NoOpReaderSignal signal)
        => ClientSocket = new EClientSocket(wrapper, signal);

    public void CloseConnection()
    {
        LoggerHelper.LogDebug(this);
        ClientSocket.Close();
    }

    public void Connect(string host, int port, int clientId)
    {
        LoggerHelper.LogDebug(this, $"HostName: {host}, port: {port}, ClientId: {clientId}");
        // clientId tells this connection apart from other clients attached to the same host and
        // port.
        ClientSocket.eConnect(host, port, clientId);
    }

    public void Disconnect()
    {
        LoggerHelper.LogDebug(this);
        ClientSocket.eDisconnect(true);
    }

    public bool IsConnected2() => ClientSocket.IsConnected();

    public void RequestMarketDataType(int marketDataType)
    {
        LoggerHelper.LogDebug(this, $"MDT: {marketDataType}");
        ClientSocket.reqMarketDataType(marketDataType);
    }

    public void RequestTickByTickData(int tickerId, Contract contract, string tickType, int numberOfTicks,
        bool ignoreSize)
    {
        // Reads contract.LocalSymbol for the log, so a null contract throws here before anything
        // is sent; the same holds for the depth and contract detail requests.
        LoggerHelper.LogDebug(this,
            $"TickerId: {tickerId}, Symbol: {contract.LocalSymbol}, TickType: {tickType}, NumOfTicks: {numberOfTicks}");

        ClientSocket.reqTickByTickData(tickerId, contract, tickType, numberOfTicks, ignoreSize);
    }

    public void RequestMarketDepth(int tickerId, Contract contract, int numberOfRows, bool isSmartDepth,
        List<TagValue> options)
    {
        LoggerHelper.LogDebug(this, $"TickerId: {tickerId}, Symbol: {contract.LocalSymbol}, Rows: {numberOfRows}");
        ClientSocket.reqMarketDepth(tickerId, contract, numberOfRows, isSmartDepth, options);
    }

    public void PlaceOrder(int id, Contract contract, Order order)
    {
        LoggerHelper.LogDebug(this, $"OrderId: {id}");
        ClientSocket.placeOrder(id, contract, order);
    }

    public void CancelOrder(int id)
    {
        LoggerHelper.LogDebug(this, $"OrderId: {id}");
        ClientSocket.cancelOrder(id);
    }

    public void RequestContractDetails(int reqId, Contract contract)
    {
        LoggerHelper.LogDebug(this, $"ReqId: {reqId}, Symbol: {contract.LocalSymbol}");
        // Sends the result of ContractForRequest instead of the contract as passed, while the log
        // still shows the caller's LocalSymbol.
        ClientSocket.reqContractDetails(reqId, contract.ContractForRequest());
    }

    public void RequestFa(int reqId)
    {
        LoggerHelper.LogDebug(this,
            $"Request ReqAccountSummaryEvent, ReqId = {reqId}");
        ClientSocket.requestFA(2);
    }

    public void RequestPositions()
    {
        LoggerHelper.LogDebug(this);
        ClientSocket.reqPositions();
    }

    public void RequestPnLSingle(int reqId, string account, string modelCode, int conid)
    {
        LoggerHelper.LogDebug(this, $"Request ReqPositionSingle, ReqId = {reqId}, Account = {account}, ModelCode = {modelCode}, ConId = {conid}");
        ClientSocket.reqPnLSingle(reqId, account, modelCode, conid);
    }

    public void RequestCompletedOrders()
    {
        LoggerHelper.LogDebug(this);
        // false asks for completed orders from every source rather than only those placed through
        // the API.
        ClientSocket.reqCompletedOrders(false);
    }

    public void RequestAllOpenOrders()
    {
        LoggerHelper.LogDebug(this);
        ClientSocket.reqAllOpenOrders();
    }

    public void RequestExecutions(int reqId)
    {
        LoggerHelper.LogDebug(this, $"ReqId: {reqId}");
        // A fresh ExecutionFilter sets no criteria, so no execution is filtered out.
        ClientSocket.reqExecutions(reqId, new ExecutionFilter());
    }

    public void RequestAccountSummary(int reqId, string group, string tags)
    {
        LoggerHelper.LogDebug(this, $"ReqId: {reqId}, {nameof(group)}: {group}, {nameof(tags)}: {tags}");
        ClientSocket.reqAccountSummary(reqId, group, tags);
    }

    public void RequestPnL(int reqId, string account, string modelCode)
    {
        LoggerHelper.LogDebug(this, $"ReqId: {reqId}, {nameof(account)}: {account}, {nameof(modelCode)}: {modelCode}");
        ClientSocket.reqPnL(reqId, account, modelCode);
    }
}
