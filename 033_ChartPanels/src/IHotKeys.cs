/*
 * Settable key bindings for chart commands, drawing tools and chart styles, with volume keys
 * inherited from IVolumeHotKeys. Property change notices let bound views see keys that are
 * reassigned.
 */
using System.ComponentModel;
using BRARIVIA.Docking.Behaviors.Keys;

public interface IHotKeys : IVolumeHotKeys, INotifyPropertyChanged
{
	/// <summary>
	/// Panel and editing commands: indicators, properties, paging, object list, undo, clipboard,
	/// selection and deletion.
	/// </summary>
	HotKeyData Indicators { get; set; }

	HotKeyData Properties { get; set; }

	HotKeyData PageUp { get; set; }

	HotKeyData PageDown { get; set; }

	HotKeyData ObjectList { get; set; }

	HotKeyData Undo { get; set; }

	HotKeyData Paste { get; set; }

	HotKeyData CopySelected { get; set; }

	HotKeyData CopyAll { get; set; }

	HotKeyData SelectAll { get; set; }

	HotKeyData DeleteAll { get; set; }

	HotKeyData DelSelected { get; set; }

	/// <summary>
	/// Bindings for placing drawing tools, one per tool, from arrows and labels to lines, Fibonacci
	/// tools, shapes and profiles.
	/// </summary>
	HotKeyData AddDownArrow { get; set; }

	HotKeyData AddUpArrow { get; set; }

	HotKeyData AddSquare { get; set; }

	HotKeyData AddDot { get; set; }

	HotKeyData AddDiamond { get; set; }

	HotKeyData AddLeftLabel { get; set; }

	HotKeyData AddRightLabel { get; set; }

	HotKeyData AddLabel { get; set; }

	HotKeyData AddText { get; set; }

	HotKeyData AddHighlightX { get; set; }

	HotKeyData AddHighlightY { get; set; }

	HotKeyData AddTrendLine { get; set; }

	HotKeyData AddVerticalLine { get; set; }

	HotKeyData AddHorizontalLine { get; set; }

	HotKeyData AddHorizontalRay { get; set; }

	HotKeyData AddFibonacci { get; set; }

	HotKeyData AddFibonacciExtensions { get; set; }

	HotKeyData AddFiboFans { get; set; }

	HotKeyData AddDrawingLongPosition { get; set; }

	HotKeyData AddDrawingShortPosition { get; set; }

	HotKeyData AddAngle { get; set; }

	HotKeyData AddRuler { get; set; }

	HotKeyData AddPriceChannel { get; set; }

	HotKeyData AddTriangle { get; set; }

	HotKeyData AddRectangle { get; set; }

	HotKeyData AddMarketProfile { get; set; }

	HotKeyData AddFixedMarketProfile { get; set; }

	HotKeyData AddEllipse { get; set; }

	HotKeyData AddGlobalHorLine { get; set; }

	/// <summary>
	/// View toggles for the chart trader, full screen, trading chart, cluster zoom, layout reset,
	/// and hiding or locking all drawings.
	/// </summary>
	HotKeyData ChartTrader { get; set; }

	HotKeyData Fullscreen { get; set; }

	HotKeyData TradingChart { get; set; }

	HotKeyData ClusterZoomMode { get; set; }

	HotKeyData ResetLayout { get; set; }

	HotKeyData HideAllDrawingObjects { get; set; }

	HotKeyData LockAllDrawingObjects { get; set; }

	/// <summary>
	/// Bindings that switch the chart display style, from bars and candles to lines, clusters,
	/// mountain or hidden.
	/// </summary>
	HotKeyData BarsType { get; set; }

	HotKeyData CandlesType { get; set; }

	HotKeyData TransparentCandlesType { get; set; }

	HotKeyData LineChartType { get; set; }

	HotKeyData ClustersType { get; set; }

	HotKeyData MountainType { get; set; }

	HotKeyData HiddenType { get; set; }
}
