/*
 * Builds a Notification from a positional array, reading slots 0, 1, 4, 6 and 7, and keeps slot 4
 * as the raw token in Data.
 */
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders;

internal class NotificationConverter : RecordConverter<Notification>
{
	public override object CreateRecord(JArray array)
	{
		var response = new Notification
		{
			Id = (long?) array[0],
			CommandName = (string) array[1],
			Data = array[4],
			Status = (string) array[6],
			Message = (string) array[7],
			OrderExtId = TryGetExtId(array)
		};
		return response;
	}

	/// <summary>
	/// Returns the third item of slot 4 when that slot is an array of at least three items, so [x,
	/// y, 42] gives 42. Otherwise it returns null.
	/// </summary>
	private static long? TryGetExtId(JArray array)
	{
		if (array.Count < 5) return null;
		if (array[4] is not JArray np || np.Count < 3) return null;
		return (long?)array[4][2];
	}
}
