/*
 * Tags the kind of item an entry is, covering workspace panels and windows as well as individual
 * chart drawing tools.
 */
namespace ChartPanels;

internal enum DrawingObjectType
{
	/// <summary>
	/// None is the default value zero, meaning no type is set.
	/// </summary>
	None,

	Layout,

	Chart,

	SmartDOM,

	SmartTape,

	BidAskTape,

	AllPrices,

	DrawingObjectsList,

	DrawingObject,

	Watchlist,

	Diamond,

	Dot,

	DownArrow,

	FiboRetracement,

	GlobalHLine,

	HLine,

	HighlightX,

	HighlightY,

	Label,

	LeftPriceMetka,

	MyTradeObject,

	PriceChannel,

	RectangleObj,

	RightPriceMetka,

	Ruler,

	Square,

	TextMetka,

	TrendLine,

	Triangle,

	UpArrow,

	VerticalLine,

	CustomHistogramm,

	EllipseObj,

	FiboExtensions,

	HistoryVerticalLine,

	HorizontalRay,

	Logs,

	Portfolios,

	MyTrades,

	Positions,

	Strategies,

	Statistics,

	Panel,

	Orders,

	News,

	Alerts,

	Layouts
}
