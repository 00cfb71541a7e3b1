/*
 * Names the connection states a client can report, including connecting and disconnecting.
 */
namespace BRARIVIA.Ftx;

public enum FtxConnectionStatus
{
    None,
    Offline,
    Connecting,
    Working,
    Disconnecting,
}
