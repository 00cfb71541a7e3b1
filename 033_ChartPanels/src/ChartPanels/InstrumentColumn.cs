/*
 * Columns an instrument list can show, from code and name to prices and volumes.
 */
namespace ChartPanels;

internal enum InstrumentColumn
{
	Code,
	Name,
	Exchange,
	LastPrice,
	LastPriceVolume,
	BestBidVolume,
	BestBid,
	BestAsk,
	BestAskVolume
}
