namespace BRARIVIA.Bitmex.WebSocket.Common;

internal partial class ErrorMessage
{
	/// <summary>
	/// Names of the fields of a table message that the message converter reads.
	/// </summary>
	public static class Fields
	{
		public const string Table = "table";
		public const string Action = "action";
	}
}
