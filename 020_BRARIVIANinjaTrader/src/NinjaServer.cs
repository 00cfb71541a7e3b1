/*
 * Runs a loopback TCP server on port 61883. StartListening binds the listener and starts a
 * background accept thread. Each accepted client is wrapped in a NinjaServerConnection whose
 * events are relayed through this class's events, and StopServer stops the listener and closes
 * every tracked connection. The tracking list _toClose is locked because the accept thread adds to
 * it while StopServer enumerates and clears it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using OBVENO.DataFeedsCore;

namespace BRARIVIA.NinjaTrader
{
	public class NinjaServer
	{
		private TcpListener _listener;
		private bool _isActive;
		public static bool IsNinja8;

		public List<NinjaServerConnection> Connections = new List<NinjaServerConnection>();

		private List<NinjaServerConnection> _toClose = new List<NinjaServerConnection>();
		private Thread _receiveThread;
		private CancellationTokenSource _tokenSource;

		private NinjaConnector _connector;

		private TcpClient _client;

		public event Action<List<string>> OnNewPortfolio;

		public event Action<List<string>> OnNewPositions;

		public event Action<List<string>> OnNewOrders;

		public event Action<List<string>> OnNewTrades;

		public event Action<string, double> OnChangeBalance;

		public event Action<IEnumerable<MarketDepth>> MarketDepthsUpdate;

		public event Action<IEnumerable<Trade>> NewTrades;

		public event Action<MarketDepth> BestBidAskUpdates;

		public void StartListening(NinjaConnector connector)
		{
			_connector = connector;
			// Any startup error, such as the port already being bound, is swallowed, leaving no
			// accept thread running.
			try
			{
				var address = IPAddress.Parse("127.0.0.1");
				_listener = new TcpListener(address, 61883);
				_listener.Start();
				_isActive = true;
				_tokenSource = new CancellationTokenSource();
				_receiveThread = new Thread(Listen) {IsBackground = true};
				_receiveThread.Start();
			}
			catch { }
		}

		private void Listen()
		{
			try
			{
				var token = _tokenSource.Token;
				while (_isActive && !token.IsCancellationRequested)
				{
					try
					{
						_client = _listener.AcceptTcpClient();
						var connection = new NinjaServerConnection(_client, _connector);
						connection.OnNewPortfolio += s => OnNewPortfolio?.Invoke(s);
						connection.OnNewPositions += HandleNewPositions;
						connection.OnNewOrders += HandleNewOrders;
						connection.OnNewTrades += s => OnNewTrades?.Invoke(s);
						connection.OnChangeBalance += (s, d) => OnChangeBalance?.Invoke(s, d);
						// Unlike the lambdas above, these three lines copy the server's handler
						// lists as they stand at accept time, so handlers added to the server
						// later never receive this connection's data.
						connection.NewTrades += NewTrades;
						connection.BestBidAskUpdates += BestBidAskUpdates;
						connection.MarketDepthsUpdate += MarketDepthsUpdate;
						connection.Start();

						lock (_toClose)
							_toClose.Add(connection);
					}
					catch (Exception)
					{
						// Stopping the listener makes AcceptTcpClient throw, and this break ends
						// the accept loop.
						break;
					}
				}
			}
			catch { }
		}

		public void StopServer()
		{
			try
			{
				// If StartListening never created the listener, the resulting exception is
				// reported through the connector's message log rather than thrown.
				_listener.Stop();
			}
			catch (Exception ex)
			{
				_connector.AddMsg("[TcpServer]: " + ex.Message);
			}

			_tokenSource?.Cancel();
			lock (_toClose)
			{
				foreach (var connection in _toClose)
					connection.CloseConnection(true);
				_toClose.Clear();
			}
		}

		private void HandleNewPositions(List<string> s)
		{
			OnNewPositions?.Invoke(s);
		}

		private void HandleNewOrders(List<string> s)
		{
			OnNewOrders?.Invoke(s);
		}
	}
}
