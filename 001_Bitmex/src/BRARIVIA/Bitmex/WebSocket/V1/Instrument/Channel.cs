/*
 * Typed channel that subscribes to the "instrument" table and carries Update messages.
 */
namespace BRARIVIA.Bitmex.WebSocket.V1.Instrument
{
    internal class Channel : TypedChannel<Update>
    {
        public override string TableName { get; } = "instrument";
    }
}
