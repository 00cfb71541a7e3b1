/*
 * Sound settings contract: the sound file list, playback delay and timeout, and current versus
 * default SoundsSettings.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Platform.Settings.Sounds;

public interface ISoundsSettingsProvider
{
	IEnumerable<SystemSoundFileSettings> GetSoundFiles();

	TimeSpan GetPlaybackDelay();

	TimeSpan GetSoundTimeout();

	void SetSettings(SoundsSettings p0);

	SoundsSettings GetSettings();

	SoundsSettings GetDefaultSettings();
}
