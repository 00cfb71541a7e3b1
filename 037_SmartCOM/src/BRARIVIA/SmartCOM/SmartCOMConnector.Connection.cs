using OBVENO.DataFeedsCore;
using Utils.Common.Logging;
using SmartCOM3Lib;

namespace BRARIVIA.SmartCOM
{
	/// <summary>
	/// The session with the SmartCOM server: its events go to the handlers that queue what they carry.
	/// </summary>
	public partial class SmartCOMConnector
	{
		protected override void OnConnect()
		{
			base.OnConnect();

			this.realDisconnect = false;
			this.conn = false;

			// The server carries an order's number as an int (PlaceOrder's last argument, the client number of its
			// reports): the numbers start from the seconds of the Unix time, which an int holds, and grow past the
			// numbers of earlier sessions.
			this.IdGenerator.Reset(DateTimeOffset.UtcNow.ToUnixTimeSeconds());

			this.connector = new StServerClass();
			this.connector.ConfirmConnect += this.c_ConfirmConnectEvent;
			this.connector.Disconnect += this.c_DisconnectEvent;
			this.connector.AddAccountRecord += this.c_AddAccountRecordEvent;
			this.connector.AddCashLimitRecord += this.c_AddCashLimitRecordEvent;
			this.connector.AddPositionRecord += this.c_AddPositionRecordEvent;
			this.connector.AddSymbolsRecord += this.c_AddSymbolsRecordEvent;
			this.connector.AddLastDealReportRecord += this.c_AddLastDealReportRecordEvent;
			this.connector.AddOrdersRecord += this.c_AddOrdersRecordEvent;
			this.connector.OrderCommand += this.c_OrderCommandEvent;
			this.connector.PlaceOrderError += this.c_PlaceOrderErrorEvent;
			this.connector.MoveMissOrderError += this.c_MoveMissOrderErrorEvent;
			this.connector.CancelMissOrderError += this.c_CancelMissOrderErrorEvent;
			this.connector.AddTradesRecord += this.c_AddTradesRecordEvent;
			this.connector.AddQuotesRecord += this.c_AddQuotesRecordEvent;
			this.connector.AddParamsRecord += this.c_AddParamsRecordEvent;

			this.connector.connect(this.Address, (ushort)this.Port, this.Login, this.Password);
		}

		/// <summary>
		/// A disconnect the platform did not ask for is an error, and the base connects again.
		/// </summary>
		private void c_DisconnectEvent (string reason)
		{
			this.LogInfo("(c_DisconnectEvent) {0}", reason);

			if (!this.realDisconnect)
				this.RaiseError(new Exception(reason));

			this.isConnected = false;
			this.OnDisconnected(!this.realDisconnect);
		}
	}
}
