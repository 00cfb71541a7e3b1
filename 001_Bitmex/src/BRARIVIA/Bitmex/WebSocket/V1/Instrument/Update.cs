using BRARIVIA.Bitmex.SystemMessages;
using BRARIVIA.Bitmex.WebSocket.Common;

namespace BRARIVIA.Bitmex.WebSocket.V1.Instrument;

/// <summary>
/// Message of the channel's table: how its rows change (partial, insert, update, delete) and the rows.
/// </summary>
internal class Update : BaseUpdate<Data>
{
	public Update() : base(MessageChannelTypes.InstrumentUpdate)
	{
	}
}
