/*
 * Commands for a player: stop, play or pause.
 */
namespace ChartPanels;

internal enum PlaybackCommand
{
	Stop,

	Play,

	Pause
}
