namespace BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order;

/// <summary>
/// Channel bound to the "order" table (the account's orders).
/// </summary>
internal class Channel : TypedChannel<Update>
{
	public override string TableName { get; } = "order";
}
