namespace BRARIVIA.Bitmex.WebSocket.Common;

/// <summary>
/// Names of the fields that open a reply to an operation on the stream.
/// </summary>
internal static class OperationErrorMessage
{
	public static class Fields
	{
		public const string Info = "info";
		public const string Success = "success";
		public const string Error = "error";
		public const string Subscribe = "subscribe";
	}
}
