namespace BRARIVIA.Localization;

/// <summary>
/// Texts that the depth managers read as <c>Lang.Name</c>; they stand in <see cref="Strings"/>.
/// </summary>
public static class Lang
{
    public static string AllSecuritiesMustBeTheSameInDepthManager =>
        Strings.ResourceManager.GetString(nameof(AllSecuritiesMustBeTheSameInDepthManager));
}
