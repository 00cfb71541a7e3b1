/*
 * Implements its EWrapper callbacks by packing each callback's arguments into an IbMessage, or a
 * message class chosen for that callback, and raising NewMessage at once on the thread that made
 * the callback. Callbacks that only mark the end of a list, or a closed connection, carry nothing
 * but a message type. Callbacks that report a single id share ValueMessage and are told apart by
 * that type.
 */
using System;
using IBApi;
using BRARIVIA.InteractiveBrokers2;
using static BRARIVIA.InteractiveBrokers2.IbMessage.MessageTypes;

/// <summary>
/// Receives the socket's callbacks on the reader's thread and hands each on as the connector's message, so the
/// connector handles them on its own thread in the order they came.
/// </summary>
internal sealed class SubscriptionTracker : EWrapper
{
	/// <summary>
	/// Handlers run synchronously inside the callback, so a slow handler holds up the callback's
	/// caller and an exception from a handler reaches it.
	/// </summary>
	public event Action<IbMessage> NewMessage;

	/// <summary>
	/// With no subscriber the message is built and then dropped.
	/// </summary>
	private void Raise(IbMessage message) => NewMessage?.Invoke(message);

	/// <summary>
	/// End markers and ConnectionClosed carry no data, so a bare IbMessage holding only its type is
	/// enough.
	/// </summary>
	private void Raise(IbMessage.MessageTypes type) => Raise(new IbMessage { MessageType = type });

	public void error(Exception e) => Raise(new ExceptionMessage(e));

	/// <summary>
	/// A text-only error is kept apart from coded errors by the ErrorString type, not by its class.
	/// </summary>
	public void error(string str) => Raise(new TextMessage(str, ErrorString));

	public void error(int id, int errorCode, string errorMsg) => Raise(new ErrorCodeMessage(id, errorCode, errorMsg));

	/// <summary>
	/// ValueMessage holds one int whose meaning comes from the type: here it is the next order id,
	/// and for ContractDetailsEnd and ExecDetailsEnd it is the request id.
	/// </summary>
	public void nextValidId(int orderId) => Raise(new ValueMessage(orderId, NextValidId));

	public void managedAccounts(string accountsList) => Raise(new TextMessage(accountsList, ManagedAccounts));

	public void connectionClosed() => Raise(ConnectionClosed);

	public void contractDetails(int reqId, ContractDetails contractDetails) => Raise(new ContractDetailsMessage(reqId, contractDetails));

	public void contractDetailsEnd(int reqId) => Raise(new ValueMessage(reqId, ContractDetailsEnd));

	public void orderStatus(int orderId, string status, double filled, double remaining, double avgFillPrice, int permId,
		int parentId, double lastFillPrice, int clientId, string whyHeld, double mktCapPrice)
		=> Raise(new OrderStatusMessage(orderId, status, filled, remaining, avgFillPrice, permId, parentId, lastFillPrice, clientId, whyHeld, mktCapPrice));

	public void openOrder(int orderId, Contract contract, Order order, OrderState orderState) => Raise(new OpenOrderMessage(orderId, contract, order, orderState));

	public void openOrderEnd() => Raise(OpenOrderEnd);

	public void completedOrder(Contract contract, Order order, OrderState orderState) => Raise(new CompletedOrderMessage(contract, order, orderState));

	public void completedOrdersEnd() => Raise(CompletedOrdersEnd);

	public void execDetails(int reqId, Contract contract, Execution execution) => Raise(new ExecDetailsMessage(reqId, contract, execution));

	public void execDetailsEnd(int reqId) => Raise(new ValueMessage(reqId, ExecDetailsEnd));

	public void position(string account, Contract contract, double pos, double avgCost) => Raise(new PositionMessage(account, contract, pos, avgCost));

	public void positionEnd() => Raise(PositionEnd);

	/// <summary>
	/// AccountSummaryMessage takes the account and tag before the request id, so the arguments are
	/// reordered here.
	/// </summary>
	public void accountSummary(int reqId, string account, string tag, string value, string currency)
		=> Raise(new AccountSummaryMessage(account, tag, reqId, value, currency));

	public void accountSummaryEnd(int reqId) => Raise(AccountSummaryEnd);

	public void pnl(int reqId, double dailyPnL, double unrealizedPnL, double realizedPnL)
		=> Raise(new PortfolioPnLMessage(reqId, dailyPnL, unrealizedPnL, realizedPnL));

	public void pnlSingle(int reqId, int pos, double dailyPnL, double unrealizedPnL, double realizedPnL, double value)
		=> Raise(new PositionPnLMessage(reqId, pos, dailyPnL, unrealizedPnL, realizedPnL, value));

	/// <summary>
	/// Only the XML goes on; its allocation profiles are parsed later, when
	/// ReceiveFaMessage.GetProfiles is called.
	/// </summary>
	public void receiveFA(int faDataType, string faXmlData) => Raise(new ReceiveFaMessage(faXmlData));

	public void tickByTickAllLast(int reqId, int tickType, long time, double price, int size)
		=> Raise(new TickByTickAllLastMessage(reqId, tickType, time, price, size));

	public void tickByTickBidAsk(int reqId, long time, double bidPrice, double askPrice, int bidSize, int askSize)
		=> Raise(new TickByTickBidAskMessage(reqId, time, bidPrice, askPrice, bidSize, askSize));

	public void updateMktDepth(int tickerId, int position, int operation, int side, double price, int size)
		=> Raise(new MarketDepthUpdateMessage(tickerId, position, operation, side, price, size, string.Empty));
}
