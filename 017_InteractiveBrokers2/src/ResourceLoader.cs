/// <summary>
/// The hider of the part's texts: its texts are not in the sources, so a text is given back as its number.
/// </summary>
internal static class ResourceLoader
{
	public static string ResolveString(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
