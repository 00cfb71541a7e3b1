namespace BRARIVIA.Docking.Extensions;

public static partial class SettingsExtensions
{
    /// <summary>
    /// Settings text in JSON form: one object or array, with blanks around it.
    /// </summary>
    private const string JsonSettingsSeparatorRegex = @"^\s*(\{.*\}|\[.*\])\s*$";
}
