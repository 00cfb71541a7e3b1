/*
 * Adapts one Indicator to the chart's panel and container interfaces, forwarding drawing, scaling,
 * labels, settings, mouse-move and key-down input to it. Conversions between values and pixels
 * rest on shared state: CashMinValue and CashMaxValue give the value range, and ChartPoint and
 * RelativeRegion give the pixel area. Set these before calling GetYByValue, GetValueByY or
 * GetHeightByRange. The Indicator field must be assigned first, because most members dereference
 * it directly. Members meant for several indicators or strategies report none and change nothing.
 */
using System;
using System.Drawing;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Windows.Media.Effects;
using OBVENO.Indicators;
using OBVENO.Indicators.Drawing;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;


namespace SyveFen.Indicators.other;

#nullable disable
[Obsolete]
public class Panel : IPanel, IIndicatorContainer, IContainer
{
    readonly bool _isVertical;
    /// <summary>
    /// Decimal bounds exposed through Maximum and Minimum; the pixel conversions below use the
    /// double cache values instead.
    /// </summary>
    decimal _maximum, _minimum;
    /// <summary>
    /// Back CashMaxValue and CashMinValue, the value range that every value-to-pixel conversion in
    /// this class scales against.
    /// </summary>
    double _maxValue, _minValue;
    bool _minIsInitialized, _maxIsInitialized;
    /// <summary>
    /// The wrapped indicator; most members read it or its Settings without a null check.
    /// </summary>
    public Indicator Indicator;
    bool showLegend = true;

    public string StringFormat
    {
        get { return _isVertical ? MyStringFormats.StringFormatVolume : MyStringFormats.StringFormatVolume; }
    }
    public int Height
    {
        get { return Indicator.Settings.Height; }
        set { Indicator.Settings.Height = value; }
    }
    public bool IsVisibleAtBottomPanels
    {
        get { return false; }
    }
    public bool ShowLegend
    {
        get { return showLegend && !OverlayOnPrice && Indicator.Settings._showLegend && IsVisibleAtBottomPanels; }
        set { showLegend = value; }
    }
    bool _hidden;

    public bool IsHidden
    {
        get { return _hidden; }
        set { _hidden = value; }
    }

    /// <summary>
    /// Maps a value to a screen Y, with higher values nearer the top. For example, with a cache
    /// range of 0 to 100, RelativeRegion.Height 200 and ChartPoint.Y 10, the value 25 gives
    /// relativeCoord 50, so Y = 10 + 200 - 50 = 160.
    /// </summary>
    public int GetYByValue(double value)
    {
        var range = CashMaxValue - CashMinValue;
        // A range of almost zero returns 0 instead of dividing by a tiny number.
        if (Math.Abs(range) < 0.000001) return 0;
        var relativeValue = value - CashMinValue;
        var relativeCoord = relativeValue * RelativeRegion.Height / range;
        return Convert.ToInt32(ChartPoint.Y + RelativeRegion.Height - relativeCoord);
    }

    /// <summary>
    /// Backing delegate for OnChange, combined and removed atomically by the accessors below.
    /// </summary>
    Action<Rectangle> _onChange;

    public event Action<Rectangle> OnChange
    {
        // Lock-free subscribe: it builds the combined delegate and swaps it in only if the field
        // still holds the value it read; otherwise another thread changed it, and the loop retries
        // with the new value.
        add
        {
            Action<Rectangle> original;
            Action<Rectangle> current = _onChange;
            do
            {
                original = current;
                Action<Rectangle> updated = (Action<Rectangle>)Delegate.Combine(original, value);
                current = Interlocked.CompareExchange(ref _onChange, updated, original);
            }
            while (current != original);
        }
        // Same compare-and-swap retry loop as add, using Delegate.Remove.
        remove
        {
            Action<Rectangle> original;
            Action<Rectangle> current = _onChange;
            do
            {
                original = current;
                Action<Rectangle> updated = (Action<Rectangle>)Delegate.Remove(original, value);
                current = Interlocked.CompareExchange(ref _onChange, updated, original);
            }
            while (current != original);
        }
    }
    public decimal Maximum
    {
        get { return _maximum; }
        set { _maximum = value; }
    }
    public decimal Minimum
    {
        get { return _minimum; }
        set { _minimum = value; }
    }
    Point _point;
    Rectangle _splitter;
    Rectangle _rectangle;

    public Point Point
    {
        get { return _point; }
        set { _point = value; }
    }
    public Rectangle Splitter
    {
        get { return _splitter; }
        set { _splitter = value; }
    }
    public Rectangle Rectangle
    {
        get { return _rectangle; }
        set { _rectangle = value; }
    }

    /// <summary>
    /// Converts a value span to a pixel span using the same scale as GetYByValue. With range 0 to
    /// 100 and height 200, a span of 25 gives 50 pixels; an exactly zero cache range returns 0.
    /// </summary>
    public double GetHeightByRange(double range)
    {
        var localRange = CashMaxValue - CashMinValue;
        if (localRange == 0) return 0;

        var height = range * RelativeRegion.Height / localRange;
        return height;

    }
    /// <summary>
    /// Inverse of GetYByValue. Y values above or below the region clamp to the cache maximum or
    /// minimum.
    /// </summary>
    public double GetValueByY(int y)
    {
        if (y <= ChartPoint.Y)
            return CashMaxValue;
        if (y >= ChartPoint.Y + RelativeRegion.Height)
            return CashMinValue;
        var cashRange = CashMaxValue - CashMinValue;
        // The divisor is double because cashRange is double. In the example above, Y 160 gives
        // (210 - 160) / (200 / 100) + 0 = 25.
        return (ChartPoint.Y + RelativeRegion.Height - y) / (RelativeRegion.Height / cashRange) + CashMinValue;
    }

    public void ChangeVisibility()
    {
        Indicator.Settings.Visible = !Indicator.Settings.Visible;
    }
    public void Delete()
    {
        Indicator.Delete();
    }

    public void Draw(RenderContext g, IPanel panel, Chartingg.ChartCoordinates coordinates, Chartingg.ChartParameters parameters, DrawingLayouts layout)
    {
        // Returns without drawing when the indicator's settings mark it invisible.
        if(Indicator != null && Indicator.Settings != null && !Indicator.Settings.Visible) return;
        try
        {
            Indicator.Draw(g, this, coordinates, parameters, layout);
        }
        catch (Exception ex)
        {
            // Drawing failures are logged, so one indicator's error does not propagate to the
            // caller.
            LoggerHelper.LogError(this, string.Empty, ex, true);
        }
    }
    public void DrawObjects(RenderContext g, Chartingg.ChartCoordinates coordinates, Chartingg.ChartParameters parameters)
    {

    }
    public bool OnTopOfPrice
    {
        get { return Indicator.OnTopOfPrice; }
    }
    public Dictionary<string, DrawingText> Labels
    {
        get { return Indicator.Labels; }
    }
    public MaxMin GetMaxMin(int i, bool useCache)
    {
        return Indicator.GetMaxMin(i);
    }
    public string Legend
    {
        // Name and State are joined with no separator.
        get { return Indicator.Name + Indicator.State; }
    }
    public bool UseScale
    {
        get { return Indicator.UseScale; }
    }
    readonly List<IDataSeries> _dataSeries = new();
    readonly List<LineSeries> _lineSeries = new();
    public List<IDataSeries> DataSeries
    {
        get { return _dataSeries; }
    }
    public List<LineSeries> LineSeries
    {
        get { return _lineSeries; }
    }
    public bool IsSupportedMultiIndicators
    {
        get { return false; }
    }
    public void AddIndicator(OBVENO.Indicators.Indicator indicator)
    {
    }
    bool _isEmpty;
    /// <summary>
    /// Matches by reference against the indicator's Settings object. On a match it only sets the
    /// empty flag; the Indicator field is kept.
    /// </summary>
    public bool RemoveIndicator(object indicator)
    {
        if (Indicator.Settings == indicator)
        {
            _isEmpty = true;
            return true;
        }
        return false;
    }
    public bool IsEmpty
    {
        get { return _isEmpty; }
    }
    public bool NeedSerialize
    {
        get { return true; }
    }
    public List<object> GetListOfObjects
    {
        get
        {
#pragma warning disable CS0612
            var result = new List<object>
            {
                Indicator.Settings
            };
            return result;
        }
    }
    public string Id
    {
        get { return string.Empty; }
        set { }
    }
    public void RemovePanelId(string panelId)
    {
    }
    public bool MoveIndicator(object indicator, bool moveUp)
    {
        return false;
    }
    /// <summary>
    /// Reference comparison with Settings, the same test RemoveIndicator uses.
    /// </summary>
    public bool ContainsIndicator(object indicator)
    {
        return Indicator.Settings == indicator;
    }
    /// <summary>
    /// Produces settings that mark the panel as existing and carry the current indicator settings
    /// in OldSettings.
    /// </summary>
    public PanelSettings GetSettings()
    {
        var settings = new PanelSettings();
        settings.IsNew = false;
        settings.OldSettings = Indicator.Settings;
        return settings;
    }

    /// <summary>
    /// Of the input handlers, only ProcessMouseMove and ProcessKeyDown forward to the indicator;
    /// the rest return false.
    /// </summary>
    public bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
        return false;
    }
    public bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
        return false;
    }
    public bool ProcessMouseWheel(Int32 delta)
    {
        return false;
    }
    public bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
        return false;
    }
    public bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
        return Indicator.ProcessMouseMove(e);
    }
    public bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
    {
        return false;
    }
    public bool ProcessKeyDown(KeyEventArgs e)
    {
        return Indicator.ProcessKeyDown(e);
    }
    public bool ProcessKeyUp(KeyEventArgs e)
    {
        return false;
    }
    public StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
        return StdCursor.NotSet;
    }
    /// <summary>
    /// Writes the same field as the explicit IIndicatorContainer.SetRenderingRegion, so both routes
    /// update Region.
    /// </summary>
    public void SetRenderingRegion(Rectangle region)
    {
        _region = region;
    }
    public void RefreshData()
    {
        Indicator.Apply();
    }
    public override string ToString()
    {
        return Indicator.Name;
    }
    public bool IsVerticalPanel
    {
        get { return _isVertical; }
    }
    readonly object syncRoot = new();
    public object SyncRoot
    {
        get { return syncRoot; }
    }
    public IEnumerable<OBVENO.Indicators.Indicator> Indicators
    {
        get { return Enumerable.Empty<OBVENO.Indicators.Indicator>(); }
    }
    public IEnumerable<OBVENO.Strategies.Chart.ChartStrategy> Strategies
    {
        get { return Enumerable.Empty<OBVENO.Strategies.Chart.ChartStrategy>(); }
    }
    Action<OBVENO.Indicators.Indicator> _onChangingPanel;

    event Action<OBVENO.Indicators.Indicator> IPanel.OnChangingPanel
    {
        add { _onChangingPanel += value; }
        remove { _onChangingPanel -= value; }
    }
    public double CashMaxValue
    {
        get { return _maxValue; }
        set { _maxValue = value; }
    }
    public double CashMinValue
    {
        get { return _minValue; }
        set { _minValue = value; }
    }
    public bool MinIsInitialized
    {
        get { return _minIsInitialized; }
        set { _minIsInitialized = value; }
    }
    public bool MaxisInitialized
    {
        get { return _maxIsInitialized; }
        set { _maxIsInitialized = value; }
    }
    Point _chartPoint;

    public Point ChartPoint
    {
        get { return _chartPoint; }
        set { _chartPoint = value; }
    }
    Rectangle _relativeRegion;

    public Rectangle RelativeRegion
    {
        get { return _relativeRegion; }
        set { _relativeRegion = value; }
    }

    IChart _chartInfo;

    public IChart ChartInfo
    {
        get { return _chartInfo; }
    }

    void IIndicatorContainer.SetChartWindow(IChart chartInfo)
    {
        _chartInfo = chartInfo;
    }
    Rectangle _region;

    public Rectangle Region
    {
        get { return _region; }
    }

    void IIndicatorContainer.SetRenderingRegion(Rectangle region)
    {
        _region = region;
    }
    public Rectangle CloseRectangle { get; set; }
    public Rectangle SettingsRectangle { get; set; }
    public Rectangle CollapseRectangle { get; set; }
    public bool Visible
    {
        get
        {
            // A collapsed panel reports itself visible, whatever the indicator's Visible setting.
            if(Collapsed) return true;
            return Indicator.Settings.Visible;
        }
    }
    public bool Collapsed { get; set; }
    public Rectangle VisibilityRectangle { get; set; }
    public bool OverlayOnPrice { get; set; }
    public bool CustomDrawing { get; set; }

}
#nullable restore
