using System.Globalization;

/// <summary>
/// The assembly's string hider: the files ask it for their strings by number. Only its called signatures are
/// here; they hand back the number as text and decode nothing.
/// </summary>
internal static class StringTable
{
	internal static string nl(int id) => id.ToString(CultureInfo.InvariantCulture);

	internal static string GetString(int id) => id.ToString(CultureInfo.InvariantCulture);
}
