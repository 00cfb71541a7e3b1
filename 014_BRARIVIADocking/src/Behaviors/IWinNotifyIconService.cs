/*
 * Shows a notify-icon balloon; the click callback is optional and defaults to null.
 */
using System;

namespace BRARIVIA.Docking.Behaviors
{
	public interface IWinNotifyIconService
	{
		void ShowBalloon(string title, string text, BalloonIcon icon, Action onNotificationClicked = null);
	}
}
