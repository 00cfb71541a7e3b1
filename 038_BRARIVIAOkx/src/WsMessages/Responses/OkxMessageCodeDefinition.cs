namespace BRARIVIA.Okx.WsMessages.Responses;

/// <summary>
/// The code and the event the connector compares the stream's replies with.
/// </summary>
public static class OkxMessageCodeDefinition
{
    /// <summary>The code of a request that succeeded.</summary>
    public const string SubscribeSucceed = "0";

    /// <summary>The event of a reply that reports an error.</summary>
    public const string TwoFaError = "error";
}
