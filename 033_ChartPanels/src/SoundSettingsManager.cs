/*
 * Holds the sound configuration and serves sound files as streams. The constructor loads the
 * stored settings, or builds and saves defaults that map ten sounds to wav paths, and
 * ApplySettings copies them into the enabled flag, two timeouts and a dictionary keyed by sound.
 * SetSettings replaces, saves and reapplies the settings, while the IsEnabled and timeout setters
 * change only the in-memory values, not the saved settings object. IsSoundEnabled and
 * GetSoundStream look a sound up in the dictionary and check its file on disk, returning false or
 * Stream.Null when anything is absent.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRARIVIA.Platform.Providers.Notifications.Sounds;
using BRARIVIA.Platform.Settings.Sounds;
using Utils.Common;

internal sealed class SoundSettingsManager : ISoundsSettingsProvider, IPlatformSoundProvider
{
    private readonly Utils.Common.Settings.SettingsGroup settingsGroup;
    private readonly PathProvider pathProvider;

    private BRARIVIA.Platform.Settings.Sounds.SoundsSettings settings;

    /// <summary>
    /// Rebuilt on each ApplySettings call; a sound missing from it is treated as disabled and
    /// yields no stream.
    /// </summary>
    private IDictionary<PlatformSounds, BRARIVIA.Platform.Settings.Sounds.SystemSoundFileSettings> soundFiles;

    private bool isEnabled;

    private TimeSpan playSoundTimeout;

    private TimeSpan dropSoundTimeout;

    public SoundSettingsManager(Utils.Common.Settings.SettingsGroup root, PathProvider loadFilePathResolver)
    {
        if (root == null)
        {
            throw new ArgumentNullException(nameof(root));
        }

        if (loadFilePathResolver == null)
        {
            throw new ArgumentNullException(nameof(loadFilePathResolver));
        }

        settingsGroup = root;
        pathProvider = loadFilePathResolver;
        // When Load falls back to LoadDefaultSettings, the defaults are also written to the
        // settings group before being applied.
        settings = settingsGroup.Load(nameof(settings), LoadDefaultSettings);
        ApplySettings(settings);
    }

    public IEnumerable<BRARIVIA.Platform.Settings.Sounds.SystemSoundFileSettings> GetSoundFiles() => soundFiles.Values;

    public bool IsEnabled { get => isEnabled; set => isEnabled = value; }

    public TimeSpan GetPlaybackDelay() => playSoundTimeout;

    public void SetPlaySoundTimeout(TimeSpan timeout) => playSoundTimeout = timeout;

    public TimeSpan GetSoundTimeout() => dropSoundTimeout;

    public void SetDropSoundTimeout(TimeSpan timeout) => dropSoundTimeout = timeout;

    private void ApplySettings(BRARIVIA.Platform.Settings.Sounds.SoundsSettings newSettings)
    {
        IsEnabled = newSettings.IsEnabled;
        SetPlaySoundTimeout(newSettings.PlaySoundTimeout);
        SetDropSoundTimeout(newSettings.DropSoundTimeout);
        // ToDictionary throws if two entries share the same Sound or if SystemSoundFilles is null,
        // so settings must list each sound at most once.
        soundFiles = newSettings.SystemSoundFilles.ToDictionary(file => file.Sound, file => file);
    }

    /// <summary>
    /// The path is resolved when the defaults are built, so saved defaults hold the provider's
    /// resolved path, not the relative one.
    /// </summary>
    private BRARIVIA.Platform.Settings.Sounds.SystemSoundFileSettings CreateSoundFile(PlatformSounds sound, string relativePath)
    {
        return new BRARIVIA.Platform.Settings.Sounds.SystemSoundFileSettings
        {
            Sound = sound,
            FilePath = ResolvePath(relativePath)
        };
    }

    private IEnumerable<BRARIVIA.Platform.Settings.Sounds.SystemSoundFileSettings> GetDefaultSoundFiles()
    {
        yield return CreateSoundFile(PlatformSounds.Connect, "Sounds/Mine/login.wav");
        yield return CreateSoundFile(PlatformSounds.Disconnect, "Sounds/Mine/logout.wav");
        yield return CreateSoundFile(PlatformSounds.ConnectorConnected, "Sounds/Mine/connected.wav");
        yield return CreateSoundFile(PlatformSounds.ConnectorDisconnected, "Sounds/Mine/disconected.wav");
        yield return CreateSoundFile(PlatformSounds.OrderPlaced, "Sounds/Mine/order_placed.wav");
        yield return CreateSoundFile(PlatformSounds.OrderFill, "Sounds/Mine/order_filled.wav");
        yield return CreateSoundFile(PlatformSounds.StopOrderFill, "Sounds/Mine/limit_orders.wav");
        yield return CreateSoundFile(PlatformSounds.OrderCanceled, "Sounds/Mine/order_cancelled.wav");
        yield return CreateSoundFile(PlatformSounds.OrderModifyed, "Sounds/Mine/order_modified.wav");
        yield return CreateSoundFile(PlatformSounds.OrderRejected, "Sounds/Mine/rejected.wav");
    }

    private string ResolvePath(string relativePath) => pathProvider.GetQuaternaryPlatformPathForSubfolder(relativePath, true);

    public void SetSettings(BRARIVIA.Platform.Settings.Sounds.SoundsSettings newSettings)
    {
        settings = newSettings;
        settingsGroup.Save(nameof(settings), newSettings);
        ApplySettings(newSettings);
    }

    public BRARIVIA.Platform.Settings.Sounds.SoundsSettings GetSettings() => settings;

    /// <summary>
    /// Only SystemSoundFilles is set here; the enabled flag and timeouts keep whatever a new
    /// SoundsSettings holds.
    /// </summary>
    public BRARIVIA.Platform.Settings.Sounds.SoundsSettings GetDefaultSettings() => new() { SystemSoundFilles = GetDefaultSoundFiles().ToArray() };

    public bool IsSoundEnabled(PlatformSounds sound)
    {
        if (!IsEnabled)
        {
            return false;
        }

        if (!soundFiles.TryGetValue(sound, out var soundFile))
        {
            return false;
        }

        // A sound plays only when the global switch, its own switch and a non-blank, existing file
        // path all agree.
        if (soundFile.IsEnabled && !soundFile.FilePath.IsNullOrWhiteSpace())
        {
            return File.Exists(soundFile.FilePath);
        }

        return false;
    }

    /// <summary>
    /// Unlike IsSoundEnabled, this ignores both enabled flags and needs only the file to exist; the
    /// caller must dispose the returned stream.
    /// </summary>
    public Stream GetSoundStream(PlatformSounds sound)
    {
        if (!soundFiles.TryGetValue(sound, out var soundFile))
        {
            return Stream.Null;
        }

        if (!File.Exists(soundFile.FilePath))
        {
            return Stream.Null;
        }
        return File.OpenRead(soundFile.FilePath);
    }

    public Stream GetSoundStreamByName(string name)
    {
        var path = pathProvider.GetQuaternaryPlatformPathForSubfolder(name, true);
        // The extension is forced to .wav, so a name such as "alert.mp3" resolves to the same path
        // ending in alert.wav; ChangeExtension returns null for a null path, which the check below
        // covers.
        path = Path.ChangeExtension(path, ".wav");
        if (path == null || !File.Exists(path))
        {
            return Stream.Null;
        }

        return File.OpenRead(path);
    }

    /// <summary>
    /// Saves under the same key that Load reads, so the next start finds these defaults.
    /// </summary>
    private BRARIVIA.Platform.Settings.Sounds.SoundsSettings LoadDefaultSettings()
    {
        var defaultSettings = GetDefaultSettings();
        settingsGroup.Save(nameof(settings), defaultSettings);
        return defaultSettings;
    }
}

#nullable restore
