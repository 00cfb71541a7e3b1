// Stand-in for the IB API client library (IBApi): the callbacks through which the stand-in socket answers.
namespace IBApi
{
	/// <summary>
	/// This declares only the callbacks the stub socket calls; IB's EWrapper has many more, such as
	/// tickPrice, that a real wrapper must implement.
	/// </summary>
	public interface EWrapper
	{
		void error(System.Exception e);

		void error(string str);

		void error(int id, int errorCode, string errorMsg);

		void nextValidId(int orderId);

		void managedAccounts(string accountsList);

		void connectionClosed();

		void contractDetails(int reqId, ContractDetails contractDetails);

		void contractDetailsEnd(int reqId);

		void orderStatus(int orderId, string status, double filled, double remaining, double avgFillPrice, int permId,
			int parentId, double lastFillPrice, int clientId, string whyHeld, double mktCapPrice);

		void openOrder(int orderId, Contract contract, Order order, OrderState orderState);

		void openOrderEnd();

		void completedOrder(Contract contract, Order order, OrderState orderState);

		void completedOrdersEnd();

		void execDetails(int reqId, Contract contract, Execution execution);

		void execDetailsEnd(int reqId);

		void position(string account, Contract contract, double pos, double avgCost);

		void positionEnd();

		void accountSummary(int reqId, string account, string tag, string value, string currency);

		void accountSummaryEnd(int reqId);

		void pnl(int reqId, double dailyPnL, double unrealizedPnL, double realizedPnL);

		void pnlSingle(int reqId, int pos, double dailyPnL, double unrealizedPnL, double realizedPnL, double value);

		void receiveFA(int faDataType, string faXmlData);

		void tickByTickAllLast(int reqId, int tickType, long time, double price, int size);

		void tickByTickBidAsk(int reqId, long time, double bidPrice, double askPrice, int bidSize, int askSize);

		void updateMktDepth(int tickerId, int position, int operation, int side, double price, int size);
	}
}
