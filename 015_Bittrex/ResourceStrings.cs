/// <summary>
/// Hider of the part's texts. Only the signature its callers use: it gives the number back as
/// text, it decodes nothing.
/// </summary>
internal static class ResourceStrings
{
	public static string eu(int number) => number.ToString();
}
