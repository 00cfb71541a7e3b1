namespace BRARIVIA.Phemex;

using OBVENO.DataFeedsCore;
using BRARIVIA.Phemex.Common;
using System.Threading.Tasks;

public partial class PhemexConnector : AsyncConnector<string, string>
{
	/// <summary>
	/// Runs once per drop: the first call marks the connector offline, so later calls return at the
	/// early check without raising errors or disconnect events again.
	/// </summary>
	public async void SetConnectionStatusAsync(bool isUp)
	{
		if (Status == PhemexConnectionStatus.Offline)
		{
			return;
		}

		bool disconnected = Status == PhemexConnectionStatus.Working | isUp;
		Status = PhemexConnectionStatus.Offline;
		await SwitchToConnectorThreadAsync();
		if (lastError != null)
		{
			Status = PhemexConnectionStatus.Offline;
			RaiseError(lastError);
			lastError = null;
		}

		OnAllWebsocketsClose();
		OnDisconnected(disconnected);
	}

	/// <summary>
	/// When the newest public socket refuses the subscription, a free socket is started and the
	/// subscription is retried on whichever socket is then last.
	/// </summary>
	private async Task TrySubscribeTickAsync(string instId, string productType)
	{
		if (!_publicPhemexWebsocket[_publicPhemexWebsocket.Count -1].TryAddSubscription(instId, productType))
		{
			await RestartWebsocketOnFreeAsync();
			_publicPhemexWebsocket[_publicPhemexWebsocket.Count -1].TryAddSubscription(instId, productType);
		}
	}
}
