namespace BRARIVIA.Core.Server.Auth;

/// <summary>
/// Names of the features that the server grants through service roles.
/// </summary>
public static class ServiceFeatureNames
{
	/// <summary>
	/// Market-data requests to the platform's servers are allowed.
	/// </summary>
	public const string ALLOW_REQUEST = "ALLOW_REQUEST";
}
