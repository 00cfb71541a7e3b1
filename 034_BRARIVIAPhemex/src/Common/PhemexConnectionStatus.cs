/*
 * Lists the connection states a Phemex client can report.
 */
namespace BRARIVIA.Phemex.Common
{
    public enum PhemexConnectionStatus
    {
        None,
        Offline,
        Connecting,
        Working,
        Disconnecting
    }
}
