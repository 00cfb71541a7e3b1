/*
 * Which promotion is in effect, if any; None means no promotion.
 */
namespace ChartPanels;

internal enum PromotionType
{
	None,
	BlackFriday,
	NewYear,
	UpgradePlatform
}
