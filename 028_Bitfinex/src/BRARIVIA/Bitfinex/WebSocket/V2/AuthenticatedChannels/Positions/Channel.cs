using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Positions;

/// <summary>
/// The authenticated channel's positions: the snapshot ("ps"), new, update and close.
/// </summary>
internal class Channel : PrivateDataChannel<Update, Snapshot, ConverterUpdate, ConverterSnapshot>
{
	public Channel() : base(MessageChannelTypes.PositionSnapshot, MessageChannelTypes.PositionUpdate, "ps", "pn", "pu", "pc")
	{
	}
}

/// <summary>
/// One changed position.
/// </summary>
internal class Update : PositionData
{
	public Update() : base(MessageChannelTypes.PositionUpdate)
	{
	}
}
