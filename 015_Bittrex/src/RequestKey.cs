/*
 * A value key built from a request URI, payload, secret key and nonce.
 */
using System;

internal struct RequestKey : IEquatable<RequestKey>
{
	public RequestKey(string requestUri, string payload, string secretApiKey, int nonceValue)
	{
		RequestUri = requestUri;
		Payload = payload;
		SecretApiKey = secretApiKey;
		NonceValue = nonceValue;
	}

	private readonly string RequestUri;
	private readonly string Payload;
	private readonly string SecretApiKey;
	private readonly int NonceValue;

	public readonly string Primary() => RequestUri;
	public readonly string Secondary() => Payload;
	public readonly string Tertiary() => SecretApiKey;
	public readonly int Rank() => NonceValue;

	/// <summary>
	/// Joins the four values with "|"; for example, "u", "p", "s" and 5 give "u|p|s|5".
	/// </summary>
	public string Describe() => $"{Primary()}|{Secondary()}|{Tertiary()}|{Rank()}";

	public static bool operator ==(RequestKey left, RequestKey right) => left.Equals(right);
	public static bool operator !=(RequestKey left, RequestKey right) => !(left == right);

	/// <summary>
	/// The `as` cast gives null for a null or non-RequestKey object, so the result is false.
	/// </summary>
	public override bool Equals(object obj) => (obj as RequestKey?)?.Equals(this) == true;
	/// <summary>
	/// The hash code and equality both depend on this joined string, so equal keys always hash
	/// alike.
	/// </summary>
	public override int GetHashCode() => Describe().GetHashCode();

	public bool Equals(RequestKey other) => other.Describe() == Describe();
}
