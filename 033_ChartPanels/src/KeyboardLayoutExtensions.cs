using System.Linq;

/// <summary>
/// Search texts typed with the Russian keyboard layout on, read as the keys pressed on the English
/// one (so "ьфсв" finds "macd").
/// </summary>
internal static class KeyboardLayoutExtensions
{
	private const string Russian = "йцукенгшщзхъфывапролджэячсмитьбюё";
	private const string English = "qwertyuiop[]asdfghjkl;'zxcvbnm,.`";

	public static string ToEnglish(this string text) =>
		text == null ? null : new string(text.Select(ToEnglish).ToArray());

	private static char ToEnglish(char c)
	{
		var index = Russian.IndexOf(char.ToLowerInvariant(c));
		if (index < 0)
			return c;
		return char.IsUpper(c) ? char.ToUpperInvariant(English[index]) : English[index];
	}
}
