/*
 * Holds the sound playback options that are stored under a fixed key. The constructor sets the
 * runtime defaults: sounds enabled, a 50 ms play timeout, a 250 ms drop timeout and no per-sound
 * file entries.
 */
using System;

namespace BRARIVIA.Platform.Settings.Sounds;

public class SoundsSettings
{
    public const string Key = "SoundsSettings";

    bool _isEnabled;
    TimeSpan _playSoundTimeout;
    TimeSpan _dropSoundTimeout;
    SystemSoundFileSettings[] _systemSoundFilles;
    public SoundsSettings()
    {
        #region Runtime
        IsEnabled = true;
        PlaySoundTimeout = TimeSpan.FromMilliseconds(50);
        DropSoundTimeout = TimeSpan.FromMilliseconds(250);
        #endregion
        // Starts as an empty array rather than null, so callers can iterate it without a null
        // check.
        SystemSoundFilles = Array.Empty<SystemSoundFileSettings>();
    }
    public bool IsEnabled { get => _isEnabled; set => _isEnabled = value; }
    public TimeSpan PlaySoundTimeout { get => _playSoundTimeout; set => _playSoundTimeout = value; }
    public TimeSpan DropSoundTimeout { get => _dropSoundTimeout; set => _dropSoundTimeout = value; }
    public SystemSoundFileSettings[] SystemSoundFilles { get => _systemSoundFilles; set => _systemSoundFilles = value; }
}
