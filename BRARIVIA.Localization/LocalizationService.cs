namespace BRARIVIA.Localization;

/// <summary>
/// Texts looked up by key at run time (<c>LocalizationService.Instance["#Key"]</c>); they stand in
/// <see cref="Strings"/>, under the key without its leading '#'. An unknown key gives itself back.
/// </summary>
public class LocalizationService
{
    public static LocalizationService Instance { get; } = new LocalizationService();

    public string this[string key] => Strings.ResourceManager.GetString(key.TrimStart('#')) ?? key;
}
