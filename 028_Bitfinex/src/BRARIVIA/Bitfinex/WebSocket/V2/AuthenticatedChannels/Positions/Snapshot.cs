/*
 * Position record tagged with the position snapshot channel type, adding a flags string.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Positions;

internal class Snapshot : PositionData
{
	public Snapshot() : base(SystemMessages.MessageChannelTypes.PositionSnapshot)
	{
	}

	public string Flags { get; set; }
}
