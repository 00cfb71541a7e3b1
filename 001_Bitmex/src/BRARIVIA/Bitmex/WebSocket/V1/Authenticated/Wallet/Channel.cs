namespace BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Wallet;

/// <summary>
/// Channel bound to the "wallet" table (the account's balance).
/// </summary>
internal class Channel : TypedChannel<Update>
{
	public override string TableName { get; } = "wallet";
}
