/// <summary>
/// Whether an instrument's data can come through a connector (DataFeedConnectorManager): None when
/// no connector may serve it, else the state of the connection that serves it.
/// </summary>
internal enum ConnectionState2
{
	None,
	Connected,
	Disconnected,
	Connecting,
	Disconnecting,
	ConnectionLost,
}
