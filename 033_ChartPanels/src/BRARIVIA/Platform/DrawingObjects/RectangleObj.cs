/*
 * Draws a rectangle that the user places on a chart between two price/time corners. The user can
 * create, select, resize and drag it with the mouse, and it can raise an alert when prices come
 * within a set distance of its two price edges. The corners are kept as bar positions, bar times
 * and prices. OnChartAttached rebuilds the positions from the times, and OnRender turns them into
 * pixel coordinates and eight handle rectangles, which GetSelection, GetCursor, GetHitDistance and
 * the mouse handlers then read. Creation is a click that fixes the first corner while
 * IsUnderCursor is set, then mouse moves that drag the second corner while AutoSetSecondPos is
 * true, then a later left click that ends placement. The alert settings live in filter objects
 * whose Enabled flags follow UseApproximationAlert, and OnTickUpdate checks them against either
 * panel series values or main-chart ticks.
 */
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using SyveFen;
using SyveFen.Indicators.other;
using System.ComponentModel.DataAnnotations;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization;
using System.Threading;
using Utils.Common.Logging;

#nullable enable
namespace BRARIVIA.Platform.DrawingObjects;

[DataContract]
public class RectangleObj : DrawingObject
{
  /// <summary>
  /// Backing fields for the alert filter properties. The constructor assigns them through the
  /// property setters, so SetTrackedProperty runs for each one.
  /// </summary>
  private FilterBool useRepetitiveAlertFilter;
  private FilterInt approximationFilter;
  private FilterString alertFileFilter;
  private FilterBool showAlertIconFilter;
  private FilterColor alertForeColorFilter;
  private FilterColor alertBgColorFilter;
  /// <summary>
  /// This holds the last alerted first-edge price per panel series, where 0 means re-armed;
  /// lastSecondAlertPrices holds the second edge's.
  /// </summary>
  private Dictionary<IDataSeries, double> lastAlertPrices;
  /// <summary>
  /// Percent divisor for the extra horizontal stretch that OnRender applies when
  /// UseAdditionalProportion is set. It starts at 100, which leaves the width unchanged.
  /// </summary>
  private decimal percentComplete;
  /// <summary>
  /// Transparency level, kept between 0 and 10 by AreaOpacility and reapplied to areaColor whenever
  /// AreaColor or AreaOpacility is set.
  /// </summary>
  private int areaOpacity;
  private DashStyle dashStyle;
  private int lineWidth;
  /// <summary>
  /// Left-button press stored by ProcessMouseDown. ProcessMouseUp compares its X and Y with the
  /// release point to tell a plain click, which toggles selection, from a drag.
  /// </summary>
  private RenderControlMouseEventArgs? mouseDownArgs;
  /// <summary>
  /// Drawing-color copies of the alert filter colors, written by the callbacks that the
  /// AlertForeColorFilter and AlertBGColorFilter setters pass to SetTrackedProperty.
  /// </summary>
  private Color alertForeColor;
  private Color alertBgColor;
  /// <summary>
  /// This is the main-chart counterpart of lastAlertPrices: a single value in scaled units.
  /// lastSecondAlertPrice is the second edge's.
  /// </summary>
  private double lastAlertPrice;
  private double lastSecondAlertPrice;
  /// <summary>
  /// The constructor leaves this null. OnTickUpdate creates it, and lastAlertPrices too, whenever
  /// it finds them null.
  /// </summary>
  private Dictionary<IDataSeries, double> lastSecondAlertPrices;
  private bool useApproximationAlert;
  /// <summary>
  /// Bar and price under the mouse at the last step of a body drag. ProcessMouseDown sets them, and
  /// each Line move in ProcessMouseMove shifts the rectangle by the change since then and then
  /// refreshes them.
  /// </summary>
  protected int dragStartCandle;
  protected double dragStartPrice;
  internal Color areaColor;
  internal Color lineColor;
  /// <summary>
  /// Hit areas of the eight handles, rebuilt by OnRender only when the rectangle is at least partly
  /// in view. GetSelection tests them in order, and RenderMarkers draws them.
  /// </summary>
  internal Rectangle firstRectBounds;
  internal Rectangle secondRectBounds;
  internal Rectangle thirdRectBounds;
  internal Rectangle fourthRectBounds;
  internal Rectangle fifthRectBounds;
  internal Rectangle sixthRectBounds;
  internal Rectangle seventhRectBounds;
  internal Rectangle eighthRectBounds;
  /// <summary>
  /// Pixel coordinates cached by OnRender. firstY is the y of the lower rounded price and secondY
  /// the y of the higher one. The middle values sit halfway between the edges, and hit testing
  /// reads all of them between renders.
  /// </summary>
  internal int firstX;
  internal int secondX;
  internal int firstY;
  internal int secondY;
  internal int middleX;
  internal int middleY;
  [DataMember]
  [Browsable(false)]
  public bool AutoSetSecondPos;
  [DataMember]
  public RectangleObj.Selection _pressedElement;
  /// <summary>
  /// Frame color used when UseDefaultLineColor is set and the body's close price is not above its
  /// open price. The Color setter copies the line color into it only while all four of its channels
  /// are zero.
  /// </summary>
  public Color BorderColor2;
  /// <summary>
  /// When set, the frame outlines the body between the first bar's open and the last bar's close
  /// and adds center lines out to the rectangle's price edges, instead of outlining the whole
  /// rectangle.
  /// </summary>
  public bool DrawFullFrame;
  public Color GridColor;
  public bool IsSelectable;
  public bool ShowGrid;
  public bool UseDefaultLineColor;
  private bool useAdditionalProportion;
  private double firstPrice;
  /// <summary>
  /// -1 marks a corner that has not been placed. OnRender draws nothing while both positions are
  /// negative.
  /// </summary>
  private int firstPos;
  private double secondPrice;
  private int secondPos;
  /// <summary>
  /// Serialized bar times that anchor the corners. OnChartAttached maps them back to bar indexes,
  /// so the positions follow the times when the bar series changes.
  /// </summary>
  private DateTime firstTime;
  private DateTime secondTime;

  public RectangleObj(ChartViewModel chart)
    : base(chart)
  {
    this.alertForeColorFilter = new FilterColor(false, true)
    {
      Value = System.Windows.Media.Colors.White
    };
    this.alertBgColorFilter = new FilterColor(false, true)
    {
      Value = System.Windows.Media.Colors.Black
    };
    this.lastAlertPrices = new Dictionary<IDataSeries, double>();
    this.percentComplete = new Decimal(100);
    this.areaOpacity = 9;
    this.lineWidth = 1;
    this.areaColor = System.Drawing.Color.FromArgb(80, 59, 59, 254);
    this.lineColor = System.Drawing.Color.FromArgb((int) byte.MaxValue, 59, 59, 254);
    this._pressedElement = RectangleObj.Selection.NONE;
    this.BorderColor2 = System.Drawing.Color.FromArgb((int) byte.MaxValue, 59, 59, 254);
    this.GridColor = System.Drawing.Color.FromArgb(50, 128, 128, 128);
    this.IsSelectable = true;
    this.firstPos = -1;
    this.secondPos = -1;
    this.folderPath = "Rectangle Statistic";
    // Each filter is assigned through its property setter rather than its field. The approximation
    // tolerance starts at 3 and the alert icon flag at true.
    this.UseRepetitiveAlertFilter = new FilterBool(false, true).Apply<FilterBool>(this.UseRepetitiveAlertFilter);
    this.FilterApproximation = new FilterInt(false, true)
    {
      Value = 3
    }.Apply<FilterInt>(this.FilterApproximation);
    this.AlertFileFilter = new FilterString(false, true)
    {
      Value = "1MIN\\OBVENO.wav"
    }.Apply<FilterString>(this.AlertFileFilter);
    this.ShowAlertIconFilter = new FilterBool(false, true)
    {
      Value = true
    }.Apply<FilterBool>(this.ShowAlertIconFilter);
    this.AlertForeColorFilter = new FilterColor(false, true).Apply<FilterColor>(this.AlertForeColorFilter);
    this.AlertBGColorFilter = new FilterColor(false, true).Apply<FilterColor>(this.AlertBGColorFilter);
  }

  [Browsable(false)]
  public bool UseAdditionalProportion
  {
    get => this.useAdditionalProportion;
    set => this.useAdditionalProportion = value;
  }

  [Browsable(false)]
  public Decimal PercentComplete
  {
    get => this.percentComplete;
    // The floor is new Decimal(1, 0, 0, false, 1), which is 0.1. It keeps OnRender's division by
    // PercentComplete away from zero.
    set => this.percentComplete = Math.Max(value, new Decimal(1, 0, 0, false, (byte) 1));
  }

  [Display(
    ResourceType = typeof (Strings),
    Name = "AreaColor",
    GroupName = "Visualization"
  )]
  [DataMember]
  public System.Windows.Media.Color AreaColor
  {
    get => this.areaColor.To();
    // The incoming color gets the current opacity level, so setting the color and then the opacity
    // gives the same result as the reverse order.
    set => this.areaColor = value.SetTransparencyLevel(this.areaOpacity);
  }

  [Display(
    ResourceType = typeof (Strings),
    Name = "AreaTransparency",
    GroupName = "Visualization"
  )]
  [DataMember]
  public virtual int AreaOpacility
  {
    get => this.areaOpacity;
    set
    {
      // Out-of-range input is clamped, so -5 becomes 0 and 15 becomes 10. The stored area color
      // then takes the new level.
      this.areaOpacity = Math.Min(Math.Max(value, 0), 10);
      this.areaColor = this.areaColor.SetTransparencyLevel(this.areaOpacity);
    }
  }

  [Display(ResourceType = typeof (Strings), Name = "Color", GroupName = "Visualization")]
  [DataMember]
  public System.Windows.Media.Color Color
  {
    get => this.lineColor.To();
    set
    {
      this.lineColor = value.To();
      // BorderColor2 is replaced by the new line color only when its A, R, G and B are all zero.
      // Any other border color stays as it was.
      if (this.BorderColor2.A != this.BorderColor2.B || this.BorderColor2.G != this.BorderColor2.R || this.BorderColor2.B != this.BorderColor2.G || (int) this.BorderColor2.A != 0)
        return;
      this.BorderColor2 = this.lineColor;
    }
  }

  [Display(
    ResourceType = typeof (Strings),
    Name = "Width",
    GroupName = "Visualization"
  )]
  [DataMember]
  public int Width
  {
    get => this.lineWidth;
    // Widths below 1 become 1, so the frame pen is never zero-width.
    set => this.lineWidth = Math.Max(value, 1);
  }

  [Display(
    ResourceType = typeof (Strings),
    Name = "DashStyle",
    GroupName = "Visualization"
  )]
  [DataMember]
  public DashStyle Style
  {
    get => this.dashStyle;
    set
    {
      // DashStyle.Custom is turned into Solid, because the pen only gets the Style value and no
      // custom dash pattern.
      if (value == DashStyle.Custom)
        value = DashStyle.Solid;
      this.dashStyle = value;
    }
  }

  [DataMember]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "UseAlert"
  )]
  public bool UseApproximationAlert
  {
    get => this.useApproximationAlert;
    set
    {
      this.useApproximationAlert = value;
      // Turning the alert on or off enables or disables all six alert filters together. The
      // filters must already exist when this setter runs.
      this.AlertBGColorFilter.Enabled = value;
      this.AlertForeColorFilter.Enabled = value;
      this.ShowAlertIconFilter.Enabled = value;
      this.AlertFileFilter.Enabled = value;
      this.FilterApproximation.Enabled = value;
      this.UseRepetitiveAlertFilter.Enabled = value;
    }
  }

  [DataMember]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "RepetitiveAlert"
  )]
  public FilterBool UseRepetitiveAlertFilter
  {
    get => this.useRepetitiveAlertFilter;
    set => this.SetTrackedProperty<FilterBool>(ref this.useRepetitiveAlertFilter, value, (Action<string>) null, "RectangleObj_19");
  }

  /// <summary>
  /// A non-browsable bool view that reads and writes the filter's Value, so both properties share
  /// one stored value. The same pattern is used for ApproximationFilter, AlertFile, ShowAlertIcon,
  /// AlertForeColor and AlertBGColor.
  /// </summary>
  [DataMember]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "RepetitiveAlert"
  )]
  [Browsable(false)]
  public bool UseRepetitiveAlert
  {
    get => this.UseRepetitiveAlertFilter.Value;
    set => this.UseRepetitiveAlertFilter.Value = value;
  }

  [DataMember]
  [Range(0, 100000)]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "ApproximationFilter"
  )]
  [ChartProperty]
  public FilterInt FilterApproximation
  {
    get => this.approximationFilter;
    set => this.SetTrackedProperty<FilterInt>(ref this.approximationFilter, value, (Action<string>) null, "RectangleObj_09");
  }

  /// <summary>
  /// The tolerance, in price units, that OnTickUpdate compares against. It is declared with a range
  /// of 0 to 100000.
  /// </summary>
  [DataMember]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "ApproximationFilter"
  )]
  [Browsable(false)]
  public int ApproximationFilter
  {
    get => this.FilterApproximation.Value;
    set => this.FilterApproximation.Value = value;
  }

  [DataMember]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "AlertFile"
  )]
  [ChartProperty]
  public FilterString AlertFileFilter
  {
    get => this.alertFileFilter;
    set => this.SetTrackedProperty<FilterString>(ref this.alertFileFilter, value, (Action<string>) null, "RectangleObj_16");
  }

  [DataMember]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "AlertFile"
  )]
  [Browsable(false)]
  public string AlertFile
  {
    get => this.AlertFileFilter.Value;
    set => this.AlertFileFilter.Value = value;
  }

  [ChartProperty]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "ShowAlertIcon"
  )]
  [DataMember]
  public FilterBool ShowAlertIconFilter
  {
    get => this.showAlertIconFilter;
    set => this.SetTrackedProperty<FilterBool>(ref this.showAlertIconFilter, value, (Action<string>) null, "RectangleObj_22");
  }

  [DataMember]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "ShowAlertIcon"
  )]
  [Browsable(false)]
  public bool ShowAlertIcon
  {
    get => this.ShowAlertIconFilter.Value;
    set => this.ShowAlertIconFilter.Value = value;
  }

  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "FontColor"
  )]
  [DataMember]
  [ChartProperty]
  public FilterColor AlertForeColorFilter
  {
    get => this.alertForeColorFilter;
    set
    {
      FilterColor newValue = value;
      // The callback copies the filter's color into alertForeColor after converting it to a
      // drawing color. AlertBGColorFilter does the same for alertBgColor.
      this.SetTrackedProperty<FilterColor>(ref this.alertForeColorFilter, newValue, (Action<string>) (d => this.alertForeColor = newValue.Value.To()), "RectangleObj_10");
    }
  }

  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "FontColor"
  )]
  [DataMember]
  [Browsable(false)]
  public System.Windows.Media.Color AlertForeColor
  {
    get => this.AlertForeColorFilter.Value;
    set => this.AlertForeColorFilter.Value = value;
  }

  [DataMember]
  [ChartProperty]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "BackGround"
  )]
  public FilterColor AlertBGColorFilter
  {
    get => this.alertBgColorFilter;
    set
    {
      FilterColor newValue = value;
      this.SetTrackedProperty<FilterColor>(ref this.alertBgColorFilter, newValue, (Action<string>) (d => this.alertBgColor = newValue.Value.To()), "RectangleObj_18");
    }
  }

  [DataMember]
  [Display(
    ResourceType = typeof (Strings),
    GroupName = "AproximationAlert",
    Name = "BackGround"
  )]
  [Browsable(false)]
  public System.Windows.Media.Color AlertBGColor
  {
    get => this.AlertBGColorFilter.Value;
    set => this.AlertBGColorFilter.Value = value;
  }

  /// <summary>
  /// Price of the first corner. After any mouse-up that does not happen during placement,
  /// FirstPrice holds the lower of the two prices and SecondPrice the higher.
  /// </summary>
  [ChartProperty]
  [Browsable(false)]
  [DataMember]
  public double FirstPrice
  {
    get => this.firstPrice;
    set => this.firstPrice = value;
  }

  [Browsable(false)]
  [DataMember]
  [ChartProperty]
  public int FirstPos
  {
    get => this.firstPos;
    set => this.firstPos = value;
  }

  [ChartProperty]
  [DataMember]
  [Browsable(false)]
  public double SecondPrice
  {
    get => this.secondPrice;
    set => this.secondPrice = value;
  }

  [DataMember]
  [Browsable(false)]
  [ChartProperty]
  public int SecondPos
  {
    get => this.secondPos;
    set => this.secondPos = value;
  }

  /// <summary>
  /// Serialized with the prices so the corners can be placed again by time when the object is
  /// attached to a chart.
  /// </summary>
  [DataMember]
  [Browsable(false)]
  public DateTime _firstTime
  {
    get => this.firstTime;
    set => this.firstTime = value;
  }

  [DataMember]
  [Browsable(false)]
  public DateTime _secondTime
  {
    get => this.secondTime;
    set => this.secondTime = value;
  }

  /// <summary>
  /// Checks the two price edges against new data and raises at most one alert per edge until that
  /// edge is re-armed. With a panel, it reads the last value of each value series; on the main
  /// chart, it reads every tick in the batch.
  /// </summary>
  public override void OnTickUpdate(List<Tick> ticks)
  {
    if (!this.UseApproximationAlert)
      return;
    // Both dictionaries are created here when missing, so the lookups below always have a map to
    // use.
    if (this.lastAlertPrices == null)
      this.lastAlertPrices = new Dictionary<IDataSeries, double>();
    if (this.lastSecondAlertPrices == null)
      this.lastSecondAlertPrices = new Dictionary<IDataSeries, double>();
    // The tolerance is in unscaled price units. A value of 0 alerts only on an exact match.
    int tolerance = this.FilterApproximation.Value;
    if (this.Panel != null)
    {
      IPanel panel = (IPanel) this.Panel;
      object syncRoot = panel.SyncRoot;
      bool lockTaken = false;
      try
      {
        // The panel's SyncRoot is held while its series are enumerated and read, and the finally
        // block releases it only if it was actually taken.
        Monitor.Enter(syncRoot, ref lockTaken);
        foreach (IDataSeries series in panel.DataSeries)
        {
          // Only value series are checked. Other series types in the panel are skipped.
          if (series is ValueDataSeries)
          {
            // The last element is unboxed as decimal and then converted to double, so the series
            // must hold boxed decimal values.
            double seriesValue = (double) (Decimal) (object) series[series.Count - 1];
            double storedFirstPrice;
            // A series not yet in the map reads as 0, the same as an edge that has been re-armed.
            this.lastAlertPrices.TryGetValue(series, out storedFirstPrice);
            // Each edge keeps its own stored price per series, so one edge never overwrites the
            // other.
            if (Math.Abs(storedFirstPrice - this.FirstPrice) > 0.0001)
            {
              // Example: FirstPrice 100, tolerance 3, last value 102. The difference 2 is within
              // 3, so 100 is stored and an alert is shown. Later values then stay silent while 100
              // remains stored.
              if (Math.Abs(seriesValue - this.FirstPrice) <= (double) tolerance)
              {
                // Storing the edge price disarms it. Moving the edge to a new price arms it again,
                // because the stored value then differs by more than 0.0001.
                this.lastAlertPrices[series] = this.FirstPrice;
                ChartViewModel chartCore = this.ChartCore;
                string name = this.AlertFileFilter.Value;
                string instrument = this.GetChartSource().Instrument.Name;
                // The message is a fixed label followed by the edge price in its default string
                // form. The main-chart path uses FormatPrice instead.
                string message = $"Прямоугольник: {this.FirstPrice}";
                chartCore.ShowAlert(name, instrument, message, this.AlertBGColorFilter.Value, this.AlertForeColorFilter.Value, new DateTime?(), null);
              }
            }
            else if (this.UseRepetitiveAlertFilter.Value && Math.Abs(seriesValue - this.FirstPrice) > (double) tolerance)
              this.lastAlertPrices[series] = 0.0;
            // The second edge repeats the same steps with its own map, so alerts at the two edges
            // do not block each other.
            double storedSecondPrice;
            this.lastSecondAlertPrices.TryGetValue(series, out storedSecondPrice);
            if (Math.Abs(storedSecondPrice - this.SecondPrice) > 0.0001)
            {
              if (Math.Abs(seriesValue - this.SecondPrice) <= (double) tolerance)
              {
                this.lastSecondAlertPrices[series] = this.SecondPrice;
                ChartViewModel chartCore = this.ChartCore;
                string name = this.AlertFileFilter.Value;
                string instrument = this.GetChartSource().Instrument.Name;
                string message = $"Прямоугольник: {this.SecondPrice}";
                chartCore.ShowAlert(name, instrument, message, this.AlertBGColorFilter.Value, this.AlertForeColorFilter.Value, new DateTime?(), null);
              }
            }
            else if (this.UseRepetitiveAlertFilter.Value && Math.Abs(seriesValue - this.SecondPrice) > (double) tolerance)
              this.lastSecondAlertPrices[series] = 0.0;
          }
        }
      }
      finally
      {
        // The lock is released only when Monitor.Enter actually took it.
        if (lockTaken)
          Monitor.Exit(syncRoot);
      }
    }
    else
    {
      // Without a panel, tick prices are compared in scaled units. Example: FirstPrice 50 with
      // ChartScale 100 gives 5000, and a tolerance of 3 becomes 300.
      double scaledFirstPrice = this.FirstPrice * this.GetChartParameters().ChartScale;
      double scaledSecondPrice = this.SecondPrice * this.GetChartParameters().ChartScale;
      // Ticks are processed in order, so within one batch an edge can alert, re-arm on a tick
      // outside the band and alert again on a later tick.
      foreach (Tick tick in ticks)
      {
        // The main chart keeps one stored price per edge.
        if (Math.Abs(this.lastAlertPrice - scaledFirstPrice) > 0.0001)
        {
          // Example: scaled edge 5000, tolerance 300, tick at 5250. The difference 250 is within
          // 300, so the alert fires and 5000 is stored.
          if (Math.Abs(tick.Price - scaledFirstPrice) <= (double) tolerance * this.GetChartParameters().ChartScale)
          {
            this.lastAlertPrice = scaledFirstPrice;
            this.ChartCore.ShowAlert(this.AlertFileFilter.Value, this.GetChartSource().Instrument.Name, "Прямоугольник: " + this.FormatPrice(this.FirstPrice), this.AlertBGColorFilter.Value, this.AlertForeColorFilter.Value, new DateTime?(), null);
          }
        }
        else if (this.UseRepetitiveAlertFilter.Value && Math.Abs(tick.Price - scaledFirstPrice) > (double) tolerance * this.GetChartParameters().ChartScale)
          this.lastAlertPrice = 0.0;
        // The second edge uses its own stored value, so both edges can alert on the same tick.
        if (Math.Abs(this.lastSecondAlertPrice - scaledSecondPrice) > 0.0001)
        {
          if (Math.Abs(tick.Price - scaledSecondPrice) <= (double) tolerance * this.GetChartParameters().ChartScale)
          {
            this.lastSecondAlertPrice = scaledSecondPrice;
            this.ChartCore.ShowAlert(this.AlertFileFilter.Value, this.GetChartSource().Instrument.Name, "Прямоугольник: " + this.FormatPrice(this.SecondPrice), this.AlertBGColorFilter.Value, this.AlertForeColorFilter.Value, new DateTime?(), null);
          }
        }
        else if (this.UseRepetitiveAlertFilter.Value && Math.Abs(tick.Price - scaledSecondPrice) > (double) tolerance * this.GetChartParameters().ChartScale)
          this.lastSecondAlertPrice = 0.0;
      }
    }
  }

  /// <summary>
  /// Computes pixel coordinates and handle areas from the stored corners, skips drawing when the
  /// rectangle is entirely outside the chart area, and then draws the rectangle and its markers.
  /// Any exception is logged, so one bad frame does not stop rendering.
  /// </summary>
  protected override void OnRender(RenderContext context)
  {
    try
    {
      base.OnRender(context);
      // While the object is still attached to the cursor before its first click, only the base
      // drawing runs.
      if (this.IsUnderCursor)
        return;
      if (this.FirstPos < 0 && this.SecondPos < 0)
        return;
      // The candle range is ordered whichever way the corners were dragged.
      int firstCandle = Math.Min(this.FirstPos, this.SecondPos);
      int lastCandle = Math.Max(this.FirstPos, this.SecondPos);
      // The body runs from the open of the first candle to the close of the last candle, clamped
      // to TotalCandles. When firstCandle is outside 0 to TotalCandles, the corner prices are used
      // instead. Example: candles 10 to 14 with an open of 100 at 10 and a close of 105 at 14 give
      // a body of 100 to 105.
      double bodyOpen = firstCandle >= 0 && firstCandle <= this.GetChartParameters().TotalCandles ? this.GetChartSource().Candles[Math.Max(firstCandle, 0)].Open : this.FirstPrice;
      double bodyClose = firstCandle >= 0 && firstCandle <= this.GetChartParameters().TotalCandles ? this.GetChartSource().Candles[Math.Min(lastCandle, this.GetChartParameters().TotalCandles)].Close : this.SecondPrice;
      // The body limits are ordered, because a falling range has its close below its open.
      double bodyLow = Math.Min(bodyOpen, bodyClose);
      double bodyHigh = Math.Max(bodyOpen, bodyClose);
      this.firstX = this.GetChartCoordinates().GetXByBar(this.FirstPos, true);
      // The second x is taken at SecondPos + 1, one bar beyond the second position.
      this.secondX = this.GetChartCoordinates().GetXByBar(this.SecondPos + 1, true);
      if (this.UseAdditionalProportion)
      {
        // The width is stretched by 100 / PercentComplete. Example: firstX 100, secondX 300,
        // PercentComplete 50 gives a width of 200 × 100 / 50 = 400, so secondX becomes 500.
        int stretchedWidth = Convert.ToInt32((Decimal) ((this.secondX - this.firstX) * 100) / this.PercentComplete);
        this.secondX = this.firstX + stretchedWidth;
      }
      int x = this.GetChartCoordinates().RightBottom.X;
      int chartTop = 0;
      // Prices are rounded to whole numbers before the y lookup. Convert.ToInt32 rounds halves to
      // even, so 100.5 becomes 100 and 101.5 becomes 102.
      int maxPrice = Convert.ToInt32(Math.Max(this.FirstPrice, this.SecondPrice));
      int minPrice = Convert.ToInt32(Math.Min(this.FirstPrice, this.SecondPrice));
      int bodyTopY = 0;
      int bodyBottomY = 0;
      // For Footprint and Range bars, the y lookup is called with its second argument true, and
      // each lower bound is taken one unit lower. Example: prices 100 and 105 look up 99 and 105.
      if (this.GetChartParameters().BarsType != BarsType.Footprint && this.GetChartParameters().BarsType != BarsType.Range)
      {
        this.firstY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(minPrice), false, false);
        this.secondY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(maxPrice), false, false);
        bodyTopY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(bodyHigh), false, false);
        bodyBottomY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(bodyLow), false, false);
      }
      else
      {
        this.firstY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(minPrice - 1), true, false);
        this.secondY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(maxPrice), true, false);
        bodyTopY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(bodyHigh), true, false);
        bodyBottomY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(bodyLow - 1.0), true, false);
      }
      int chartHeight = this.GetChartCoordinates().ChartArea.Height;
      // The midpoints are the halfway points between the edges whatever their order. Example:
      // firstX 300 and secondX 100 give middleX 200.
      this.middleX = Math.Min(this.firstX, this.secondX) + Math.Abs(this.secondX - this.firstX) / 2;
      this.middleY = Math.Min(this.firstY, this.secondY) + Math.Abs(this.secondY - this.firstY) / 2;
      // Drawing is skipped when both x values are past the right edge, or both y values are below
      // the chart height or above 0. In that case the handle areas keep their previous values.
      if (this.firstX > x && this.secondX > x)
        return;
      if (this.firstY > chartHeight && this.secondY > chartHeight)
        return;
      if (this.firstY < chartTop && this.secondY < chartTop)
        return;
      // The handles are the four corners, the middles of the two price edges, and the middles of
      // the two time edges.
      this.firstRectBounds = this.GetHandleRect(this.firstX, this.firstY);
      this.secondRectBounds = this.GetHandleRect(this.secondX, this.secondY);
      this.thirdRectBounds = this.GetHandleRect(this.firstX, this.secondY);
      this.fourthRectBounds = this.GetHandleRect(this.secondX, this.firstY);
      this.fifthRectBounds = this.GetHandleRect(this.middleX, this.firstY);
      this.sixthRectBounds = this.GetHandleRect(this.middleX, this.secondY);
      this.seventhRectBounds = this.GetHandleRect(this.firstX, this.middleY);
      this.eighthRectBounds = this.GetHandleRect(this.secondX, this.middleY);
      // The rectangle is drawn before the markers so the markers sit on top of the fill and frame.
      this.RenderRectangle(context, x, chartHeight, bodyTopY, bodyBottomY, maxPrice, minPrice, firstCandle, lastCandle, bodyOpen, bodyClose);
      this.RenderMarkers(context, x, chartHeight);
    }
    catch (Exception ex)
    {
      // The error is logged under a fixed key, and nothing is drawn for this frame.
      LoggerHelper.LogError((object) this, "RectangleObj_20", ex, true);
    }
  }

  /// <summary>
  /// The chart scale is recorded on every click so that OnChartAttached can detect a scale change.
  /// A left click while the object is attached to the cursor fixes the first corner and starts
  /// dragging the second one. Any other left click ends that drag, and a right click is passed to
  /// HandleDoubleClick.
  /// </summary>
  public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
  {
    this._lastScale = this.GetChartParameters().ChartScale;
    if (e.Button == System.Windows.Forms.MouseButtons.Left)
    {
      if (this.IsUnderCursor)
      {
        this.IsUnderCursor = false;
        int currentCandle = this.GetChartParameters().CurrentCandle;
        // Both positions and both times start at the clicked candle. Only FirstPrice is taken from
        // the mouse, and SecondPrice keeps its current value until ProcessMouseMove overwrites it.
        this.SecondPos = currentCandle;
        this.FirstPos = currentCandle;
        this._firstTime = this._secondTime = this.GetBarTime(this.FirstPos, false);
        this.FirstPrice = this.GetChartParameters().CurrentPriceBelowMouse;
        // From here on, ProcessMouseMove moves the second corner with the mouse.
        this.AutoSetSecondPos = true;
        // hitTolerance is the absolute product of the price span and the bar span. Example: prices
        // 100 and 110 over bars 20 and 25 give 50.
        this.hitTolerance = Math.Abs((this.FirstPrice - this.SecondPrice) * (double) (this.FirstPos - this.SecondPos));
        return true;
      }
      // A later left click recomputes the same product and ends the second-corner drag.
      this.hitTolerance = Math.Abs((this.FirstPrice - this.SecondPrice) * (double) (this.FirstPos - this.SecondPos));
      this.AutoSetSecondPos = false;
    }
    else if (e.Button == System.Windows.Forms.MouseButtons.Right && this.HandleDoubleClick(e))
      return true;
    return false;
  }

  /// <summary>
  /// Attaches the object to a chart, rescales main-chart prices if the chart scale changed, and
  /// rebuilds the bar positions from the stored times.
  /// </summary>
  public override void OnChartAttached(ChartViewModel chart)
  {
    this.ChartCore = chart;
    // Only objects on the main chart, with no panel, are rescaled, because only the main-chart
    // alert path works in scaled prices.
    if (this.Panel == null && this._lastScale != this.GetChartParameters().ChartScale)
    {
      // Prices are multiplied by the old scale over the new one. Example: _lastScale 100 and a new
      // scale of 10 give a ratio of 10, so a price of 5 becomes 50.
      double scaleRatio = (double) this._lastScale / (double) this.GetChartParameters().ChartScale;
      this.FirstPrice *= scaleRatio;
      this.SecondPrice *= scaleRatio;
      this._lastScale = this.GetChartParameters().ChartScale;
    }
    // Positions come from the saved times, not the saved indexes, so they match the bars of the
    // chart now attached.
    this.FirstPos = this.GetBarIndex(this._firstTime);
    this.SecondPos = this.GetBarIndex(this._secondTime);
    this.hitTolerance = Math.Abs((this.FirstPrice - this.SecondPrice) * (double) (this.FirstPos - this.SecondPos));
  }

  /// <summary>
  /// Updates hover state and applies the current mouse position to whatever is being placed or
  /// dragged. It returns true when the object changed, and otherwise reports whether the hover
  /// state flipped.
  /// </summary>
  public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
  {
    bool mouseOver = this.MouseOver;
    // Hover means the mouse is over a handle or inside the body, judged by the areas from the last
    // render.
    this.MouseOver = this.IsDoubleClickHandled(e);
    // During placement, the second corner follows the mouse with no snapping.
    if (this.AutoSetSecondPos)
    {
      this.SecondPos = this.GetChartParameters().CurrentCandle;
      this._secondTime = this.GetBarTime(this.SecondPos, false);
      this.SecondPrice = this.GetChartParameters().CurrentPriceBelowMouse;
      return true;
    }
    if (this._pressedElement != RectangleObj.Selection.NONE)
    {
      // TryFinishCreation is given the first chance to end the drag. When it succeeds, the grabbed
      // element is cleared.
      if (this.TryFinishCreation(e))
      {
        this._pressedElement = RectangleObj.Selection.NONE;
        return true;
      }
      // Corner handles snap the mouse bar and price through FindNearestPoint before both the time
      // and the price of that corner are set.
      if (this._pressedElement == RectangleObj.Selection.FirstRect)
      {
        int bar = this.GetChartParameters().CurrentCandle;
        double price = this.GetChartParameters().CurrentPriceBelowMouse;
        this.FindNearestPoint(ref price, ref bar);
        this.FirstPos = bar;
        this.FirstPrice = price;
        this._firstTime = this.GetBarTime(this.FirstPos, false);
        return true;
      }
      if (this._pressedElement == RectangleObj.Selection.SecondRect)
      {
        int bar = this.GetChartParameters().CurrentCandle;
        double price = this.GetChartParameters().CurrentPriceBelowMouse;
        this.FindNearestPoint(ref price, ref bar);
        this.SecondPos = bar;
        this.SecondPrice = price;
        this._secondTime = this.GetBarTime(this.SecondPos, false);
        return true;
      }
      // The third handle sits at firstX and secondY, so it moves the first time and the second
      // price. This matches secondY only while SecondPrice is the higher price, which
      // ProcessMouseUp keeps true.
      if (this._pressedElement == RectangleObj.Selection.ThirdRect)
      {
        int bar = this.GetChartParameters().CurrentCandle;
        double price = this.GetChartParameters().CurrentPriceBelowMouse;
        this.FindNearestPoint(ref price, ref bar);
        this.FirstPos = bar;
        this._firstTime = this.GetBarTime(this.FirstPos, false);
        this.SecondPrice = price;
        return true;
      }
      // The fourth handle sits at secondX and firstY, so it moves the second time and the first
      // price.
      if (this._pressedElement == RectangleObj.Selection.FourthRect)
      {
        int bar = this.GetChartParameters().CurrentCandle;
        double price = this.GetChartParameters().CurrentPriceBelowMouse;
        this.FindNearestPoint(ref price, ref bar);
        this.SecondPos = bar;
        this._secondTime = this.GetBarTime(this.SecondPos, false);
        this.FirstPrice = price;
        return true;
      }
      // The middle handles on the price edges change one price only. The snapped bar is not used.
      if (this._pressedElement == RectangleObj.Selection.FifthRect)
      {
        int bar = this.GetChartParameters().CurrentCandle;
        double price = this.GetChartParameters().CurrentPriceBelowMouse;
        this.FindNearestPoint(ref price, ref bar);
        this.FirstPrice = price;
        return true;
      }
      if (this._pressedElement == RectangleObj.Selection.SixthRect)
      {
        int bar = this.GetChartParameters().CurrentCandle;
        double price = this.GetChartParameters().CurrentPriceBelowMouse;
        this.FindNearestPoint(ref price, ref bar);
        this.SecondPrice = price;
        return true;
      }
      // The middle handles on the time edges change one bar and its time only, taken directly from
      // the current candle without snapping.
      if (this._pressedElement == RectangleObj.Selection.SeventhRect)
      {
        this.FirstPos = this.GetChartParameters().CurrentCandle;
        this._firstTime = this.GetBarTime(this.FirstPos, false);
        return true;
      }
      if (this._pressedElement == RectangleObj.Selection.EighthRect)
      {
        this.SecondPos = this.GetChartParameters().CurrentCandle;
        this._secondTime = this.GetBarTime(this.SecondPos, false);
        return true;
      }
      // Dragging the body shifts both corners by the same bar and price change, so the size is
      // kept.
      if (this._pressedElement == RectangleObj.Selection.Line)
      {
        double currentPrice = this.GetChartParameters().CurrentPriceBelowMouse;
        // The shifts are measured from the previous step. Example: the last step was at price 100,
        // candle 50, and the mouse is now at 102, candle 53. The shifts are -2 and -3, so both
        // positions gain 3 and both prices gain 2.
        double priceShift = this.dragStartPrice - currentPrice;
        int barShift = this.dragStartCandle - this.GetChartParameters().CurrentCandle;
        this.FirstPos -= barShift;
        this.SecondPos -= barShift;
        this.FirstPrice -= priceShift;
        this.SecondPrice -= priceShift;
        this._secondTime = this.GetBarTime(this.SecondPos, false);
        this._firstTime = this.GetBarTime(this.FirstPos, false);
        // The drag start is moved to the current point, so the next move applies only the new
        // change.
        this.dragStartPrice = currentPrice;
        this.dragStartCandle = this.GetChartParameters().CurrentCandle;
        return true;
      }
    }
    // When nothing was grabbed, a redraw is requested only if the hover state changed.
    return mouseOver != this.MouseOver;
  }

  /// <summary>
  /// Any hit on a handle or the body counts, using the areas from the last render.
  /// </summary>
  public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
  {
    return this.GetSelection(e.Location) != RectangleObj.Selection.NONE;
  }

  /// <summary>
  /// Handles left presses only. A press that lands on a selected rectangle records which element
  /// was grabbed and the drag start point.
  /// </summary>
  public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
  {
    if (e.Button != System.Windows.Forms.MouseButtons.Left)
      return false;
    // During placement the press is consumed without changing state. The click handler and mouse
    // moves drive that phase.
    if (this.IsUnderCursor || this.AutoSetSecondPos)
      return true;
    // The press is stored so ProcessMouseUp can detect a click without movement.
    if (!this.AutoSetSecondPos)
      this.mouseDownArgs = e;
    // A rectangle that is not selected can be hit but not grabbed. It has to be selected by a
    // click first.
    if (this.IsDoubleClickHandled(e) && this.Selected)
    {
      // isCreating is set when a key is pressed and being processed at the moment of the press.
      if (this.GetChartContext().GetPressedKey() != null && this.GetChartContext().GetIsKeyProcessing())
        this.isCreating = true;
      this._pressedElement = this.GetSelection(e.Location);
      this.dragStartPrice = (double) this.GetChartParameters().CurrentPriceBelowMouse;
      this.dragStartCandle = this.GetChartParameters().CurrentCandle;
    }
    // The press is claimed when it hits the object or when an element is still grabbed.
    return this.IsDoubleClickHandled(e) || this._pressedElement != RectangleObj.Selection.NONE;
  }

  /// <summary>
  /// Ends a press. It forwards the release to lastCreated, puts the two prices in order and toggles
  /// selection when the release is a plain click on the object.
  /// </summary>
  public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
  {
    // lastCreated is forwarded the release once and then cleared, even for buttons other than the
    // left one.
    if (this.lastCreated != null)
      this.lastCreated.ProcessMouseUp(e);
    this.lastCreated = null;
    if (e.Button != System.Windows.Forms.MouseButtons.Left)
      return false;
    // Outside placement, the prices are swapped when needed so that FirstPrice is the lower one.
    // The handle code in ProcessMouseMove relies on this order.
    if (!this.AutoSetSecondPos)
    {
      double higherPrice = Math.Max(this.FirstPrice, this.SecondPrice);
      double lowerPrice = Math.Min(this.FirstPrice, this.SecondPrice);
      this.FirstPrice = lowerPrice;
      this.SecondPrice = higherPrice;
    }
    else
      return true;
    // The grabbed element is read before it is cleared, so the return value can still report that
    // a drag took place.
    RectangleObj.Selection pressedElement = this._pressedElement;
    this._pressedElement = RectangleObj.Selection.NONE;
    // Selection toggles only when the release is at exactly the press point and still over the
    // object. Example: a press and release both at (10, 20) inside the body flips Selected; any
    // movement in between does not.
    if (this.mouseDownArgs == null || (double) this.mouseDownArgs.X != (double) e.X || (double) this.mouseDownArgs.Y != (double) e.Y || !this.IsDoubleClickHandled(e))
      return pressedElement != RectangleObj.Selection.NONE;
    this.Selected = !this.Selected;
    return true;
  }

  /// <summary>
  /// The cursor follows the hit: a move cursor on the body, diagonal arrows on corners, vertical
  /// arrows on price-edge middles and horizontal arrows on time-edge middles. Handles only change
  /// the cursor while the object is selected.
  /// </summary>
  public override StdCursor GetCursor(RenderControlMouseEventArgs e)
  {
    if (this.IsUnderCursor || this.AutoSetSecondPos)
      return StdCursor.Hand;
    if (this.Selected)
    {
      RectangleObj.Selection selection = this.GetSelection(e.Location);
      if (selection == RectangleObj.Selection.Line)
        return StdCursor.SizeAll;
      // FirstPosRect and SecondPosRect share the diagonal cursor with the corner handles.
      if (selection == RectangleObj.Selection.FirstRect || selection == RectangleObj.Selection.SecondRect || selection == RectangleObj.Selection.ThirdRect || selection == RectangleObj.Selection.FourthRect || selection == RectangleObj.Selection.FirstPosRect || selection == RectangleObj.Selection.SecondPosRect)
        return StdCursor.SizeNESW;
      if (selection == RectangleObj.Selection.FifthRect || selection == RectangleObj.Selection.SixthRect)
        return StdCursor.SizeNS;
      if (selection == RectangleObj.Selection.SeventhRect || selection == RectangleObj.Selection.EighthRect)
        return StdCursor.SizeWE;
    }
    else if (this.MouseOver)
      return StdCursor.Hand;
    return base.GetCursor(e);
  }

  /// <summary>
  /// Reports how close a point is to the object. The value is -2 during placement, -1 on any
  /// handle, the pixel distance to the nearest edge coordinate inside the body, and the base result
  /// elsewhere.
  /// </summary>
  public override double GetHitDistance(System.Drawing.Point point)
  {
    if (this.AutoSetSecondPos || this.IsUnderCursor)
      return -2.0;
    switch (this.GetSelection(point))
    {
      case RectangleObj.Selection.FirstRect:
      case RectangleObj.Selection.SecondRect:
      case RectangleObj.Selection.ThirdRect:
      case RectangleObj.Selection.FourthRect:
      case RectangleObj.Selection.FifthRect:
      case RectangleObj.Selection.SixthRect:
      case RectangleObj.Selection.SeventhRect:
      case RectangleObj.Selection.EighthRect:
      case RectangleObj.Selection.FirstPosRect:
      case RectangleObj.Selection.SecondPosRect:
        return -1.0;
      case RectangleObj.Selection.Line:
        // The distance is the smallest gap to any of the four edge coordinates. Example: point
        // (150, 80) with x edges 100 and 300 and y edges 60 and 200 gives min(50, 150, 20, 120) =
        // 20.
        return (double) Math.Min(Math.Min(Math.Abs(point.X - this.firstX), Math.Abs(point.X - this.secondX)), Math.Min(Math.Abs(point.Y - this.firstY), Math.Abs(point.Y - this.secondY)));
      case RectangleObj.Selection.NONE:
        return base.GetHitDistance(point);
      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  /// <summary>
  /// Copies the object through the base copy and attaches the copy to the same chart. If anything
  /// throws, the exception is written to the console and a new default rectangle is returned
  /// instead.
  /// </summary>
  public override DrawingObject CreateCopy()
  {
    try
    {
      RectangleObj copy = (RectangleObj) base.CreateCopy();
      // UseApproximationAlert is set both before and after AttachToChart, so the copy ends with
      // the source's value whatever attaching does to it.
      copy.UseApproximationAlert = this.UseApproximationAlert;
      copy.AttachToChart(this.ChartCore);
      copy.UseApproximationAlert = this.UseApproximationAlert;
      return (DrawingObject) copy;
    }
    catch (Exception ex)
    {
      Console.WriteLine((object) ex);
    }
    return (DrawingObject) new RectangleObj(this.ChartCore);
  }

  public override string ToString() => "Rectangle Statistic";

  /// <summary>
  /// Maps a mouse point to the element under it. Points to the right of the chart area or outside
  /// its height give NONE. The handles are tested from first to eighth, and the body is tested
  /// last.
  /// </summary>
  protected virtual RectangleObj.Selection GetSelection(System.Drawing.Point mouse)
  {
    int x = this.GetChartCoordinates().RightBottom.X;
    int top = 0;
    int height = this.GetChartCoordinates().ChartArea.Height;
    if (mouse.X > x || mouse.Y < top || mouse.Y > height)
      return RectangleObj.Selection.NONE;
    // When handles overlap on a small rectangle, the handle tested first wins.
    if (this.ContainsPoint(this.firstRectBounds, mouse))
      return RectangleObj.Selection.FirstRect;
    if (this.ContainsPoint(this.secondRectBounds, mouse))
      return RectangleObj.Selection.SecondRect;
    if (this.ContainsPoint(this.thirdRectBounds, mouse))
      return RectangleObj.Selection.ThirdRect;
    if (this.ContainsPoint(this.fourthRectBounds, mouse))
      return RectangleObj.Selection.FourthRect;
    if (this.ContainsPoint(this.fifthRectBounds, mouse))
      return RectangleObj.Selection.FifthRect;
    if (this.ContainsPoint(this.sixthRectBounds, mouse))
      return RectangleObj.Selection.SixthRect;
    if (this.ContainsPoint(this.seventhRectBounds, mouse))
      return RectangleObj.Selection.SeventhRect;
    if (this.ContainsPoint(this.eighthRectBounds, mouse))
      return RectangleObj.Selection.EighthRect;
    // A point within the edges but on no handle counts as the body, called Line.
    return mouse.Y >= Math.Min(this.firstY, this.secondY) && mouse.Y <= Math.Max(this.firstY, this.secondY) && mouse.X >= Math.Min(this.firstX, this.secondX) && mouse.X <= Math.Max(this.firstX, this.secondX) ? RectangleObj.Selection.Line : RectangleObj.Selection.NONE;
  }

  /// <summary>
  /// Unlike Rectangle.Contains, the test includes the right and bottom edges. A handle at X 10 with
  /// Width 6 matches X values from 10 to 16.
  /// </summary>
  protected bool ContainsPoint(Rectangle rect, System.Drawing.Point point)
  {
    return point.Y >= rect.Y && point.Y <= rect.Y + rect.Height && point.X >= rect.X && point.X <= rect.X + rect.Width;
  }

  /// <summary>
  /// Draws the handle markers when the object is selected, hovered or being placed. Each marker is
  /// drawn only if its x is strictly between 0 and the chart width and its y is between 0 and the
  /// chart height.
  /// </summary>
  private void RenderMarkers(RenderContext context, int width, int height)
  {
    if (!this.Selected && !this.MouseOver && !this.AutoSetSecondPos)
      return;
    if (this.firstX > 0 && this.firstX < width && this.firstY >= 0 && this.firstY <= height)
      this.RenderSelectionMarker(context, this.firstRectBounds);
    if (this.secondX > 0 && this.secondX < width && this.secondY >= 0 && this.secondY <= height)
      this.RenderSelectionMarker(context, this.secondRectBounds);
    if (this.firstX > 0 && this.firstX < width && this.secondY >= 0 && this.secondY <= height)
      this.RenderSelectionMarker(context, this.thirdRectBounds);
    if (this.secondX > 0 && this.secondX < width && this.firstY >= 0 && this.firstY <= height)
      this.RenderSelectionMarker(context, this.fourthRectBounds);
    if (this.middleX > 0 && this.middleX < width && this.firstY >= 0 && this.firstY <= height)
      this.RenderSelectionMarker(context, this.fifthRectBounds);
    if (this.middleX > 0 && this.middleX < width && this.secondY >= 0 && this.secondY <= height)
      this.RenderSelectionMarker(context, this.sixthRectBounds);
    if (this.firstX > 0 && this.firstX < width && this.middleY >= 0 && this.middleY <= height)
      this.RenderSelectionMarker(context, this.seventhRectBounds);
    if (this.secondX > 0 && this.secondX < width && this.middleY >= 0 && this.middleY <= height)
      this.RenderSelectionMarker(context, this.eighthRectBounds);
  }

  /// <summary>
  /// Draws the fill, the optional footprint grid and the frame, using the coordinates cached by
  /// OnRender. firstPrice and secondPrice here are the body's open and close, which choose the
  /// frame color.
  /// </summary>
  private void RenderRectangle(
    RenderContext context,
    int width,
    int height,
    int top,
    int bottom,
    int maxPrice,
    int minPrice,
    int firstCandle,
    int lastCandle,
    double firstPrice,
    double secondPrice)
  {
    // Selected objects have their handle markers drawn here, with the same visibility tests as
    // RenderMarkers.
    if (this.Selected)
    {
      if (this.firstX > 0 && this.firstX < width && this.firstY >= 0 && this.firstY <= height)
        this.RenderSelectionMarker(context, this.firstRectBounds);
      if (this.secondX > 0 && this.secondX < width && this.secondY >= 0 && this.secondY <= height)
        this.RenderSelectionMarker(context, this.secondRectBounds);
      if (this.firstX > 0 && this.firstX < width && this.secondY >= 0 && this.secondY <= height)
        this.RenderSelectionMarker(context, this.thirdRectBounds);
      if (this.secondX > 0 && this.secondX < width && this.firstY >= 0 && this.firstY <= height)
        this.RenderSelectionMarker(context, this.fourthRectBounds);
      if (this.middleX > 0 && this.middleX < width && this.firstY >= 0 && this.firstY <= height)
        this.RenderSelectionMarker(context, this.fifthRectBounds);
      if (this.middleX > 0 && this.middleX < width && this.secondY >= 0 && this.secondY <= height)
        this.RenderSelectionMarker(context, this.sixthRectBounds);
      if (this.firstX > 0 && this.firstX < width && this.middleY >= 0 && this.middleY <= height)
        this.RenderSelectionMarker(context, this.seventhRectBounds);
      if (this.secondX > 0 && this.secondX < width && this.middleY >= 0 && this.middleY <= height)
        this.RenderSelectionMarker(context, this.eighthRectBounds);
    }
    // The horizontal span is clipped to the chart width. Example: x values 900 and 1200 with a
    // width of 1000 give left 900 and right 1000.
    int left = Math.Min(Math.Min(this.firstX, this.secondX), width);
    int right = Math.Min(left + Math.Abs(this.secondX - this.firstX), width);
    int spanWidth = Math.Abs(left - right);
    // These record whether each price edge was within the chart height before clamping, so edges
    // pushed off-screen are not drawn at the clamped position.
    bool firstYOnScreen = this.firstY <= height;
    bool secondYOnScreen = this.secondY <= height;
    // The clamped y values are written back to the fields, and hit testing uses them until the
    // next render.
    this.firstY = Math.Min(this.firstY, height);
    this.secondY = Math.Min(this.secondY, height);
    top = Math.Min(top, height);
    bottom = Math.Min(bottom, height);
    Rectangle rect = new Rectangle();
    rect.X = left;
    rect.Y = Math.Min(this.firstY, this.secondY);
    rect.Width = Math.Abs(spanWidth);
    rect.Height = Math.Abs(this.secondY - this.firstY);
    // A rectangle of zero height draws nothing more: no fill, no grid and no frame.
    if (this.firstY == this.secondY)
      return;
    // The grid only appears on Footprint charts, with one horizontal line per whole price and one
    // vertical line per bar.
    if (this.ShowGrid && this.GetChartParameters().BarsType == BarsType.Footprint)
    {
      RenderPen pen = new RenderPen(this.GridColor);
      // The price lines start one unit below minPrice, matching the lowered bottom edge used for
      // Footprint y values in OnRender.
      for (int price = minPrice - 1; price <= maxPrice; ++price)
      {
        int y = this.GetChartCoordinates().GetYByPrice(price, true, false);
        if (y <= height)
          context.DrawLine(pen, left, y, left + rect.Width, y);
      }
      // The bar lines run to one bar past lastCandle and stop at the first line beyond the chart
      // width.
      for (int firstBar = firstCandle; firstBar <= lastCandle + 1; ++firstBar)
      {
        int x = this.GetChartCoordinates().GetXByBar(firstBar, true);
        if (x > width)
          break;
        context.DrawLine(pen, x, this.firstY, x, this.secondY);
      }
    }
    context.FillRectangle(this.areaColor, rect);
    // The frame uses lineColor when the body closes above its open or when UseDefaultLineColor is
    // off. Otherwise it uses BorderColor2.
    RenderPen framePen = new RenderPen(secondPrice > firstPrice || !this.UseDefaultLineColor ? this.lineColor : this.BorderColor2, (float) this.lineWidth)
    {
      DashStyle = this.Style
    };
    if (this.DrawFullFrame)
    {
      // The body box is inset by half the line width, with a minimum of 1. Example: width 3 gives
      // an inset of 1, and width 1 also gives 1 because 1 / 2 is 0.
      int inset = Math.Max(Convert.ToInt32(this.lineWidth / 2), 1);
      int innerLeftX = rect.X + inset;
      int innerRightX = rect.X + rect.Width - inset;
      int centerX = rect.X + rect.Width / 2;
      // The body top is drawn with a center line up to the higher price edge. That center line is
      // skipped when the two are at the same y.
      if (top <= height)
      {
        if (top != this.secondY)
          context.DrawLine(framePen, centerX, this.secondY, centerX, top);
        context.DrawLine(framePen, innerLeftX, top, innerRightX, top);
      }
      // The body's side lines are drawn only when the body has height.
      if (top != bottom)
      {
        context.DrawLine(framePen, innerRightX, top, innerRightX, bottom);
        context.DrawLine(framePen, innerLeftX, top, innerLeftX, bottom);
      }
      // The body bottom is drawn with a center line down to the lower price edge, which is skipped
      // when the two coincide.
      if (bottom <= height)
      {
        context.DrawLine(framePen, innerLeftX, bottom, innerRightX, bottom);
        if (bottom != this.firstY)
          context.DrawLine(framePen, centerX, bottom, centerX, this.firstY);
      }
    }
    else
    {
      // Without the full frame, the whole rectangle is outlined. The edge at rect.Y is drawn only
      // if secondY was on screen, and the edge at the bottom only if firstY was.
      if (secondYOnScreen)
        context.DrawLine(framePen, rect.X, rect.Y, rect.X + rect.Width, rect.Y);
      context.DrawLine(framePen, rect.X, rect.Y, rect.X, rect.Y + rect.Height);
      context.DrawLine(framePen, rect.X + rect.Width, rect.Y, rect.X + rect.Width, rect.Y + rect.Height);
      if (firstYOnScreen)
        context.DrawLine(framePen, rect.X, rect.Y + rect.Height, rect.X + rect.Width, rect.Y + rect.Height);
    }
  }

  /// <summary>
  /// Elements of the rectangle that the mouse can hit. FirstRect has the value 0, so
  /// default(Selection) is FirstRect rather than NONE, and the constructor sets _pressedElement to
  /// NONE explicitly.
  /// </summary>
  public enum Selection
  {
    FirstRect,
    SecondRect,
    NONE,
    Line,
    ThirdRect,
    FourthRect,
    FifthRect,
    SixthRect,
    SeventhRect,
    EighthRect,
    FirstPosRect,
    SecondPosRect,

    // the name CustomHistogramm reads
    Area
  }
}
