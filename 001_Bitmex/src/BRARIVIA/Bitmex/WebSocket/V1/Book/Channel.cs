namespace BRARIVIA.Bitmex.WebSocket.V1.Book;

/// <summary>
/// Channel bound to the "orderBookL2" table (the order book, level by level).
/// </summary>
internal class Channel : TypedChannel<Update>
{
	public override string TableName { get; } = "orderBookL2";
}
