/*
 * URL-safe Base64 helpers, plus the description filter and product-to-exchange lookup used by
 * ToTradingSymbol.
 */
using System;
using System.Linq;
using com.dxfeed.ipf;
using Utils.Common;

internal static partial class ProfileExtensions
{
	public static string ToUrlSafeBase64(this string s) => s == null
		? throw new ArgumentNullException(nameof(s))
		: s.ToBytes().ToUrlSafeBase64();

	/// <summary>
	/// Standard Base64 with '=' padding trimmed and '+' and '/' replaced: "ab+/cd==" becomes
	/// "ab-_cd".
	/// </summary>
	public static string ToUrlSafeBase64(this byte[] s) => s == null
		? throw new ArgumentNullException(nameof(s))
		: s.ToBase64().TrimEnd('=').Replace('+', '-').Replace('/', '_');

	private static bool Filter(this InstrumentProfile s, string[] words)
	{
		if (s == null)
			throw new ArgumentNullException(nameof(s));

		if (words == null)
			throw new ArgumentNullException(nameof(words));

		if (words.Length != 3)
			return false;

		var description = s.GetDescription().ToLowerInvariant();

		// Any _messagesToRemove entry found in the lower-cased description rejects the profile.
		return _messagesToRemove.All(message => !description.Contains(message));
	}

	private static string GetDxfExchange(this string s)
	{
		if (s == null)
			throw new ArgumentNullException(nameof(s));

		return _productExchanges.TryGetValue(s, out var exchange)
			? exchange
			: s;
	}
}
