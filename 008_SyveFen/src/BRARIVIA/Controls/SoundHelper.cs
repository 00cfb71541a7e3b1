using System;
using System.Media;
using System.Windows.Media;
using System.Windows.Threading;
using BRARIVIA.Localization;
using Utils.Common.Logging;
using Utils.Xaml;

namespace BRARIVIA.Controls;

public class SoundHelper
{
	private static readonly MediaPlayer MediaPlayer = new();

	/// <summary>
	/// Воспевение определенного звука из выбранного места
	/// </summary>
	/// <param name="path">Путь к звуку</param>
	/// <param name="dispatcher">Dispatcher окна в котором проигрыватся звук</param>
	public static void PlaySound(string path, Dispatcher dispatcher = null)
	{
		try
		{
			try
			{
				new SoundPlayer
				{
					SoundLocation = path
				}.Play();
			}
			catch (Exception)
			{
				// When SoundPlayer fails, MediaPlayer is tried only if a dispatcher was given;
				// otherwise nothing plays.
				if (dispatcher is not null)
				{
					dispatcher.GuiAsync(() =>
					{
						MediaPlayer.Open(new Uri(path, UriKind.Relative));
						MediaPlayer.Play();
					}, true);
				}
			}
		}
		catch (Exception e)
		{
			// Errors are logged instead of rethrown, so a failed playback does not reach the
			// caller.
			LoggerHelper.LogError(string.Empty, "Sound playback error", e, true);
		}
	}
}
