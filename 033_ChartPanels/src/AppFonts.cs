/// <summary>
/// The font family the panels draw their text in.
/// </summary>
internal static class AppFonts
{
    public const string AppFont = "Arial";
}
