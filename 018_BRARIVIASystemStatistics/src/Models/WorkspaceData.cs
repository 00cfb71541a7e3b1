/*
 * Snapshot of a workspace layout. It counts open windows, layouts, charts, SmartDOMs, tapes,
 * contracts and instruments, most of them paired with the count inside the active layout. It also
 * records flags for which panels are shown and whether windows are linked.
 */
using System.Net.Http;

namespace BRARIVIA.SystemStatistics.Models;
public class WorkspaceData : ClientDataBase
{
	/// <summary>
	/// These are plain ints, so an unset count reads as zero and cannot be told apart from a real
	/// zero.
	/// </summary>
	public int OpenedWindowsCount { get; set; }
	public int OpenedWindowsInActiveLayoutCount { get; set; }
	public int LayoutsCount { get; set; }
	public string ActiveLayoutName { get; set; }
	public int ChartsCount { get; set; }
	public int ChartsInActiveLayoutCount { get; set; }
	public int SmartDOMsCount { get; set; }
	public int SmartDOMsInActiveLayoutCount { get; set; }
	public int AllPricesCount { get; set; }
	public int AllPricesInActiveLayout { get; set; }
	public int BidAskTapesCount { get; set; }
	public int BidAskTapesInActiveLayout { get; set; }
	public int SmartTapesCount { get; set; }
	public int SmartTapesInActiveLayoutCount { get; set; }
	public int UseContractsCount { get; set; }
	public int SkipLoadPanelsCount { get; set; }
	public bool LogsShown { get; set; }
	public bool OrdersShown { get; set; }
	public bool PositionsShown { get; set; }
	public bool PortfoliosShown { get; set; }
	public bool LayoutsShown { get; set; }
	public bool TradesShown { get; set; }
	public bool StrategiesShown { get; set; }
	public bool StatisticsShown { get; set; }
	public int InstrumentCount { get; set; }
	public bool HasLinkedWindows { get; set; }
}
