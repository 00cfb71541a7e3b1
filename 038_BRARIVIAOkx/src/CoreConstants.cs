namespace BRARIVIA.Okx;

/// <summary>
/// The exchange's REST address, which the connector's relative request paths resolve against.
/// </summary>
internal static class CoreConstants
{
    public const string ExchangeRestApi = "https://www.okx.com";

    /// <summary>The exchange's public and private stream addresses.</summary>
    public const string ExchangePublicWs = "wss://ws.okx.com:8443/ws/v5/public";

    public const string ExchangePrivateWs = "wss://ws.okx.com:8443/ws/v5/private";
}
