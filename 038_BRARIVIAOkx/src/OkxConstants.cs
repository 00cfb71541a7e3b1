namespace BRARIVIA.Okx;

/// <summary>
/// The headers of a signed REST request.
/// </summary>
internal static class OkxConstants
{
    public const string ApiKeyHeader = "OK-ACCESS-KEY";

    public const string SignHeader = "OK-ACCESS-SIGN";

    public const string PassPhraseHeader = "OK-ACCESS-PASSPHRASE";

    public const string TimestampHeader = "OK-ACCESS-TIMESTAMP";

    /// <summary>The time after which the exchange drops the request.</summary>
    public const string ExpTimeHeader = "expTime";
}
