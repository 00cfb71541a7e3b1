namespace BRARIVIA.Core.Server;

/// <summary>
/// Media types the server requests name.
/// </summary>
public static class HttpMediaTypes
{
    public const string ApplicationJson = "application/json";
}
