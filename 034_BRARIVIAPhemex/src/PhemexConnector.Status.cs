/*
 * Stops the connector's sockets once when the connection status changes, and adds tick
 * subscriptions to the newest public socket.
 */
namespace BRARIVIA.Phemex;

using OBVENO.DataFeedsCore;
using BRARIVIA.Phemex.Common;
using System.Threading.Tasks;

public partial class PhemexConnector : AsyncConnector<string, string>
{
	public async void SetConnectionStatusAsync(bool isUp)
	{
		if (_connectionStatus == PhemexConnectionStatus.Offline)
		{
			return;
		}

		bool disconnected = _connectionStatus == PhemexConnectionStatus.Working | isUp;
		// Set before the await, so a call that arrives in the meantime hits the Offline check
		// above and returns.
		_connectionStatus = PhemexConnectionStatus.Offline;
		await SwitchToConnectorThreadAsync();
		if (_connectionError != null)
		{
			_connectionStatus = PhemexConnectionStatus.Offline;
			RaiseError(_connectionError);
			_connectionError = null;
		}

		StopSockets();
		OnDisconnected(disconnected);
	}

	private async Task TrySubscribeTickAsync(string instId, string productType)
	{
		// If the last socket refuses the subscription, a new connection is made and the add is
		// tried again on whatever socket is then last in the list.
		if (!_publicSockets[_publicSockets.Count -1].TryAddSubscription(instId, productType))
		{
			await CreateWsConnection();
			_publicSockets[_publicSockets.Count -1].TryAddSubscription(instId, productType);
		}
	}
}
