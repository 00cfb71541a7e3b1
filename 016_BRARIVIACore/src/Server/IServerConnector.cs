/*
 * Connects to the server at EndPoint using Login and Password, with Connect taking a kickSession
 * flag. State changes and system messages arrive as events. GetCurrentServerAsync asks an endpoint
 * which server serves a login.
 */
namespace BRARIVIA.Core.Server;

using System;
using System.Net;
using System.Threading.Tasks;
using Common;
using Utils.Common.Logging;

public interface IServerConnector : ILoggerSource
{
    EndPoint EndPoint { get; set; }

    string Login { get; set; }

    string Password { get; set; }

    ServerConnectorStates State { get; }

    event Action<ServerConnectorStates, string> StateChanged;

    event Action<SystemMessage> NewSystemMessage;

    void Connect(bool kickSession);

    void Disconnect();

    Task<CurrentServerResponse> GetCurrentServerAsync(EndPoint endPoint, string login);

    void MarkMessage(SystemMessage message, SystemMessageStates state);
}
