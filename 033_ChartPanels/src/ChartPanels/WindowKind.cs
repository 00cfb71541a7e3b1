namespace ChartPanels;

/// <summary>
/// Kinds of windows the workspace can open.
/// </summary>
internal enum WindowKind
{
	Chart,
	Watchlist,
	SmartDOM,
	SmartTape,
	BidAskTape,
	AllPrices,
	Positions,
	Education,
	Connectors
}
