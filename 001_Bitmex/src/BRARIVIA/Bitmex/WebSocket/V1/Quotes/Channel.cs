/*
 * Typed channel that subscribes to the "quote" table and carries Update messages.
 */
namespace BRARIVIA.Bitmex.WebSocket.V1.Quotes
{
    internal class Channel : TypedChannel<Update>
    {
        public override string TableName { get; } = "quote";
    }
}
