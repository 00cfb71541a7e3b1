/*
 * Alert triggers: a big trade or a change in best bid or ask.
 */
namespace ChartPanels;

internal enum AlertType
{
	BigTrade,
	BestBidAsk
}
