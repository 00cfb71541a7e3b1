namespace BRARIVIA.Localization;

/// <summary>
/// Looks a text up by its resource name, as in <c>Language.t(nameof(Strings.BothLimits))</c>.
/// </summary>
public static class Language
{
    public static string t(string name) => Strings.ResourceManager.GetString(name);
}
