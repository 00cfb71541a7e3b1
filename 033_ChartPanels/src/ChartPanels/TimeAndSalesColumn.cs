/*
 * Columns available in a time and sales trade list.
 */
namespace ChartPanels;

internal enum TimeAndSalesColumn
{
	Time,

	Price,

	PlusMinus,

	Volume,

	Bid,

	Ask,

	Sizes,

	Avg,

	Mm,

	Oi,

	DeltaOi,

	Speed,

	BuySell,

	VolumeOI
}
