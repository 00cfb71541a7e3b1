namespace BRARIVIA.RenvaTia;

/// <summary>
/// Where the connector is in its session: Offline until OnConnect, Connecting through the login and
/// the first requests, Working once connected, Disconnecting while OnDisconnect stops the socket.
/// </summary>
public enum RenvaTiaConnectionStatus
{
    Offline,
    Connecting,
    Working,
    Disconnecting
}
