using System.Threading;
using IBApi;

namespace BRARIVIA.InteractiveBrokers2
{
	/// <summary>
	/// The connection: the socket to the broker's host program, and the reader thread that hands its answers on.
	/// </summary>
	public partial class IBConnector
	{
		protected override void OnConnect()
		{
			base.OnConnect();

			_isConnectionError = false;
			_subscriptionTracker = new SubscriptionTracker();
			_subscriptionTracker.NewMessage += Enqueue;
			_eClientSocket = new IbApiClient(_subscriptionTracker, _noOpSignal);
			_eClientSocket.Connect(_host, _port, _clientId);

			var reader = new EReader(_eClientSocket.ClientSocket, _readerSignal);
			reader.Start();

			_readerCancellation = new CancellationTokenSource();
			var cancellation = _readerCancellation.Token;
			_readerThread = new Thread(() =>
				{
					while (!cancellation.IsCancellationRequested)
					{
						_readerSignal.waitForSignal();
						if (!cancellation.IsCancellationRequested)
							reader.processMsgs();
					}
				})
				{ IsBackground = true, Name = nameof(IBConnector) };
			_readerThread.Start();
		}

		/// <summary>
		/// Stops the reader and closes the socket; after a connection error the base connects again.
		/// </summary>
		private void StopMessageHandler()
		{
			_readerCancellation?.Cancel();
			_readerSignal.issueSignal();

			if (_eClientSocket != null && _eClientSocket.IsConnected2())
				_eClientSocket.Disconnect();

			_marketDepthAggregator.Reset();
			OnDisconnected(_isConnectionError);
		}
	}
}
