/*
 * A trade channel typed to Update payloads; its table name comes from StringLookup.
 */
namespace BRARIVIA.Bitmex.WebSocket.V1.Trade
{
	internal class Channel : TypedChannel<Update>
	{
		public override string TableName => StringLookup.ls(-770920174);
	}
}
