/*
 * Defines connection states in which Connected and Disconnected are aliases that share the numeric
 * values of Working and Offline, so they compare equal to them.
 */
namespace BRARIVIA.Bitget
{
    public enum BitgetConnectionStatus
    {
        None = 0,

        Offline = 1,

        Connecting = 2,

        Working = 3,

        Disconnecting = 4,

        Connected = Working,

        Disconnected = Offline
    }
}
