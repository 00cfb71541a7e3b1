/*
 * Reports whether a platform sound is enabled and returns sound data streams by enum value or by
 * name.
 */
using System.IO;
using BRARIVIA.Platform.Providers.Notifications.Sounds;

public interface IPlatformSoundProvider
{
	bool IsSoundEnabled(PlatformSounds p0);

	Stream GetSoundStream(PlatformSounds p0);

	Stream GetSoundStreamByName(string p0);
}
