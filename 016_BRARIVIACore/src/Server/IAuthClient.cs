/*
 * Client of the auth server. It holds the login, the password, the kick-session flag and the user
 * key. It reports State and SessionToken, with StateChanged firing with a text on each change.
 * System messages arrive through NewSystemMessage, and MarkMessage reports the user's action on
 * one.
 */
namespace BRARIVIA.Core.Server;

using System;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network.Client;

public interface IAuthClient : IClient<Auth.Request, Auth.Response>, IClient, ILoggerSource
{
    string Login { get; set; }

    string Password { get; set; }

    bool KickSession { get; set; }

    byte[] UserKey { get; set; }

    IdGenerator IdGenerator { get; }

    ServerConnectorStates State { get; }

    string SessionToken { get; }

    event Action<ServerConnectorStates, string> StateChanged;

    event Action<SystemMessage> NewSystemMessage;

    void Reconnect();

    void MarkMessage(SystemMessage message, SystemMessageStates state);
}
