/*
 * Extension form of string.IsNullOrEmpty, so a null receiver returns true.
 */
namespace BRARIVIA.Core.Server.Auth;

internal static class StringExtensions
{
	public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
}
