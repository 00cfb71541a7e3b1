/*
 * Connection and login states, including the reasons a session ends or is refused.
 */
namespace BRARIVIA.Core.Server;

public enum ServerConnectorStates
{
    LoggedOut,
    LoggedIn,
    LoginFailed,
    Failed,
    ConnectionLost,
    Kicked,
    OutdatedVersion,
    AccountExpired,
    LimitedConnection,
    MultipleConnection,
    MaintenanceMode
}
