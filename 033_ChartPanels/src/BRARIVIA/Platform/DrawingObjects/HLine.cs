/*
 * Draws a horizontal price line on the main chart or on an indicator panel, lets the user place,
 * select and drag it with the mouse, and raises alerts when price reaches it. The mouse handlers
 * change Price, Selected, Pressed and MouseOver. DrawLine reads those on each render and records
 * hitRect and isVisible, and the hit tests rely on both until the next render. OnTickUpdate checks
 * each new value against a band around the line, keeping one state per panel series or a single
 * last price on the main chart. The style setters write back to static defaults, and the next line
 * copies those defaults when it is dropped on the chart.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using OBVENO.Indicators;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Platform.DrawingObjects;

[DataContract]
public class HLine : DrawingObject
{
    /// <summary>
    /// Shared defaults for newly placed lines. The instance setters below overwrite them, so the
    /// last style chosen on any line becomes the style of the next one.
    /// </summary>
    [DataMember]
    public static HLine.TextPosition DefaultTextPos = TextPosition.TopRight;
    [DataMember]
    public static int DefaultTextSize = 9;
    [DataMember]
    public static bool DefaultHidePrice;
    [DataMember]
    public static int DefaultWidth = 1;
    [DataMember]
    public static System.Windows.Media.Color DefaultLineColor = System.Windows.Media.Color.FromArgb(144, 26, 127, 224);
    [DataMember]
    public static DashStyle DefaultStyle = DashStyle.Solid;

    /// <summary>
    /// Current candle at the moment a drag starts on a selected line.
    /// </summary>
    protected int PressCandle;
    /// <summary>
    /// Half-width of the approach band in units of the price value, before it is multiplied by
    /// ChartScale. UseCrossAlert replaces it with zero.
    /// </summary>
    private int approximationFilter = 3;
    private bool useApproximationAlert;
    private bool useCrossAlert;
    private bool useRepetitiveAlert;
    private string alertFile = string.Empty;
    private bool showAlertIcon = true;
    private string text;
    /// <summary>
    /// Stored as System.Drawing colours and converted to and from WPF colours by the public
    /// properties.
    /// </summary>
    private System.Drawing.Color alertBackColor = System.Drawing.Color.FromArgb(255, 75, 72, 72);
    private System.Drawing.Color alertForeColor = System.Drawing.Color.FromArgb(255, 247, 249, 249);
    /// <summary>
    /// Set by DrawLine on each render: a strip 2 * DefaultLabelHeight tall, centred on the line's Y
    /// and spanning the chart area width. The hit tests and GetHitDistance read it.
    /// </summary>
    private Rectangle hitRect;
    private bool hidePrice;
    /// <summary>
    /// False when the last render skipped the line because it was outside the visible range.
    /// IsDoubleClickHandled then reports no hit.
    /// </summary>
    private bool isVisible;
    private System.Drawing.Color lineColor = System.Drawing.Color.FromArgb(144, 26, 127, 244);
    /// <summary>
    /// Last left-button press. ProcessMouseUp compares it with the release to detect a click
    /// without movement.
    /// </summary>
    private BRARIVIA.Rendering.Control.RenderControlMouseEventArgs mouseDownArgs;
    private Dictionary<IDataSeries, double> seriesValues = new Dictionary<IDataSeries, double>();
    private int textSize = 9;
    private DashStyle dashStyle;
    private HLine.TextPosition textPosition;
    private int lineWidth = 1;
    /// <summary>
    /// Last tick price seen on the main chart. Zero means not yet seeded, and the first tick batch
    /// only records it.
    /// </summary>
    private decimal lastPrice;
    /// <summary>
    /// Index of the last bar for which the panel branch ran. When it differs from the current last
    /// bar, a new bar has started.
    /// </summary>
    private int lastAlertBar;
    /// <summary>
    /// Bar on which the main-chart alert last fired. Without repetitive alerts, no further alert is
    /// raised while this is still the last bar.
    /// </summary>
    private int lastSeriesBar;
    /// <summary>
    /// Alert state per panel data series, keyed by series Id.
    /// </summary>
    private ConcurrentDictionary<int, HLine.AlertState> alertStates = new ConcurrentDictionary<int, HLine.AlertState>();

        /// <summary>
        /// Уведомлять ли об достижении указанной цены
        /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "AproximationAlert", Name = "UseAlert")]
	[DataMember]
    public bool UseApproximationAlert
        {
        // When this is off, OnTickUpdate returns right after seeding lastPrice, so no alert of any
        // kind is raised.
        get
            {
            return this.useApproximationAlert;
            }
        set
            {
            this.useApproximationAlert = value;
            }
        }

        /// <summary>
        /// Уведомлять о проходе цены в определённом направлении
        /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "AproximationAlert", Name = "CrossAlert")]
	[DataMember]
    public bool UseCrossAlert
        {
        // When this is on, the band half-width is zero, so an alert needs the value to reach or
        // cross the line price itself.
        get
            {
            return this.useCrossAlert;
            }
        set
            {
            this.useCrossAlert = value;
            }
        }

    [Display(ResourceType = typeof(Strings), GroupName = "AproximationAlert", Name = "RepetitiveAlert")]
	[DataMember]
    public bool UseRepetitiveAlert
        {
        // When this is off, each series or the main chart can raise at most one alert per bar.
        get
            {
            return this.useRepetitiveAlert;
            }
        set
            {
            this.useRepetitiveAlert = value;
            }
        }

        /// <summary>
        /// Фильтр дистанции до указанной цены
        /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "AproximationAlert", Name = "ApproximationFilter")]
	[DataMember]
	[Range(0, 1000)]
    public int ApproximationFilter
        {
        // Range limits the editor input to 0 to 1000. The setter itself stores any value.
        get
            {
            return this.approximationFilter;
            }
        set
            {
            this.approximationFilter = value;
            }
        }

        /// <summary>
        /// Файл для воспроизведения
        /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "AproximationAlert", Name = "AlertFile")]
	[DataMember]
    public string AlertFile
        {
        get
            {
            return this.alertFile;
            }
        set
            {
            this.alertFile = value;
            }
        }

    [Display(ResourceType = typeof(Strings), GroupName = "AproximationAlert", Name = "ShowAlertIcon")]
	[DataMember]
    public bool ShowAlertIcon
        {
        get
            {
            return this.showAlertIcon;
            }
        set
            {
            this.showAlertIcon = value;
            }
        }

        [Display(ResourceType = typeof(Strings), GroupName = "AproximationAlert", Name = "FontColor")]
		[DataMember]
        public System.Windows.Media.Color AlertForeColor
            {
            get
                {
                return this.alertForeColor.To();
                }
            set
                {
                this.alertForeColor = value.To();
                }
            }

        [Display(ResourceType = typeof(Strings), GroupName = "AproximationAlert", Name = "BackGround")]
		[DataMember]
        public System.Windows.Media.Color AlertBGColor
            {
            get
                {
                return this.alertBackColor.To();
                }
            set
                {
                this.alertBackColor = value.To();
                }
            }

    [Display(ResourceType = typeof(Strings), GroupName = "TextLabel", Name = "TextLabel")]
	[DataMember]
    public string Text
        {
        get
            {
            return this.text;
            }
        set
            {
            this.text = value;
            }
        }

    [Display(ResourceType = typeof(Strings), GroupName = "TextLabel", Name = "FontSize")]
	[DataMember]
    public int TextSize
        {
        get
            {
            return this.textSize;
            }
        set
            {
            // Sizes below 9 are raised to 9, and the result also becomes the default for new
            // lines.
            this.textSize = Math.Max(value, 9);
            HLine.DefaultTextSize = this.textSize;
            }
        }

    [Display(ResourceType = typeof(Strings), GroupName = "TextLabel", Name = "TextPosition")]
	[DataMember]
    public HLine.TextPosition TextPos
        {
        get
            {
            return this.textPosition;
            }
        set
            {
            this.textPosition = value;
            HLine.DefaultTextPos = value;
            }
        }

    [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Visualization")]
	[DataMember]
    public System.Windows.Media.Color Color
        {
        get
            {
            return this.lineColor.To();
            }
        set
            {
            this.lineColor = value.To();
            HLine.DefaultLineColor = value;
            }
        }

    [Display(ResourceType = typeof(Strings), Name = "Width", GroupName = "Visualization")]
	[DataMember]
    public int Width
        {
        get
            {
            return this.lineWidth;
            }
        set
            {
            // Widths below 1 are stored as 1. For example, 0 becomes 1, and that value is also
            // written to DefaultWidth.
            this.lineWidth = Math.Max(value, 1);
            HLine.DefaultWidth = this.lineWidth;
            }
        }

    [Display(ResourceType = typeof(Strings), Name = "DashStyle", GroupName = "Visualization")]
	[DataMember]
    public DashStyle Style
        {
        get
            {
            return this.dashStyle;
            }
        set
            {
            // Custom dash styles are not kept and fall back to Solid.
            if (value == DashStyle.Custom)
                {
                value = DashStyle.Solid;
                }
            this.dashStyle = value;
            HLine.DefaultStyle = this.dashStyle;
            }
        }

    /// <summary>
    /// Raw stored price. On the main chart it is in price steps, and VisualPrice multiplies it by
    /// Step. On a panel it is the series value as is.
    /// </summary>
    [DataMember]
    public double Price;

    [Display(ResourceType = typeof(Strings), GroupName = "Pricesettings", Name = "Price")]
    [ChartProperty]
    public double VisualPrice
        {
        // Example on the main chart: Price 18000 with Step 0.25 shows as 4500, and entering 4500
        // stores 18000. On a panel no conversion happens.
        get
            {
            if (this.Panel == null)
                {
                return this.Price * this.GetChartParameters().Step;
                }
            return this.Price;
            }
        set
            {
            if (this.Panel == null)
                {
                this.Price = value / this.GetChartParameters().Step;
                return;
                }
            this.Price = value;
            }
        }

    [Display(ResourceType = typeof(Strings), GroupName = "Pricesettings", Name = "HidePrice")]
	[DataMember]
    public bool HidePrice
        {
        get
            {
            return this.hidePrice;
            }
        set
            {
            this.hidePrice = value;
            HLine.DefaultHidePrice = value;
            }
        }

    public HLine()
        {
        }

    /// <summary>
    /// Requires a chart and sets the folder name used by the base class. The parameterless
    /// constructor leaves the chart unset.
    /// </summary>
    public HLine(ChartViewModel chart): base(chart)
        {
        if (chart == null)
            {
            throw new ArgumentNullException(@"chart");
            }
        this.folderPath = @"HorizontalLine";
        }

    /// <summary>
    /// Checks incoming ticks for the line being reached. An empty batch makes Last() throw, so
    /// callers must pass at least one tick.
    /// </summary>
    public override void OnTickUpdate(List<OBVENO.Types.Tick> ticks)
        {
        // The first batch only records a starting price, because a crossing needs a previous value
        // to compare with.
        if (this.lastPrice == 0m)
            {
            this.lastPrice = (decimal) ticks.Last().Price;
            return;
            }
        if (!this.UseApproximationAlert)
            {
            return;
            }
        if (this.seriesValues == null)
            {
            this.seriesValues = new Dictionary<IDataSeries, double>();
            }
        // On a panel, each series that alerts do not ignore is checked against the line. The whole
        // loop runs under the panel's lock so the series collection is stable while it is read.
        if (this.Panel != null)
            {
            SyveFen.Indicators.other.IPanel panel = (SyveFen.Indicators.other.IPanel) this.Panel;
            int lastBar = this.ChartCore.Candles.Count - 1;
            lock (panel.SyncRoot)
                {
                foreach (IDataSeries series in from x in panel.DataSeries
                                                where !(x.IgnoredByAlerts)
                                                select x)
                    {
                    // State is created for every series, including types skipped just below, so an
                    // Id always maps to one state object.
                    this.alertStates.TryAdd(series.Id, new HLine.AlertState());
                    if (!(series is ValueDataSeries) && !(series is CandleDataSeries))
                        {
                        continue;
                        }
                    int id = series.Id;
                    int index = series.Count - 1;
                    // On a new bar, series that ask for it forget their last value. The next value
                    // is then compared against zero, so with a positive lower edge it counts as
                    // coming from below.
                    if (series.ResetAlertsOnNewBar && this.lastAlertBar != lastBar)
                        {
                        this.alertStates[id].LastValue = default(decimal);
                        }
                    // Value series contribute their last value, candle series the close of their
                    // last candle.
                    decimal value = (series is ValueDataSeries) ? ((decimal) series[index]) : ((CandleDataSeries) series)[index].Close;
                    decimal linePrice = (decimal) this.Price;
                    // If this series already alerted on the current bar, only its last value is
                    // updated. Without that update, the next bar would compare against a stale
                    // value.
                    if (!this.UseRepetitiveAlert && this.alertStates[id].LastBar == lastBar)
                        {
                        this.alertStates[id].LastValue = value;
                        continue;
                        }
                    // Worked example: Price 100, filter 3, ChartScale 1 gives a half-width of 3
                    // and edges at 97 and 103. A move from 96 to 97 alerts from below, and a move
                    // from 104 to 103 alerts from above. Staying inside the band raises nothing.
                    int bandHalfWidth = this.UseCrossAlert ? 0 : (this.ApproximationFilter * this.GetChartParameters().ChartScale);
                    if ((this.alertStates[id].LastValue < linePrice - (decimal) bandHalfWidth && value >= linePrice - (decimal) bandHalfWidth) || (this.alertStates[id].LastValue > linePrice + (decimal) bandHalfWidth && value <= linePrice + (decimal) bandHalfWidth))
                        {
                        this.ChartCore.ShowAlert(this.AlertFile, this.GetChartSource().Instrument.Name, $"Price touching {linePrice} line towards {series.Name}", this.AlertBGColor, this.AlertForeColor, null, null);
                        // Recording the bar only when an alert fires is what the non-repetitive
                        // check above tests.
                        this.alertStates[id].LastBar = lastBar;
                        }
                    this.alertStates[id].LastValue = value;
                    }
                // Updated after all series, so every series sees the same new-bar test on this
                // call.
                this.lastAlertBar = lastBar;
                return;
                }
            }
        // Main chart path: the stored price in steps is multiplied by ChartScale before it is
        // compared with tick prices.
        decimal scaledLinePrice = (decimal) this.Price * (decimal) this.GetChartParameters().ChartScale;
        // Skips the whole batch once an alert has fired on the current last bar, but still tracks
        // the newest price. This check runs once per batch, before the loop.
        if (!this.UseRepetitiveAlert && this.lastSeriesBar == this.GetChartCoordinates().TotalBars - 1)
            {
            this.lastPrice = (decimal) ticks.Last().Price;
            return;
            }
        int tickBandHalfWidth = this.UseCrossAlert ? 0 : (this.ApproximationFilter * this.GetChartParameters().ChartScale);
        foreach (OBVENO.Types.Tick tick in ticks)
            {
            // Uses the same band test as the panel branch, applied tick by tick with lastPrice as
            // the previous value.
            if ((this.lastPrice < scaledLinePrice - (decimal) tickBandHalfWidth && (decimal) tick.Price >= scaledLinePrice - (decimal) tickBandHalfWidth) || (this.lastPrice > scaledLinePrice + (decimal) tickBandHalfWidth && (decimal) tick.Price <= scaledLinePrice + (decimal) tickBandHalfWidth))
                {
                // The message divides by ChartScale and multiplies by Step, so it shows the same
                // figure as VisualPrice.
                this.ChartCore.ShowAlert(this.AlertFile, this.GetChartSource().Instrument.Name, $"Price touching {scaledLinePrice * (decimal) this.GetChartParameters().Step / (decimal) this.GetChartParameters().ChartScale}", this.AlertBGColor, this.AlertForeColor, null, null);
                this.lastPrice = (decimal) tick.Price;
                this.lastSeriesBar = this.GetChartCoordinates().TotalBars - 1;
                }
            this.lastPrice = (decimal) tick.Price;
            }
        }

    /// <summary>
    /// Renders with no left offset, so all three selection handles are drawn.
    /// </summary>
    protected override void OnRender(BRARIVIA.Rendering.Context.RenderContext context)
        {
        this.DrawLine(context, 0);
        }

    public override bool ProcessMouseDoubleClick(BRARIVIA.Rendering.Control.RenderControlMouseEventArgs e)
        {
        return this.HandleDoubleClick(e);
        }

    /// <summary>
    /// Inclusive hit test against the strip recorded by the last render. It fails whenever that
    /// render hid the line.
    /// </summary>
    public override bool IsDoubleClickHandled(BRARIVIA.Rendering.Control.RenderControlMouseEventArgs e)
        {
        if (!this.isVisible)
            {
            return false;
            }
        if (e.Y < this.hitRect.Y)
            {
            return false;
            }
        return e.Y <= this.hitRect.Y + this.hitRect.Height && e.X >= this.hitRect.X && e.X <= this.hitRect.X + this.hitRect.Width;
        }

    /// <summary>
    /// Records the current scale, which OnChartAttached later uses to rescale Price.
    /// </summary>
    public override bool ProcessMouseClick(BRARIVIA.Rendering.Control.RenderControlMouseEventArgs e)
        {
        this._lastScale = this.GetChartParameters().ChartScale;
        if (e.Button == MouseButtons.Left)
            {
            // While the new line is still following the cursor, a left click drops it. The line
            // takes the panel under the mouse, the current style defaults and the value at the
            // mouse. The setters clamp these values and store them back as defaults.
            if (this.IsUnderCursor)
                {
                SyveFen.Indicators.other.IPanel panel = this.GetChartSource().FindPanel(e.Y, e.X, this.GetChartParameters().BarsType);
                this.IsUnderCursor = false;
                this.Color = HLine.DefaultLineColor;
                this.Width = HLine.DefaultWidth;
                this.TextSize = HLine.DefaultTextSize;
                this.Style = HLine.DefaultStyle;
                this.Panel = panel;
                this.HidePrice = HLine.DefaultHidePrice;
                this.TextPos = HLine.DefaultTextPos;
                this.Price = this.GetValueAtMouse(e);
                return true;
                }
            }
        else if (e.Button == MouseButtons.Right && this.HandleDoubleClick(e))
            {
            return true;
            }
        return false;
        }

    /// <summary>
    /// -2 while the line is being placed, so it wins any nearest-object comparison. Otherwise the
    /// result is the vertical pixel distance to the line's Y, which is hitRect.Y +
    /// DefaultLabelHeight. Example: line at Y 200, mouse at Y 207, distance 7.
    /// </summary>
    public override double GetHitDistance(Point e)
        {
        if (this.IsUnderCursor)
            {
            return -2.0;
            }
        int lineY = this.hitRect.Y + DrawingObject.DefaultLabelHeight;
        return (double) Math.Abs(e.Y - lineY);
        }

    /// <summary>
    /// Shows a vertical-resize cursor while placing or hovering an unselected line, and a hand over
    /// a selected line.
    /// </summary>
    public override BRARIVIA.Rendering.StdCursor GetCursor(BRARIVIA.Rendering.Control.RenderControlMouseEventArgs e)
        {
        if (this.IsUnderCursor)
            {
            return BRARIVIA.Rendering.StdCursor.SizeNS;
            }
        if (base.Selected)
            {
            if (this.IsDoubleClickHandled(e))
                {
                return BRARIVIA.Rendering.StdCursor.Hand;
                }
            }
        if (base.MouseOver && !base.Selected)
            {
            return BRARIVIA.Rendering.StdCursor.SizeNS;
            }
        return base.GetCursor(e);
        }

    /// <summary>
    /// Only the left button is handled. Placing consumes the press, and a press on a selected line
    /// starts a drag that ProcessMouseMove carries out.
    /// </summary>
    public override bool ProcessMouseDown(BRARIVIA.Rendering.Control.RenderControlMouseEventArgs e)
        {
        if (e.Button != MouseButtons.Left)
            {
            return false;
            }
        if (this.IsUnderCursor)
            {
            return true;
            }
        this.mouseDownArgs = e;
        if (this.IsDoubleClickHandled(e) && this.Selected)
            {
            // A press with a key held while key processing is active marks the drag as creating,
            // so TryFinishCreation in ProcessMouseMove can act on it.
            if (this.GetChartContext().GetPressedKey() != null && this.GetChartContext().GetIsKeyProcessing())
                {
                this.isCreating = true;
                }
            this.PressCandle = this.GetChartParameters().CurrentCandle;
            this.Pressed = true;
            return true;
            }
        // A press on an unselected line is consumed without starting a drag. Selection is toggled
        // on release.
        if (this.IsDoubleClickHandled(e))
            {
            return true;
            }
        return base.ProcessMouseDown(e);
        }

    /// <summary>
    /// Forwards the release to an object created during this drag, then clears it so the next
    /// release is not forwarded again.
    /// </summary>
    public override bool ProcessMouseUp(BRARIVIA.Rendering.Control.RenderControlMouseEventArgs e)
        {
        if (this.lastCreated != null)
            {
            this.lastCreated.ProcessMouseUp(e);
            }
        this.lastCreated = null;
        if (e.Button == MouseButtons.Middle)
            {
            return false;
            }
        bool pressed = this.Pressed;
        this.Pressed = false;
        // Only a release at exactly the press position over the line toggles selection. Any
        // movement counts as a drag, and the earlier pressed state is returned so a finished drag
        // is still reported as handled.
        if (e.Button == MouseButtons.Left && this.mouseDownArgs != null && this.mouseDownArgs.X == e.X && this.mouseDownArgs.Y == e.Y && this.IsDoubleClickHandled(e))
            {
            this.Selected = !this.Selected;
            return true;
            }
        return pressed;
        }

    public override bool ProcessMouseMove(BRARIVIA.Rendering.Control.RenderControlMouseEventArgs e)
        {
        // Without a drag, returns true only when hover changed, which tells the caller whether a
        // redraw is needed.
        bool mouseOver = this.MouseOver;
        this.MouseOver = this.IsDoubleClickHandled(e);
        if (!this.Pressed)
            {
            return mouseOver != this.MouseOver;
            }
        if (this.TryFinishCreation(e))
            {
            return true;
            }
        // While dragging, only the price follows the mouse. The bar found by FindNearestPoint is
        // ignored, and the adjusted price replaces Price.
        int currentBar = this.GetChartParameters().CurrentBarBelowMouse;
        double price = this.GetValueAtMouse(e);
        this.FindNearestPoint(ref price, ref currentBar);
        this.Price = price;
        return true;
        }

    /// <summary>
    /// If a main-chart line is attached at a different scale, Price is multiplied by old scale over
    /// new scale. Example: last scale 2, new scale 1 doubles Price. Panel lines keep their value.
    /// </summary>
    public override void OnChartAttached(ChartViewModel chart)
        {
        base.OnChartAttached(chart);
        if (this.Panel == null && this._lastScale != this.GetChartParameters().ChartScale)
            {
            double scaleRatio = (double) this._lastScale / (double) this.GetChartParameters().ChartScale;
            this.Price *= scaleRatio;
            this._lastScale = this.GetChartParameters().ChartScale;
            }
        }

    public override string ToString()
        {
        return "Price towards pointless, (testing)";
        }

    /// <summary>
    /// Creates a copy of the same runtime type, so subclasses need a public constructor that takes
    /// a ChartViewModel.
    /// </summary>
    protected override DrawingObject CreateNewInstance()
        {
        return (DrawingObject) Activator.CreateInstance(base.GetType(), new object[]
            {
            this.ChartCore
            });
        }

    /// <summary>
    /// offSetRect is the left x of the drawing. Right and middle handles are drawn only when it is
    /// zero. Nothing is drawn while the line is still following the cursor.
    /// </summary>
    protected void DrawLine(BRARIVIA.Rendering.Context.RenderContext context, int offSetRect)
        {
        if (this.IsUnderCursor)
            {
            return;
            }
        int lineY = 0;
        int textHeight = 0;
        int y = 0;
        int bottomY = 0;
        System.Drawing.Color color = this.lineColor;
        string alertSuffix = (this.UseApproximationAlert && this.ShowAlertIcon) ? "!" : null;
        this.isVisible = true;
        // Main chart: Price is rounded to a whole step for Y lookup. A line below the chart area
        // is marked invisible and skipped.
        if (this.Panel == null)
            {
            string priceText = this.FormatPrice(this.Price);
            lineY = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(this.Price), false);
            if (lineY > this.GetChartCoordinates().ChartArea.Height)
                {
                this.isVisible = false;
                return;
                }
            // For bar charts with auto-transform, the line is drawn as a filled band one price
            // step tall, at least 1 pixel, from the price's Y to the Y of the next step.
            if (this.GetChartParameters().BarsType == SyveFen.BarsType.Bars && this.GetChartParameters().Settings.AutoTransformHorizontalLines)
                {
                int yByPrice = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(this.Price), true);
                int yByPrice2 = this.GetChartCoordinates().GetYByPrice(Convert.ToInt32(this.Price) + 1, true);
                int bandHeight = Math.Max(1, Math.Abs(yByPrice2 - yByPrice));
                SizeF priceTextSize = context.MeasureString(priceText, this.GetChartParameters().Settings.Axisfont);
                int halfLabelHeight = Convert.ToInt32(this.GetChartParameters().TextHeightOnAxis / 2);
                Rectangle labelRect = new Rectangle(new Point(this.GetChartCoordinates().RightBottom.X + 7, lineY - halfLabelHeight), new Size(Convert.ToInt32(priceTextSize.Width) + 7, 2 * halfLabelHeight));
                Rectangle axisCellRect = new Rectangle(new Point(this.GetChartCoordinates().RightBottom.X, lineY - halfLabelHeight), new Size(this.GetChartParameters().AxisWidth, 2 * halfLabelHeight));
                Rectangle bandRect = new Rectangle(offSetRect, yByPrice, this.GetChartCoordinates().ChartArea.Width + this.GetChartParameters().AxisWidth, bandHeight);
                y = bandRect.Y;
                bottomY = bandRect.Y + bandHeight;
                // If the axis label is taller than the band, the band stops at the chart edge, and
                // the axis cell is filled separately so the label still has a coloured background.
                if (labelRect.Height > bandRect.Height)
                    {
                    bandRect.Width = this.GetChartCoordinates().ChartArea.Width;
                    }
                System.Drawing.Color bandColor = this.lineColor;
                // Opaque colours are drawn at alpha 150 so the band does not hide the candles
                // beneath it. Translucent colours are kept as they are.
                if (bandColor.A == 255)
                    {
                    bandColor = System.Drawing.Color.FromArgb(150, bandColor);
                    }
                context.FillRectangle(bandColor, bandRect);
                if (!this.HidePrice)
                    {
                    if (labelRect.Height > bandRect.Height)
                        {
                        context.FillRectangle(bandColor, axisCellRect);
                        }
                    this.DrawAxisLabel(priceText, lineY, this.GetChartParameters().Settings.AxisCurrentForeBrush, color, context, this.GetChartCoordinates().RightBottom.X, true, this.lineWidth, true, this.dashStyle, alertSuffix, this.HidePrice, offSetRect);
                    }
                }
            else
                {
                // Outside band mode, the text is placed one line width above or below the line's
                // Y.
                y = lineY - this.lineWidth;
                bottomY = lineY + this.lineWidth;
                this.DrawAxisLabel(priceText, lineY, this.GetChartParameters().Settings.AxisCurrentForeBrush, color, context, this.GetChartCoordinates().RightBottom.X, true, this.lineWidth, true, this.dashStyle, alertSuffix, this.HidePrice, offSetRect);
                }
            this.hitRect = new Rectangle(offSetRect, lineY - DrawingObject.DefaultLabelHeight, this.GetChartCoordinates().ChartArea.Width, 2 * DrawingObject.DefaultLabelHeight);
            // The main chart shows handles on hover as well as on selection. The panel branch
            // shows them only on selection.
            if (base.Selected || base.MouseOver)
                {
                Rectangle leftHandle = this.GetHandleRect(offSetRect, lineY);
                Rectangle rightHandle = this.GetHandleRect(this.GetChartCoordinates().ChartArea.Width, lineY);
                Rectangle middleHandle = this.GetHandleRect(this.GetChartCoordinates().ChartArea.Width / 2, lineY);
                this.RenderSelectionMarker(context, leftHandle);
                if (offSetRect == 0)
                    {
                    this.RenderSelectionMarker(context, rightHandle);
                    this.RenderSelectionMarker(context, middleHandle);
                    }
                }
            }
        else
            {
            SyveFen.Indicators.other.IPanel panel = (SyveFen.Indicators.other.IPanel) this.Panel;
            // On a panel, a line outside the panel's value range is not drawn and is not
            // hit-testable until the next render.
            if (this.Price > panel.CashMaxValue || this.Price < panel.CashMinValue)
                {
                this.isVisible = false;
                return;
                }
            string priceText = $"{this.Price:#,0.00}";
            lineY = panel.GetYByValue(this.Price);
            // On a panel the text sits directly against the line, because y and bottomY are both
            // the line's Y.
            y = (bottomY = lineY);
            this.DrawAxisLabel(priceText, lineY, this.GetChartParameters().Settings.AxisCurrentForeBrush, color, context, this.GetChartCoordinates().RightBottom.X, true, this.lineWidth, true, this.dashStyle, alertSuffix, this.HidePrice, offSetRect);
            this.hitRect = new Rectangle(offSetRect, lineY - DrawingObject.DefaultLabelHeight, this.GetChartCoordinates().ChartArea.Width, 2 * DrawingObject.DefaultLabelHeight);
            if (base.Selected)
                {
                // Panel markers are 8x8 squares centred vertically on the line. The left one is at
                // x 10 unless an offset is given.
                Rectangle leftMarker = new Rectangle(new Point((offSetRect == 0) ? 10 : offSetRect, lineY - 4), new Size(8, 8));
                context.FillRectangle(color, leftMarker);
                if (offSetRect == 0)
                    {
                    Rectangle rightMarker = new Rectangle(new Point(this.GetChartCoordinates().ChartArea.Width - 10, lineY - 4), new Size(8, 8));
                    Rectangle middleMarker = new Rectangle(new Point((this.GetChartCoordinates().ChartArea.Width - offSetRect) / 2 - 4, lineY - 4), new Size(8, 8));
                    context.FillRectangle(color, rightMarker);
                    context.FillRectangle(color, middleMarker);
                    }
                }
            }
        if (!string.IsNullOrEmpty(this.Text))
            {
            // A size of zero is reset to 9 before the font is built.
            if (this.TextSize == 0)
                {
                this.TextSize = 9;
                }
            RenderFont font = new RenderFont(this.GetChartParameters().Settings.Axisfont.FontFamily, (float)this.TextSize);
            Size labelSize = context.MeasureString(this.Text, font);
            // Three pixels of padding are added around the measured text.
            textHeight = labelSize.Height + 3;
            int width = labelSize.Width + 3;
            Rectangle layoutRectangle;
            // Top positions put the text just above y, and bottom positions put it just below
            // bottomY. Any position not listed here is centred below the line.
            if (this.TextPos == HLine.TextPosition.TopRight)
                {
                layoutRectangle = new Rectangle(this.GetChartCoordinates().ChartArea.Width - width, y - textHeight, width, textHeight);
                }
            else if (this.TextPos == HLine.TextPosition.TopLeft)
                {
                layoutRectangle = new Rectangle(offSetRect, y - textHeight, width, textHeight);
                }
            else if (this.TextPos == HLine.TextPosition.TopCenter)
                {
                layoutRectangle = new Rectangle(offSetRect + (this.GetChartCoordinates().ChartArea.Width - offSetRect) / 2 - width / 2, y - textHeight, width, textHeight);
                }
            else if (this.TextPos == HLine.TextPosition.BottomRight)
                {
                layoutRectangle = new Rectangle(this.GetChartCoordinates().ChartArea.Width - width, bottomY, width, textHeight);
                }
            else if (this.TextPos == HLine.TextPosition.BottomLeft)
                {
                layoutRectangle = new Rectangle(offSetRect, bottomY, width, textHeight);
                }
            else
                {
                // Worked example: chart width 800, offset 0, text width 60 gives a left x of 400 -
                // 30 = 370.
                layoutRectangle = new Rectangle(offSetRect + (this.GetChartCoordinates().ChartArea.Width - offSetRect) / 2 - width / 2, bottomY, width, textHeight);
                }
            context.DrawString(this.Text, font, color, layoutRectangle);
            }
        }

        public enum TextPosition
            {
            [Display(ResourceType = typeof(Strings), Name = "TopRight")]
            TopRight,
            [Display(ResourceType = typeof(Strings), Name = "TopLeft")]
            TopLeft,
            [Display(ResourceType = typeof(Strings), Name = "TopCenter")]
            TopCenter,
            [Display(ResourceType = typeof(Strings), Name = "BottomRight")]
            BottomRight,
            [Display(ResourceType = typeof(Strings), Name = "BottomLeft")]
            BottomLeft,
            [Display(ResourceType = typeof(Strings), Name = "BottomCenter")]
            BottomCenter
            }
    /// <summary>
    /// Per-series alert memory: the last value compared against the line, and the bar on which this
    /// series last raised an alert.
    /// </summary>
    public sealed class AlertState
        {
        public decimal LastValue;
        public int LastBar;
        }
    }
