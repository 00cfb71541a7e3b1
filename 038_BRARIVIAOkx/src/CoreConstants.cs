namespace BRARIVIA.Okx;

/// <summary>
/// The exchange's REST address, which the connector's relative request paths resolve against.
/// </summary>
internal static class CoreConstants
{
    public const string ExchangeRestApi = "https://www.okx.com";
}
