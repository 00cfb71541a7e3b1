namespace BRARIVIA.Localization;

/// <summary>
/// Looks a text up by its resource key, as in <c>K.GetString(nameof(ContentAndKeyMultiConverter))</c>.
/// </summary>
public static class K
{
    public static string GetString(string key) => Strings.ResourceManager.GetString(key);
}
