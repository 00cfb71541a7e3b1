/*
 * Base class for objects drawn on a chart: it holds the owning chart view model and reads
 * coordinates, parameters and candles through it. Rendering and mouse handling are virtual hooks;
 * the public Render methods run them only while the object is visible. Shared helpers convert
 * between bar indices and times, format prices, draw axis labels and snap a point to the nearest
 * candle price. New objects are made by reflection, either by copying properties and public fields
 * or by copying settings from a file. A static delegate, changed without locks, tells listeners
 * when an object's selection changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using SyveFen;
using SyveFen.Chartingg;
using SyveFen.Indicators.other;
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Context.GDIPlus;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Logging;
using Utils.Common.Serialization;
using IChart = OBVENO.Indicators.IChart;


namespace BRARIVIA.Platform.DrawingObjects
{
    [DataContract]
    [KnownType(typeof(HighlightX))]
    [KnownType(typeof(TrendLine))]
    [KnownType(typeof(VerticalLine))]
    [KnownType(typeof(Triangle))]
    [KnownType(typeof(PriceChannel))]
    [KnownType(typeof(Ruler))]
    [KnownType(typeof(RectangleObj))]
    [KnownType(typeof(HLine))]
    [KnownType(typeof(HorizontalRay))]
    [KnownType(typeof(HighlightY))]
    [KnownType(typeof(FiboRetracement))]
    [KnownType(typeof(CustomHistogramm))]
    [KnownType(typeof(TextMetka))]
    [KnownType(typeof(Label))]
    [KnownType(typeof(RightPriceMetka))]
    [KnownType(typeof(LeftPriceMetka))]
    [KnownType(typeof(Dot))]
    [KnownType(typeof(Square))]
    [KnownType(typeof(UpArrow))]
    [KnownType(typeof(DownArrow))]
    [KnownType(typeof(Diamond))]
    [KnownType(typeof(EllipseObj))]
    [KnownType(typeof(FiboExtensions))]
    [KnownType(typeof(GlobalHLine))]
    [KnownType(typeof(Angle))]
    [KnownType(typeof(FiboFans))]
    [KnownType(typeof(DrawingPosition))]
    [ChartKind(1)]
    [MarketKind(0)]
    public partial class DrawingObject : ChartObject
    {
        /// <summary>
        /// Text formats shared by every drawing object; the static constructor builds them once and
        /// derives the render-layer variants from them.
        /// </summary>
        protected static readonly StringFormat LeftEllipsisFormat;

        protected static readonly StringFormat LeftNoWrapFormat;

        protected static readonly StringFormat RightNoWrapFormat;

        protected static readonly RenderStringFormat RenderEllipsisFormat;

        protected static readonly RenderStringFormat RenderLeftNoWrapFormat;

        protected static readonly RenderStringFormat RenderRightNoWrapFormat;

        /// <summary>
        /// Default label height in pixels, set to 15 by the static constructor. Unlike its
        /// neighbours it is not readonly, so any code can change it for all instances.
        /// </summary>
        protected static int DefaultLabelHeight;

        /// <summary>
        /// Size of the square drag handle; GetHandleRect offsets it by _magnetPointDelta so the
        /// square is centred on the point.
        /// </summary>
        protected static readonly Size HandleSize;

        private static readonly int _magnetPointDelta;

        /// <summary>
        /// Runs once per AppDomain before any DrawingObject member is used. The three GDI+ formats
        /// must exist before the ToRender conversions, which read them.
        /// </summary>
        static DrawingObject()
        {
            LeftEllipsisFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter
            };
            LeftNoWrapFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap
            };
            RightNoWrapFormat = new StringFormat
            {
                Alignment = StringAlignment.Far,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.NoWrap
            };
            // The render formats are converted from the GDI+ formats above, so changing a GDI+
            // format here changes its render twin too.
            RenderEllipsisFormat = GDIPlusExtensions.ToRender(LeftEllipsisFormat);
            RenderLeftNoWrapFormat = GDIPlusExtensions.ToRender(LeftNoWrapFormat);
            RenderRightNoWrapFormat = GDIPlusExtensions.ToRender(RightNoWrapFormat);
            DefaultLabelHeight = 15;
            HandleSize = new Size(10, 10);
            // 5 is half of the 10-pixel HandleSize, so a handle rectangle spans 5 pixels on each
            // side of its centre.
            _magnetPointDelta = 5;
        }

        /// <summary>
        /// Serialized and shown in the property grid. Order 99999999 puts it after the other
        /// entries. The setter raises a property change notification on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.BelowChart), Name = nameof(Strings.BelowChart), Order = 99999999)]
        public bool ShowBelowChart
        {
            get
            {
                return _showBelowChart;
            }
            set
            {
                _showBelowChart = value;
                OnChangeProperty("ShowBelowChart");

            }
        }

        /// <summary>
        /// Every assignment, including setting the same value again, invokes the shared static
        /// CalculateValueChanged delegate with this object's InstrumentName. This means every
        /// registered listener hears about the selection change of any drawing object.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // The field is stored before listeners are told, so a listener that reads Selected
                // sees the new value.
                _selected = value;
                RaiseInstrumentChanged(InstrumentName);
            }
        }

        /// <summary>
        /// Plain stored flag with no notification; hovering does not raise any event here.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public bool MouseOver
        {
            get
            {
                return _mouseOver;
            }
            set
            {
                _mouseOver = value;
            }
        }

        [DataMember]
        [Browsable(false)]
        public string InstrumentName
        {
            get
            {
                return _instrumentName;
            }
            set
            {
                _instrumentName = value;
            }

        }
        public double hitTolerance = 5.0;
        /// <summary>
        /// Only a reference; it is not serialized (no DataMember). After deserialization it must be
        /// set again through AttachToChart or OnChartAttached before chart-dependent helpers are
        /// used.
        /// </summary>
        [Browsable(false)]
        public ChartViewModel ChartCore
        {
            get
            {
                return _chart;
            }
            set
            {
                _chart = value;
            }
        }

        /// <summary>
        /// Read-only view of allowSaveToTemplate, which derived classes set.
        /// </summary>
        [Browsable(false)]
        public bool AllowedToSaveToTemplate
        {
            get
            {
                return allowSaveToTemplate;
            }
        }

        [Browsable(false)]
        public virtual string Name
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Public instance fields like this one are also copied by CopyFrom, which reflects over
        /// public fields.
        /// </summary>
        [DataMember]
        public int _lastScale = 1;

        private bool _showBelowChart;

        /// <summary>
        /// Cleared by TryFinishCreation once a creation gesture completes.
        /// </summary>
        [DataMember]
        protected bool Pressed;

        /// <summary>
        /// Defaults to true, so ProcessMouseDown claims clicks until a derived class clears it.
        /// </summary>
        [DataMember]
        public bool IsUnderCursor = true;
        
        /// <summary>
        /// Prefix for the temp.dr file path. Empty by default, which makes SaveToFile and
        /// LoadFromFile use a path relative to the working directory.
        /// </summary>
        protected string folderPath = string.Empty;

        private bool _selected;

        private bool _mouseOver;

        private string _instrumentName;

        private ChartViewModel _chart;

        protected bool allowSaveToTemplate;

        /// <summary>
        /// Holds the copy that TryFinishCreation added to the chart, so the creating object can
        /// still reach it afterwards.
        /// </summary>
        protected DrawingObject lastCreated;

        protected bool isCreating;
        [DataMember]
        public bool IsObjectInPanel;
        /// <summary>
        /// Expected to hold an IPanel or null; GetValueAtMouse casts it directly, so another type
        /// would throw InvalidCastException there.
        /// </summary>
        public object Panel;
        [DataMember]
        public int PanelID;

        /// <summary>
        /// Shared by all instances. Changed only through the compare-exchange loops below and read
        /// once into a local before it is invoked.
        /// </summary>
        private static Action<string> CalculateValueChanged;

        /// <summary>
        /// Dereferences ChartCore without a null check, so it requires the object to be attached to
        /// a chart.
        /// </summary>
        protected ChartInputHandler GetChartContext()
        {
            return ChartCore.subscriptions;
        }

        protected ChartCoordinates GetChartCoordinates()
        {
            return ChartCore?.Coordinates;
        }

        /// <summary>
        /// When not attached, it returns a new default ChartParameters on each call. Values written
        /// to that instance are therefore lost, but callers never receive null.
        /// </summary>
        protected ChartParameters GetChartParameters()
        {
            return ChartCore?.Parameters ?? new ChartParameters(new ChartTradingSettings());
        }

        /// <summary>
        /// Requires ChartCore to be set; most candle and refresh helpers go through this.
        /// </summary>
        protected ChartModel GetChartSource()
        {
            return ChartCore.Engine;
        }

        public DrawingObject(ChartViewModel chart)
        {
            ChartCore = chart;
        }

        public DrawingObject()
        {
        }

        /// <summary>
        /// Lock-free subscribe: it reads the delegate, combines in the handler, and swaps only if
        /// no other thread changed the field in the meantime. If another thread won,
        /// CompareExchange returns the newer value and the loop retries with it. Adding the same
        /// handler twice makes it run twice per notification.
        /// </summary>
        public static void AddInstrumentChangedHandler(Action<string> handler)
        {
            Action<string> action = CalculateValueChanged;
            Action<string> value;
            do
            {
                value = action;
                Action<string> combined = (Action<string>)Delegate.Combine(value, handler);
                action = Interlocked.CompareExchange(ref CalculateValueChanged, combined, value);
            }
            while (action != value);
        }

        /// <summary>
        /// Same retry loop as the add method. Delegate.Remove takes out the last matching
        /// occurrence; if the handler is not present it returns the list unchanged and the swap
        /// still succeeds.
        /// </summary>
        public static void RemoveInstrumentChangedHandler(Action<string> handler)
        {
            Action<string> action = CalculateValueChanged;
            Action<string> value;
            do
            {
                value = action;
                Action<string> remaining = (Action<string>)Delegate.Remove(value, handler);
                action = Interlocked.CompareExchange(ref CalculateValueChanged, remaining, value);
            }
            while (action != value);
        }

        /// <summary>
        /// Unlike OnChartAttached, this also calls MergeProperties after the chart is set, so
        /// overrides there can read the new ChartCore.
        /// </summary>
        public void AttachToChart(ChartViewModel chart)
        {
            ChartCore = chart;
            MergeProperties();
        }

        /// <summary>
        /// Creates a fresh instance of the runtime type (which needs a constructor taking
        /// ChartViewModel) and fills it by reflection from this one.
        /// </summary>
        public virtual DrawingObject CreateCopy()
        {
            DrawingObject drawingObject = CreateNewInstance();
            drawingObject.CopyFrom(this);
            return drawingObject;
        }

        /// <summary>
        /// Hidden objects skip OnRender entirely, so overrides do not need their own visibility
        /// check.
        /// </summary>
        public void Render(RenderContext context)
        {
            if (Visible)
            {
                OnRender(context);
            }

        }
        public void RenderOnChart(RenderContext context, ChartViewModel chart)
        {
            if (Visible)
            {
                OnRender(context, chart);
            }
        }
        protected virtual void OnRender(RenderContext context)
        {
        }

        protected virtual void OnRender(RenderContext context, ChartViewModel chart)
        {
        }

        public virtual void OnUpdated()
        {
        }

        /// <summary>
        /// Claims the mouse-down whenever IsUnderCursor is set; it does not test the event position
        /// here.
        /// </summary>
        public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
        {
            if (IsUnderCursor)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when IsDoubleClickHandled (single-argument form) accepts the click;
        /// the properties dialog is then opened for this object.
        /// </summary>
        public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
        {
            return HandleDoubleClick(e);
        }

        public virtual bool ProcessChartMouseDown(RenderControlMouseEventArgs e, ChartViewModel chart)
        {
            return false;
        }

        public virtual bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
        {
            return false;
        }

        public virtual bool IsDoubleClickHandled(RenderControlMouseEventArgs e, ChartViewModel chart)
        {
            return false;
        }

        /// <summary>
        /// Base objects report the same distance, 1000, for every point; derived shapes override
        /// this to measure how far the point is from themselves.
        /// </summary>
        public virtual double GetHitDistance(Point point)
        {
            return 1000.0;
        }

        public virtual StdCursor GetCursor2(RenderControlMouseEventArgs e, ChartViewModel chart)
        {
            return StdCursor.Default;
        }

        /// <summary>
        /// Builds a new default instance and copies its writable public properties onto this
        /// object. The effect is to reset those properties to constructor defaults while keeping
        /// this object's identity and ChartCore.
        /// </summary>
        public void ReplaceWithCopy()
        {
            DrawingObject drawingObject = CreateNewInstance();
            CopyPropertiesFrom(drawingObject);
        }

        /// <summary>
        /// Writes this object serialized without type details to folderPath + "temp.dr". Any
        /// failure is logged at debug level and swallowed, so the caller is not told.
        /// </summary>
        public void SaveToFile()
        {
            try
            {
                FileHelper.WriteTextToFile(folderPath + "temp.dr", "", this.Serialize(false));
            }
            catch (Exception e)
            {
                LoggerHelper.LogDebug(this, e.Message);
            }
        }

        /// <summary>
        /// Reads temp.dr back into a DrawingObject and copies its writable, browsable public
        /// properties onto this object. Errors such as a missing file are logged and swallowed.
        /// </summary>
        public void LoadFromFile()
        {
            try
            {
                var json = FileHelper.ReadTextFile(folderPath + "temp.dr", "");
                var returnObject = json.Deserialize<DrawingObject>(false);
                // When deserialization yields null, CopyPropertiesFrom copies this object onto
                // itself, so nothing changes before ResetToDefaults runs.
                CopyPropertiesFrom(returnObject);
                if (returnObject == null)
                {
                    ResetToDefaults();
                }
            }
            catch (Exception e)
            {
                LoggerHelper.LogDebug(this, e.Message);
            }
        }
        protected virtual void MergeProperties()
        {

        }

        protected virtual void ResetToDefaults()
        {
        }

        public virtual void OnChartAttached(ChartViewModel chart)
        {
            ChartCore = chart;
        }

        /// <summary>
        /// Reads under the candle store's SyncRoot, so the count and the indexed candles stay
        /// consistent while other threads append.
        /// </summary>
        public DateTime GetBarTime(int barIndex, bool isEndBarTime)
        {
            lock (GetChartSource().Candles.SyncRoot)
            {
                var borderCount = GetChartSource().Candles.Count;

                // With no candles there is no time base, so the result is DateTime.MinValue.
                if (borderCount == 0)
                {
                    return DateTime.MinValue;
                }

                if (barIndex < borderCount && barIndex >= 0)
                {
                    return isEndBarTime ? GetChartSource().Candles[barIndex].LastTime : GetChartSource().Candles[barIndex].BeginTime;
                }

                // Average bar length in whole seconds; integer division truncates. Example: 100
                // candles spanning 6000 s give 60.
                var barAllTime = ((int)GetChartSource().Candles.TotalTime.TotalSeconds) / borderCount;
                // Past the end, the time is extrapolated from the last candle. With 100 candles
                // and 60 s per bar, index 102 adds (102-100+1)*60 = 180 s, so index 100 already
                // lands 60 s after the last candle.
                if (barIndex >= borderCount)
                {
                    var sec = (barIndex - GetChartSource().Candles.Count + 1) * barAllTime;

                    return isEndBarTime
                        ? GetChartSource().Candles[borderCount - 1].LastTime.AddSeconds(sec)
                        : GetChartSource().Candles[borderCount - 1].BeginTime.AddSeconds(sec);
                }
                // Before the start, barIndex is negative, so index -3 with 60 s bars gives 180 s
                // before the first candle.
                if (barIndex < 0)
                {
                    return isEndBarTime
                        ? GetChartSource().Candles[0].LastTime.AddSeconds(barIndex * barAllTime)
                        : GetChartSource().Candles[0].BeginTime.AddSeconds(barIndex * barAllTime);
                }
            }

            return default;
        }
        public virtual void Delete()
        {
        }

        public virtual void OnTickUpdate(List<Tick> history)
        {
        }

        public virtual void OnTickUpdate(List<Tick> history, decimal tickSize, string portfolioName, IAlertSink alertSink)
        {
        }

        /// <summary>
        /// Copies in two passes: first the writable component-model properties, then the public
        /// instance fields of this object's runtime type. ICloneable values are cloned so the copy
        /// does not share them. Other reference values, such as Panel, end up shared by both
        /// objects.
        /// </summary>
        protected virtual void CopyFrom(DrawingObject copyFrom)
        {
            // noCustomTypeDesc bypasses any custom type descriptor, so the object's real
            // properties are listed.
            PropertyDescriptor[] properties = TypeDescriptor.GetProperties(copyFrom, noCustomTypeDesc: true).OfType<PropertyDescriptor>().ToArray();
            foreach (PropertyDescriptor propertyDescriptor in properties)
            {
                if (propertyDescriptor.IsReadOnly)
                {
                    continue;
                }
                object value = propertyDescriptor.GetValue(copyFrom);
                if (value is ICloneable)
                {
                    propertyDescriptor.SetValue(this, ((ICloneable)value).Clone());
                }
                else
                {
                    propertyDescriptor.SetValue(this, value);
                }
            }
            // Fields are taken from this object's type but read from copyFrom, so copyFrom must be
            // of the same type or a derived one; otherwise FieldInfo.GetValue throws.
            FieldInfo[] fields = this.GetType().GetFields(BindingFlags.Instance|BindingFlags.Public|BindingFlags.CreateInstance);
            foreach (FieldInfo fieldInfo in fields)
            {
                object fieldValue = fieldInfo.GetValue(copyFrom);
                ICloneable cloneable = fieldValue as ICloneable;
                if (cloneable != null)
                {
                    fieldValue = cloneable.Clone();
                }
                fieldInfo.SetValue(this, fieldValue);
            }
        }

        /// <summary>
        /// With no panel set, the price under the mouse comes from chart parameters; otherwise the
        /// panel converts the event's Y coordinate itself.
        /// </summary>
        protected double GetValueAtMouse(RenderControlMouseEventArgs e)
        {
            var panel = (IPanel)Panel;
            if (panel == null)
            {
                return GetChartParameters().CurrentPriceBelowMouse;
            }

            return panel.GetValueByY(e.Y);
        }
        /// <summary>
        /// Requires every derived type to have a public constructor taking ChartViewModel;
        /// otherwise Activator throws MissingMethodException.
        /// </summary>
        protected virtual DrawingObject CreateNewInstance()
        {
            return (DrawingObject)Activator.CreateInstance(GetType(), ChartCore);
        }

        /// <summary>
        /// Maps a time to a bar index. An empty store and default times (year 1) give 0; times
        /// outside the candle range are extrapolated to indices before 0 or after the last bar.
        /// Times inside the range resolve to the bar whose BeginTime is at or before them.
        /// </summary>
        protected int GetBarIndex(DateTime time)
        {
            CandlesStore candles = GetChartSource().Candles;
            if (!candles.HasCandles || time.Year == 1)
            {
                return 0;
            }
            int count;
            if (time > candles.LastCandle.BeginTime || time < candles[0].BeginTime)
            {
                var totalTime = candles.TotalTime;
                try
                {
                    // A zero TotalTime would make secondsPerBar zero; the span from the first
                    // begin to the last end is used instead. Any exception from that fallback is
                    // ignored and the zero total is kept.
                    if (totalTime.TotalSeconds == 0.0)
                    {
                        totalTime = candles.LastCandle.LastTime - candles[0].BeginTime;
                    }
                }
                catch
                {
                }
                // Average bar length in seconds, kept fractional so bars shorter than a second
                // still give a nonzero length.
                var secondsPerBar = totalTime.TotalSeconds / candles.Count;
                if (time > candles.LastCandle.BeginTime)
                {
                    // Convert.ToInt32 rounds half to even. With 60 s bars, a time 150 s after the
                    // last begin gives 2.5, which rounds to 2, so the result is Count-1+2.
                    var barsPastLast = Convert.ToInt32((time - candles.LastCandle.BeginTime).TotalSeconds / secondsPerBar);
                    return candles.Count - 1 + barsPastLast;
                }
                // The symmetrical case before the first candle gives a negative index, e.g. 120 s
                // earlier with 60 s bars returns -2.
                return -Convert.ToInt32((candles[0].BeginTime - time).TotalSeconds / secondsPerBar);
            }
            if (candles.LastCandle.BeginTime == time)
            {
                return candles.Count - 1;
            }
            // Linear scan for the bar whose begin time is at or before the time while the next bar
            // begins after it; this is done under the same SyncRoot lock as GetBarTime.
            lock (candles.SyncRoot)
            {
                for (count = 0; count <= candles.Count - 1; count++)
                {
                    if (candles[count].BeginTime <= time && candles[count + 1].BeginTime > time)
                    {
                        return count;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Uses the chart's current Step; without an attached chart that is the Step of a default
        /// ChartParameters.
        /// </summary>
        protected string FormatPrice(double price)
        {
            return FormatPrice(price, GetChartParameters().Step);
        }

        /// <summary>
        /// price is multiplied by step before formatting, so callers pass a value in the units that
        /// step converts from. When there is no market feed and the instrument is in its default mode, the
        /// output has the form "whole-fraction".
        /// </summary>
        protected string FormatPrice(double price, double step)
        {
            var priceInTicks = price * step;
            if (!GetChartSource().HasMarketFeed() && GetChartSource().Instrument.IsDefaultMode())
            {
                var fract = Math.Truncate(priceInTicks);
                // Example: priceInTicks 101.5 gives a whole part of 101 and 0.5*320 = 160, printed
                // as "101-160". The fraction is truncated, not rounded.
                var frac2 = Math.Truncate((priceInTicks - fract) * 320.0);
                return Math.Truncate(priceInTicks).ToString(CultureInfo.InvariantCulture) + "-" +
                       frac2.ToString("000", CultureInfo.InvariantCulture);
            }
            // PriceFormat is a composite format string applied with the invariant culture, so the
            // decimal separator is always a dot.
            return string.Format(CultureInfo.InvariantCulture, GetChartParameters().PriceFormat, priceInTicks);
        }

        /// <summary>
        /// Clears the clip so the label can be drawn outside the plot area, for example over the
        /// price axis, then restores the saved clip. The text hint is set back to AntiAlias
        /// afterwards rather than to whatever it was before.
        /// </summary>
        protected void DrawAxisLabel(string text, int coordinate, Color textColor, Color backColor, RenderContext context, int width, bool drawLine, int lineWidth, bool isFullWidth, DashStyle style, string suffix, bool noLabel, int renderCoordinateStart)
        {
            var clip = context.ClipBounds;
            context.ResetClip();
            context.SetTextRenderingHint(RenderTextRenderingHint.Aliased);
            DrawAxisLabelPrivate(text, coordinate, textColor, backColor, context, width, drawLine, lineWidth, isFullWidth, style, suffix, noLabel, renderCoordinateStart);
            context.SetTextRenderingHint(RenderTextRenderingHint.AntiAlias);
            context.SetClip(clip);
        }
        /// <summary>
        /// Any drawing exception is logged and swallowed, so one bad label does not stop the rest
        /// of the chart from rendering.
        /// </summary>
        private void DrawAxisLabelPrivate(string text, int coordinate, Color textColor, Color backColor, RenderContext context, int width, bool drawLine, int lineWidth, bool isFullWidth, DashStyle style, string suffix, bool noLabel, int renderCoordinateStart)
        {
            try
            {
                if (!isFullWidth)
                {
                    // For lines that are not full width, the line starts halfway across; a
                    // caller's renderCoordinateStart is then ignored.
                    renderCoordinateStart = (width / 2);
                }

                if (drawLine)
                {
                    // The line uses the label background colour, not the text colour, and ends at
                    // width, where the label box begins.
                    context.DrawLine(new RenderPen(backColor, lineWidth)
                    {
                        DashStyle = style
                    }, renderCoordinateStart, coordinate, width, coordinate);
                }


                // With noLabel, only the optional line is drawn.
                if (noLabel) return;
                // The label box is TextHeightOnAxis tall and centred vertically on the coordinate.
                // halfHeight is half that height, truncated to an int.
                var halfHeight = Convert.ToInt32(GetChartParameters().TextHeightOnAxis / 2);
                // With a suffix, the box is sized to the measured text and filled at x = width.
                // The text is shifted 2 px right inside it and right-aligned without wrapping.
                if (suffix != null)
                {
                    var labelText = text + suffix;
                    var textSize = context.MeasureString(labelText, GetChartParameters().Settings.Axisfont);
                    var labelRect = new System.Drawing.Rectangle(width, coordinate - halfHeight, Convert.ToInt32(textSize.Width), halfHeight * 2);
                    context.FillRectangle(backColor, labelRect);
                    labelRect.X += 2;
                    context.DrawString(labelText, GetChartParameters().Settings.Axisfont, textColor, labelRect, RenderRightNoWrapFormat);
                    return;
                }

                // Without a suffix, the render context draws the standard right-axis label.
                context.RenderRightAxisLabel(width, coordinate, text, backColor, textColor, GetChartParameters().Settings.Axisfont);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Plain Euclidean distance; e.g. (0,0) to (3,4) returns 5.
        /// </summary>
        protected double GetDistance(double x1, double y1, double x2, double y2)
        {
            var returnValue = Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
            return returnValue;
        }

        /// <summary>
        /// Finishing a creation gesture: this object acts as a template, and a copy of it is added
        /// to the chart's drawing objects. The template is then deselected and released. Setting
        /// Selected here also notifies instrument-changed listeners. Returns false when no creation
        /// is in progress.
        /// </summary>
        protected bool TryFinishCreation(RenderControlMouseEventArgs e)
        {
            if (isCreating)
            {
                isCreating = false;
                DrawingObject drawingObject = CreateCopy();
                Selected = false;
                Pressed = false;
                // The copy receives the final mouse position before it is added, so it is stored
                // with the point where the gesture ended.
                drawingObject.ProcessMouseMove(e);
                GetChartSource().DrawingObjects.AddObject(drawingObject, true);
                lastCreated = drawingObject;
                return true;
            }
            return false;
        }

        protected bool HandleDoubleClick(RenderControlMouseEventArgs e)
        {
            if (IsDoubleClickHandled(e))
            {
                AddToDrawingObjects();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only opens the chart host's properties dialog for this object; it does not add the
        /// object to any collection.
        /// </summary>
        protected void AddToDrawingObjects()
        {
            ChartCore.GetChartHost().ShowDrawingObjectProperties(this);
        }

        protected void RaiseInstrumentChanged(string argument)
        {
            // The delegate is read into a local once so a concurrent unsubscribe cannot null it
            // between the check and the call.
            var calculateValueChanged = CalculateValueChanged;
            calculateValueChanged?.Invoke(argument);
        }

        /// <summary>
        /// Renders the ellipse.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="ellipse">The ellipse.</param>
        protected virtual void RenderSelectionMarker(RenderContext context, System.Drawing.Rectangle ellipse)
        {
            // A fully transparent selection colour turns markers off entirely, including the
            // background fill.
            if (GetChartParameters().Settings.ObjectsSelectionDrawingColor.A == 0)
            {
                return;
            }
            // The marker is filled with the chart background colour so it hides what lies beneath,
            // then outlined 2 px thick when selected and 1 px when not.
            context.FillEllipse(GetChartParameters().Settings.BackgroundBrushSettings.StartColor.Convert(), ellipse);
            if (Selected)
            {
                context.DrawEllipse(new RenderPen(GetChartParameters().Settings.ObjectsSelectionDrawingColor, 2f), ellipse);
            }
            else
            {
                context.DrawEllipse(new RenderPen(GetChartParameters().Settings.ObjectsSelectionDrawingColor, 1f), ellipse);
            }
        }

        protected System.Drawing.Rectangle GetHandleRect(int x, int y)
        {
            return new System.Drawing.Rectangle(new Point(x - _magnetPointDelta, y - _magnetPointDelta), HandleSize);
        }

        /// <summary>
        /// Snaps price and time to the nearest candle High, Low, Open or Close on screen within
        /// Sensitivity pixels of the last mouse position. Both are left unchanged when nothing is
        /// close enough or Sensitivity is 0. The snapped price is the candle's raw integer value;
        /// Step is applied only to find its screen Y.
        /// </summary>
        protected void FindNearestPoint(ref double price, ref int time)
        {
            if (GetChartParameters().Settings.Sensitivity == 0)
            {
                return;
            }

            int mouseY = GetChartParameters().LastMousePosition.Y;
            int mouseX = GetChartParameters().LastMousePosition.X;
            decimal barsWidth = GetChartParameters().BarsWidth;
            // Converts the pixel radius into a bar radius. Example: Sensitivity 10 and bars 5 px
            // wide give 1, so bars time-1 through time+1 are checked, clamped to the candle range.
            decimal halfRange = (decimal)GetChartParameters().Settings.Sensitivity / barsWidth / 2m;
            int firstBar = Math.Max((int)Math.Round(time - halfRange), 0);
            int lastBar = Math.Min((int)Math.Round(time + halfRange), ChartCore.Candles.Count - 1);
            // A minDistance of double.MaxValue means no match has been found yet, so the first
            // point within Sensitivity is always taken.
            double minDistance = double.MaxValue;
            for (int bar = firstBar; bar <= lastBar; bar++)
            {
                var candle = ChartCore.Candles[bar];
                int candlePrice = candle.High;
                int priceY = ((IChart)GetChartCoordinates()).GetYByPrice((decimal)(candlePrice * GetChartParameters().Step), true);
                int barX = ((IChart)GetChartCoordinates()).GetXByBar(bar, true);
                double distance = Math.Sqrt((double)((mouseY - priceY) * (mouseY - priceY) + (mouseX - barX) * (mouseX - barX)));
                // The strict less-than means that on equal distances the earlier price (High, then
                // Low, Open, Close, then the earlier bar) is kept.
                if (distance < minDistance)
                {
                    if (distance <= GetChartParameters().Settings.Sensitivity)
                    {
                        minDistance = distance;
                        price = candlePrice;
                        time = bar;
                    }
                }
                candlePrice = candle.Low;
                priceY = ((IChart)GetChartCoordinates()).GetYByPrice((decimal)(candlePrice * GetChartParameters().Step), true);
                barX = ((IChart)GetChartCoordinates()).GetXByBar(bar, true);
                distance = Math.Sqrt((double)((mouseY - priceY) * (mouseY - priceY) + (mouseX - barX) * (mouseX - barX)));
                if (distance < minDistance)
                {
                    if (distance <= GetChartParameters().Settings.Sensitivity)
                    {
                        minDistance = distance;
                        price = candlePrice;
                        time = bar;
                    }
                }
                candlePrice = candle.Open;
                priceY = ((IChart)GetChartCoordinates()).GetYByPrice((decimal)(candlePrice * GetChartParameters().Step), true);
                barX = ((IChart)GetChartCoordinates()).GetXByBar(bar, true);
                distance = Math.Sqrt((double)((mouseY - priceY) * (mouseY - priceY) + (mouseX - barX) * (mouseX - barX)));
                if (distance < minDistance)
                {
                    if (distance <= GetChartParameters().Settings.Sensitivity)
                    {
                        minDistance = distance;
                        price = candlePrice;
                        time = bar;
                    }
                }
                candlePrice = candle.Close;
                priceY = ((IChart)GetChartCoordinates()).GetYByPrice((decimal)(candlePrice * GetChartParameters().Step), true);
                barX = ((IChart)GetChartCoordinates()).GetXByBar(bar, true);
                distance = Math.Sqrt((double)((mouseY - priceY) * (mouseY - priceY) + (mouseX - barX) * (mouseX - barX)));
                if (distance < minDistance)
                {
                    if (distance <= GetChartParameters().Settings.Sensitivity)
                    {
                        minDistance = distance;
                        price = candlePrice;
                        time = bar;
                    }
                }
            }
        }

        /// <summary>
        /// Both overrides only ask the chart model to refresh; the null-conditional does not cover
        /// ChartCore itself, so it must be set.
        /// </summary>
        protected override void OnVisibleChanged()
        {
            GetChartSource()?.RaiseRefreshed();
        }

        protected override void LockedOnChanged()
        {
            GetChartSource()?.RaiseRefreshed();
        }

        /// <summary>
        /// Copies writable public properties by name from source onto this object. It skips
        /// properties typed ChartViewModel, properties missing from this type, properties marked
        /// non-browsable and those carrying ChartPropertyAttribute. A failure on one property is
        /// logged and the loop moves on to the next.
        /// </summary>
        private void CopyPropertiesFrom(object source)
        {
            if (source == null)
            {
                // A null source makes the object copy onto itself; values stay the same, but
                // setters still run and can raise their notifications.
                source = this;
            }
            foreach (PropertyInfo sourceProperty in source.GetType().GetProperties())
            {
                try
                {
                    if (sourceProperty.PropertyType == typeof(ChartViewModel))
                    {
                        continue;
                    }
                    if (sourceProperty.CanWrite)
                    {
                        PropertyInfo targetProperty = GetType().GetProperty(sourceProperty.Name);
                        if (targetProperty == null)
                        {
                            continue;
                        }
                        object[] browsableAttributes = targetProperty.GetCustomAttributes(typeof(BrowsableAttribute), true);
                        if (ArrayValidator.HasItems<object>(browsableAttributes) && !((BrowsableAttribute)browsableAttributes[0]).Browsable)
                        {
                            continue;
                        }
                        if (ArrayValidator.HasItems<object>(targetProperty.GetCustomAttributes(typeof(ChartPropertyAttribute), true)))
                        {
                            continue;
                        }
                        // The lookup uses this object's type, so properties that only exist on the
                        // source's type are skipped by the null check above.
                        GetType().GetProperty(sourceProperty.Name)?.SetValue(this, sourceProperty.GetValue(source, null), null);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805322068), ex, true);
                }
            }
        }
    }
}
