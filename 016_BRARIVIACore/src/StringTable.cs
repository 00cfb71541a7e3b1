using System.Globalization;

/// <summary>
/// The assembly's string hider: the files ask it for their strings by number. Only its signature
/// is here; it hands back the number as text and decodes nothing.
/// </summary>
internal static class StringTable
{
	internal static string bsp(int id) => id.ToString(CultureInfo.InvariantCulture);

	internal static string Get(int id) => id.ToString(CultureInfo.InvariantCulture);
}
