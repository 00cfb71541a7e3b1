namespace BRARIVIA.Platform.Settings.Charting
{
    /// <summary>
    /// An enum value listed as a settings entry; the settings list shows it with the expandable
    /// template.
    /// </summary>
    public sealed class EnumValueItem
    {
    }
}
