/*
 * Connection lifecycle states; Disconnected is explicitly 0, so it is the default value.
 */
namespace BRARIVIA.Platform.ViewModels.Connections
{
    public enum ConnectionState
    {
        Disconnected = 0,
        Connected,
        Connecting,
        Disconnecting
    }
}
