/*
 * Describes the file choice for one platform sound: a PlatformSounds value, a file path and
 * enabled and default flags. The constructor sets both flags to true, while FilePath starts null.
 */
using BRARIVIA.Platform.Providers.Notifications.Sounds;

namespace BRARIVIA.Platform.Settings.Sounds;

public class SystemSoundFileSettings
{
    PlatformSounds _sound;
    string _filePath;
    bool _isEnabled;
    bool _isDefault;

    public SystemSoundFileSettings()
    {
        IsEnabled = true;
        IsDefault = true;
    }
    public PlatformSounds Sound { get => _sound; set => _sound = value; }
    public string FilePath { get => _filePath; set => _filePath = value; }
    public bool IsEnabled { get => _isEnabled; set => _isEnabled = value; }
    public bool IsDefault { get => _isDefault; set => _isDefault = value; }
}
