namespace Utils.Common.Network.Client
{
	public enum ConnectionStates
	{
		Disconnected,
		Closed = Disconnected,
		Connecting,
		Connected,
		Open = Connected,
		Disconnecting,

		/// <summary>
		/// The connection ended without a disconnect being asked for.
		/// </summary>
		ConnectionLost
	}
}
