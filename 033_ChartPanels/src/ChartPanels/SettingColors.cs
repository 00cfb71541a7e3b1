/*
 * Keys for the configurable colors of chart trader panels and of positive or negative position
 * displays.
 */
namespace ChartPanels;

internal enum SettingColors
{
	ChartTraderPanelsColor,

	ChartTraderPnLColor,

	NegativePositionBackgroundColor,

	NegativePositionForegroundColor,

	PositivePositionBackgroundColor,

	PositivePositionForegroundColor,

	ChartTraderPanelsBackGroundBrush,

	ChartTraderPanelsStrokeBrush
}
