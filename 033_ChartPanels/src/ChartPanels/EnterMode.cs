/*
 * Two-state flag telling whether enter mode is on or off.
 */
namespace ChartPanels;

internal enum EnterMode
{
	None,
	Enter
}
