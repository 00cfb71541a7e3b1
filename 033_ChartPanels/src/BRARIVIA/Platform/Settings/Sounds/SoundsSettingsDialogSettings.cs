/*
 * Keeps a dialog's layout string under a fixed key; the string is null until assigned.
 */
namespace BRARIVIA.Platform.Settings.Sounds;

public class SoundsSettingsDialogSettings
{
    public const string Key = "SoundsSettingsDialogSettings";
    string _layoutString;

    public string LayoutString { get => _layoutString; set => _layoutString = value; }
}
