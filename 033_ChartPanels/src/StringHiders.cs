using System.Globalization;

// The program's string hiders: only their called form. No text is decoded; each is given back as its number.
internal static class EmbeddedStringLoader
{
	internal static string Lookup(int id) => id.ToString(CultureInfo.InvariantCulture);

	internal static string Lookup2(int id) => id.ToString(CultureInfo.InvariantCulture);
}

internal static class LocalizationHelper
{
	internal static string Lookup(int id) => id.ToString(CultureInfo.InvariantCulture);
}
