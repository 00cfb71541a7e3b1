// Stand-in for NinjaTrader.Client (Client, the automated-trading interface of the NinjaTrader host
// program): the calls 020 makes. No host program runs here, so it reports no connection, no
// positions and no P&L, and takes each command without sending it anywhere.
namespace NinjaTrader.Client
{
	using System;

	public class Client
	{
		/// <summary>0 when connected to the host program, -1 when not.</summary>
		public int Connected(int showMessage) => -1;

		public int ConfirmOrders(int confirm) => 0;

		public double RealizedPnL(string account) => 0d;

		public int MarketPosition(string instrument, string account) => 0;

		public double AvgEntryPrice(string instrument, string account) => 0d;

		public string NewOrderId() => Guid.NewGuid().ToString("N");

		public int Command(string command, string account, string instrument, string action, int quantity, string orderType,
			double limitPrice, double stopPrice, string timeInForce, string oco, string orderId, string strategy, string strategyId) => 0;

		public int TearDown() => 0;
	}
}
