/// <summary>
/// Names of the HTTP headers the platform sends to its account server.
/// </summary>
internal static class HeaderName
{
	/// <summary>
	/// Carries the account's API key, the same key other requests send as the "apikey" parameter.
	/// </summary>
	public const string ApiKey = "apikey";
}
