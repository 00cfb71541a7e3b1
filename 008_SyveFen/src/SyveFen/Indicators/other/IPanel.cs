using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using SyveFen.Chartingg;
using OBVENO.Indicators;
using OBVENO.Indicators.Drawing;
using OBVENO.Strategies.Chart;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;

namespace SyveFen.Indicators.other;
/// <summary>
///     Interface of panels indicators.
/// </summary>
public interface IPanel : IIndicatorContainer
{
    /// <summary>
    /// Is a vertical container selected
    /// </summary>
    bool IsVerticalPanel { get; }

    /// <summary>
    /// Lock object for callers that touch the panel's indicator lists from more than one thread.
    /// </summary>
    object SyncRoot { get; }

    /// <summary>
    ///     Collection Indicators.
    /// </summary>
    IEnumerable<OBVENO.Indicators.Indicator> Indicators { get; }

    /// <summary>
    ///     Collection Strategies.
    /// </summary>
    IEnumerable<ChartStrategy> Strategies { get; }

    /// <summary>
    ///     Event for creating/deleting indicator.
    /// </summary>
    event Action<OBVENO.Indicators.Indicator> OnChangingPanel;

    /// <summary>
    ///     Max value indicator.
    /// </summary>
    double CashMaxValue { get; set; }

    /// <summary>
    ///     Min value indicator.
    /// </summary>
    double CashMinValue { get; set; }

    /// <summary>
    ///     Min value indicator.
    /// </summary>
    bool MinIsInitialized { get; set; }

    /// <summary>
    ///     Max value indicator.
    /// </summary>
    bool MaxisInitialized { get; set; }

    /// <summary>
    ///     Indicator location.
    /// </summary>
    Point ChartPoint { get; set; }

    /// <summary>
    ///     Indicator point.
    /// </summary>
    Point Point { get; set; }

    /// <summary>
    ///     Indicator location.
    /// </summary>
    Rectangle Splitter { get; set; }

    /// <summary>
    /// The panel's drawing region relative to its chart point; the chart lays it out.
    /// </summary>
    new Rectangle RelativeRegion { get; set; }

    /// <summary>
    ///     Area of indicator for dragging.
    /// </summary>
    Rectangle Rectangle { get; set; }

    /// <summary>
    ///     Indicator close button area.
    /// </summary>
    Rectangle CloseRectangle { get; set; }

    /// <summary>
    ///     Indicator settings button area.
    /// </summary>
    Rectangle SettingsRectangle { get; set; }

    /// <summary>
    ///     Indicator collapse button area.
    /// </summary>
    Rectangle CollapseRectangle { get; set; }

    /// <summary>
    /// Read-only here; toggled through ChangeVisibility rather than set directly.
    /// </summary>
    bool Visible { get; }

    /// <summary>
    ///     Is indicator  collapsed.
    /// </summary>
    bool Collapsed { get; set; }

    /// <summary>
    /// Hit area of the visibility toggle, checked by the mouse handlers.
    /// </summary>
    Rectangle VisibilityRectangle { get; set; }

    /// <summary>
    ///     Overlay on chart(need draw prices).
    /// </summary>
    bool OverlayOnPrice { get; set; }

    /// <summary>
    ///     Custom drawing from indicator.
    /// </summary>
    bool CustomDrawing { get; set; }

    /// <summary>
    ///     String format.
    /// </summary>
    string StringFormat { get; }

    /// <summary>
    ///     Panel height.
    /// </summary>
    int Height { get; set; }

    /// <summary>
    ///     Is panel visible at bottom of chart.
    /// </summary>
    bool IsVisibleAtBottomPanels { get; }

    /// <summary>
    /// Whether the panel draws its legend text.
    /// </summary>
    bool ShowLegend { get; set; }
    /// <summary>
    /// Hidden differs from Collapsed: collapsed keeps a header, hidden is a separate flag.
    /// </summary>
    bool IsHidden { get; set; }

    /// <summary>
    /// Get Y position by value
    /// </summary>
    /// <param name="value">value for calc</param>
    /// <returns>Y Coordinate</returns>
    int GetYByValue(double value);

    /// <summary>
    /// Get height position by range
    /// </summary>
    /// <param name="range">range for calc</param>
    /// <returns>Height</returns>
    double GetHeightByRange(double range);

    /// <summary>
    /// Get value by Y position
    /// </summary>
    /// <param name="y">Y coordinate</param>
    /// <returns>Value</returns>
    double GetValueByY(int y);

    /// <summary>
    /// Flips visibility; implementers keep Visible consistent with this call.
    /// </summary>
    void ChangeVisibility();

    /// <summary>
    /// Removes the panel itself, not a single indicator.
    /// </summary>
    void Delete();

    /// <summary>
    /// The panel is passed in as well, so one drawing routine can render into another panel's
    /// coordinates.
    /// </summary>
    void Draw(RenderContext g, IPanel panel, ChartCoordinates coordinates, ChartParameters parameters, DrawingLayouts layout);

    /// <summary>
    /// Draws user objects after the series, using the same coordinates and parameters.
    /// </summary>
    void DrawObjects(RenderContext g, ChartCoordinates coordinates, ChartParameters parameters);

    /// <summary>
    ///     Display on top of panel
    /// </summary>
    bool OnTopOfPrice { get; }

    /// <summary>
    /// Text labels keyed by string; adding under an existing key replaces the earlier label.
    /// </summary>
    Dictionary<string, DrawingText> Labels { get; }

    /// <summary>
    /// Get maximum and minimum for panel
    /// </summary>
    /// <param name="i">bar index</param>
    /// <param name="useCache">cache status</param>
    MaxMin GetMaxMin(int i, bool useCache);

    /// <summary>
    /// Panel legend to display
    /// </summary>
    string Legend { get; }

    /// <summary>
    /// When false the panel has no own value scale.
    /// </summary>
    bool UseScale { get; }

    /// <summary>
    /// All charts indicators data series
    /// </summary>
    List<IDataSeries> DataSeries { get; }

    /// <summary>
    /// Horizontal line series shown on the panel, kept apart from DataSeries.
    /// </summary>
    List<LineSeries> LineSeries { get; }

    /// <summary>
    /// Can we add more then 1 indicator to panel;
    /// </summary>
    bool IsSupportedMultiIndicators { get; }

    /// <summary>
    /// Panels where IsSupportedMultiIndicators is false accept only one indicator.
    /// </summary>
    void AddIndicator(OBVENO.Indicators.Indicator indicator);

    /// <summary>
    /// Takes object so strategies and indicators go through one call; returns whether anything was
    /// removed.
    /// </summary>
    bool RemoveIndicator(object indicator);
    
    /// <summary>
    /// True when the panel holds no indicators, so it can be dropped.
    /// </summary>
    bool IsEmpty { get; }

    /// <summary>
    /// Need serialize?
    /// </summary>
    bool NeedSerialize { get; }

    /// <summary>
    /// Get list objects on panel
    /// </summary>
    List<object> GetListOfObjects { get; }

    /// <summary>
    /// Identificator of panel
    /// </summary>
    string Id { get; set; }

    /// <summary>
    /// Remove panelId from all indicators
    /// </summary>
    void RemovePanelId(string panelId);

    /// <summary>
    /// Move indicator in list
    /// </summary>
    /// <param name="indicator">indicator</param>
    /// <param name="moveUp">Move up/down</param>
    bool MoveIndicator(object indicator, bool moveUp);

    /// <summary>
    /// Panel contains the indicator?
    /// </summary>
    /// <param name="indicator">indicator for search</param>
    bool ContainsIndicator(object indicator);

    /// <summary>
    /// Snapshot of layout state used when the panel is saved.
    /// </summary>
    PanelSettings GetSettings();

    /// <summary>
    /// Each mouse and key handler returns true when it consumed the event, so callers stop passing
    /// it on.
    /// </summary>
    bool ProcessMouseClick(RenderControlMouseEventArgs e);

    bool ProcessMouseDown(RenderControlMouseEventArgs e);

    bool ProcessMouseWheel(int delta);

    bool ProcessMouseUp(RenderControlMouseEventArgs e);

    bool ProcessMouseMove(RenderControlMouseEventArgs e);

    bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e);

    bool ProcessKeyDown(KeyEventArgs e);

    bool ProcessKeyUp(KeyEventArgs e);

    /// <summary>
    /// Cursor to show for the point under the mouse.
    /// </summary>
    StdCursor GetCursor(RenderControlMouseEventArgs e);

    /// <summary>
    /// Region in chart pixels the panel draws into; the Y and value conversions depend on it.
    /// </summary>
    void SetRenderingRegion(Rectangle region);

    /// <summary>
    /// Reloads cached data, including the cached maximum and minimum.
    /// </summary>
    void RefreshData();
}
