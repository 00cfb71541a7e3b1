namespace BRARIVIA.Core.Server;

/// <summary>
/// Where the platform's own server is reached. It points at this machine, where the loopback
/// stand-in of the server (stubs/PlatformServer) listens.
/// </summary>
public static class ServerConstants
{
    public const string BetaServerEndPoint = "127.0.0.1:7443";
}
