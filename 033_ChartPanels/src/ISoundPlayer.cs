using System.Threading.Tasks;
using BRARIVIA.Platform.Providers.Notifications.Sounds;

/// <summary>
/// Plays the platform's notification sounds (SoundQueuePlayer); each task ends with whether the
/// sound was played.
/// </summary>
internal interface ISoundPlayer
{
	Task<bool> PlaySoundAsync(PlatformSounds sound, bool replaceAll = false);

	Task<bool> PlaySoundByNameAsync(string fileName, bool replaceAll = false);
}
