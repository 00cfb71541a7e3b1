using System.Globalization;

/// <summary>
/// The assembly's string hider: the settings ask it for their strings by number. Only its called
/// signature is here; it hands back the number as text and decodes nothing.
/// </summary>
internal static class StringTable
{
	internal static string bx(int id) => id.ToString(CultureInfo.InvariantCulture);
}
