using System.Globalization;

/// <summary>
/// The assembly's string hiders: the files ask them for their strings by number. Only their
/// signatures are here; they hand back the number as text and decode nothing.
/// </summary>
internal static class StringLookup
{
	internal static string Get(int id) => id.ToString(CultureInfo.InvariantCulture);

	internal static string ls(int id) => id.ToString(CultureInfo.InvariantCulture);
}

internal static class StringTable
{
	internal static string ls(int id) => id.ToString(CultureInfo.InvariantCulture);
}
