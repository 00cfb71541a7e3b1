using System;

namespace BRARIVIA.Bitmex;

public partial class BitmexConnector
{
	/// <summary>
	/// The REST side of a connection: commands go to the exchange's host (the stream address's
	/// host and port), signed with the key and secret; every answer comes back as a message of the
	/// connector's queue.
	/// </summary>
	private void PrepareRestService()
	{
		var restService = new CommandBatcher(new Uri(Address).Authority, Key, Secret);
		restService.ParentLoggerSource = this;
		restService.SetFlushInterval(CommandProcessorInterval);
		restService.AddResponseHandler(Enqueue);
		restService.AddErrorHandler(OnErrorResponse);
		_restService = restService;
	}

	private void StopRestService()
	{
		_restService?.Dispose();
		_restService = null;
	}
}
