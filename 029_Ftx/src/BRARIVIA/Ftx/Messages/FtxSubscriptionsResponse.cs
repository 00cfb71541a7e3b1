namespace BRARIVIA.Ftx.Messages
{
	/// <summary>
	/// A data message of a subscribed channel ("partial" or "update"); the derived classes carry its "data".
	/// </summary>
	public class FtxSubscriptionsResponse : FtxWsResponse
	{
	}
}
