namespace BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Position;

/// <summary>
/// Channel bound to the "position" table (the account's positions).
/// </summary>
internal class Channel : TypedChannel<Update>
{
	public override string TableName { get; } = "position";
}
