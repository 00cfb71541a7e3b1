/*
 * Regex checks on strings; a null value makes Regex.IsMatch throw ArgumentNullException.
 */
using System.Text.RegularExpressions;

internal static partial class ValidationExtensions2
{
	public static bool MatchesPrimaryPattern(this string value)
	{
		return Regex.IsMatch(value, "^\\d+$", RegexOptions.IgnoreCase);
	}

	public static bool MatchesSecondaryPattern(this string value)
	{
		return Regex.IsMatch(value, "^[\\w!#$%&'*+\\-/=?\\^_`{|}~]+(\\.[\\w!#$%&'*+\\-/=?\\^_`{|}~]+)*@((([\\-\\w]+\\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\\.){3}[0-9]{1,3}))$", RegexOptions.IgnoreCase);
	}
}
