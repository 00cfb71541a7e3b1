/*
 * Lifecycle states for a connection: None, Offline, Connecting, Working and Disconnecting.
 */
namespace BRARIVIA.Whitebit;
public enum WhitebitConnectionStatus
{
    None,
    Offline,
    Connecting,
    Working,
    Disconnecting,
}
