using System.Net;

internal static class HtmlExtensions
{
	/// <summary>
	/// The text with HTML's special characters written as entities.
	/// </summary>
	public static string HtmlEncode(this string value) => WebUtility.HtmlEncode(value);
}
