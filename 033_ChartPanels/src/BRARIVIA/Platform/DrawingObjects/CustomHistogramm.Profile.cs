/*
 * Exposes the histogram profile's editable settings to the property grid and draws its pieces:
 * horizontal price-level strips with labels, selection outlines and handles, and the scaled length
 * of each price row. Setters that change which data is aggregated (TPOMode, ProfilePeriod,
 * CalculateBasedSelection, RealtimeMode) rebuild the profile through UpdateCandle. Purely visual
 * setters only request a redraw. Most setters then raise OnChangeProperty with the property's
 * name. GetMaxValue supplies the divisor that CreateLevel uses to turn each PriceInfo row into a
 * pixel length, and GetValueText formats the profile total for the chosen Type.
 * DrawSelectionHandles normalises the custom period's order and stores hit rectangles in fields
 * while it paints.
 */
using OBVENO.Indicators;
using OBVENO.Types;
using BRARIVIA.Attributes;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using SyveFen.Indicators.IndicatorsParameters;
using static SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings;
using VisualMode = SyveFen.Indicators.IndicatorsParameters.MarketProfiliesSettings.VisualMode;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.Serialization;
using CommonExtensions = System.Windows.Media.Imaging.CommonExtensions;

namespace BRARIVIA.Platform.DrawingObjects;

public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
{
	/// <summary>
	/// Persisted but hidden from the grid. It is the one-time guard that the ProfilePeriod setter
	/// checks before seeding the custom span.
	/// </summary>
	[DataMember]
	[Browsable(false)]
	public bool CustomPeriodIsSet
    {
        get
        {
            return customPeriodIsSet;
        }
        set
        {
            customPeriodIsSet = value;
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Common", Name = "Mode", Order = 10)]
    public TPOModes TPOMode
    {
        get
        {
            return tpoMode;
        }
        // The mode is stored and the profile rebuilt before the change notification, so anything
        // reacting to OnChangeProperty sees data for the new mode.
        set
        {
            tpoMode = value;
            UpdateCandle();
            OnChangeProperty("TPOMode");
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Common", Name = "Period", Order = 20)]
    public ProfilePeriods ProfilePeriod
    {
        get
        {
            return profilePeriod;
        }
        set
        {
            profilePeriod = value;
            // The first switch to Custom seeds the span with the last 50 bars, from Candles.Count
            // - 50 to the last candle, and records their times. CustomPeriodIsSet keeps later
            // switches from overwriting a span the user has already moved. With fewer than 50
            // candles FirstPos is held at the first candle.
            if (profilePeriod == ProfilePeriods.Custom && !CustomPeriodIsSet)
            {
                // With 120 candles SecondPos becomes 119 and FirstPos becomes 70. With no candles
                // at all, SecondPos becomes -1.
                SecondPos = GetChartSource().Candles.Count - 1;
                // profilePeriod is already Custom at this point, so if IsFixedMode holds and the
                // flag was off, the RealtimeMode setter rebuilds immediately. The UpdateCandle
                // further down runs again once FirstPos has its final value.
                RealtimeMode = true;
                _secondTime = GetBarTime(SecondPos, false);
                FirstPos = Math.Max(0, GetChartSource().Candles.Count - 50);
                _firstTime = GetBarTime(FirstPos, false);
                CustomPeriodIsSet = true;
            }
            UpdateCandle();
            OnChangeProperty("ProfilePeriod");
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Common", Name = "Location", Order = 30)]
    public ProfileLocations ProfileLocation
    {
        get
        {
            return profileLocation;
        }
        set
        {
            // Only a real change does anything. Reassigning the same location neither resets
            // Offset nor raises a notification.
            if (profileLocation != value)
            {
                profileLocation = value;
                // A pending mouse click means the element is being placed, so the horizontal
                // offset restarts from zero for the new side.
                if (mouseClickPending)
                {
                    Offset = 0;
                }
                OnChangeProperty("ProfileLocation");
            }
        }
    }

    /// <summary>
    /// Not a DataMember, so this colour is not serialised through this property. The value is kept
    /// as a System.Drawing colour in _areaColor and converted both ways with CommonExtensions.To.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "Common", Name = "AreaColor", Order = 32)]
    public System.Windows.Media.Color AreaColor
    {
        get
        {
            return CommonExtensions.To(_areaColor);
        }
        set
        {
            _areaColor = CommonExtensions.To(value);
            SetRedrawRequired(true);
            OnChangeProperty("AreaColor");
        }
    }

    /// <summary>
    /// The converted colour feeds the pen for the selection outline and the fill of selection
    /// markers in RenderSelectionMarker.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "Common", Name = "SelectionColor", Order = 34)]
    public System.Windows.Media.Color BorderColor
    {
        get
        {
            return CommonExtensions.To(_borderColor);
        }
        set
        {
            _borderColor = CommonExtensions.To(value);
            SetRedrawRequired(true);
            OnChangeProperty("BorderColor");
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "HistogrammType", Order = 40)]
    public ProfileType Type
    {
        get
        {
            return profileKind;
        }
        // Changing the type only redraws. GetMaxValue, CreateLevel and GetValueText switch on Type
        // at render time, so no rebuild of the profile is needed.
        set
        {
            profileKind = value;
            SetRedrawRequired(true);
            OnChangeProperty("Type");
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "ExtendLines", Order = 50)]
    public bool ExtendLines
    {
        get
        {
            return extendLines;
        }
        set
        {
            // While lines are extended, the ExtendValueAreaFilter and ExtendMaximumLevel options
            // are greyed out. Switching back enables them again.
            extendLines = value;
            ExtendValueAreaFilter.Enabled = !value;
            ExtendMaximumLevel.Enabled = !value;
            SetRedrawRequired(true);
            OnChangeProperty("ExtendLines");
        }
    }

    [Browsable(false)]
    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "ShowText", Order = 60)]
    public bool ShowValues
    {
        get
        {
            return true;
        }
        set
        {
            isDrawingLocked = value;
            SetRedrawRequired(true);
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "LeftToRight", Order = 70)]
    public bool LeftToRight
    {
        get
        {
            return isTpoMode;
        }
        // The left-to-right flag is stored in isTpoMode and only triggers a redraw.
        set
        {
            isTpoMode = value;
            SetRedrawRequired(true);
            OnChangeProperty("LeftToRight");
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "VisualizationMode", Order = 80)]
    public VisualMode VisualizationMode
    {
        get
        {
            return visualModeValue;
        }
        set
        {
            visualModeValue = value;
            // The gradient options are editable only while the gradient visual mode is selected.
            GradientFilter.Enabled = value == VisualMode.Gradient;
            SetRedrawRequired(true);
            OnChangeProperty("VisualizationMode");
        }
    }

    /// <summary>
    /// Hidden, persisted flag that only requests a redraw. The visible gradient option in the grid
    /// is GradientFilter.
    /// </summary>
    [DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "Gradient", Order = 90, Description = "GradientDescription")]
    public bool Gradient
    {
        get
        {
            return gradient;
        }
        set
        {
            gradient = value;
            SetRedrawRequired(true);
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "Gradient", Order = 90, Description = "GradientDescription")]
    public FilterBool GradientFilter
    {
        get
        {
            return CalculateSelectionFilter;
        }
        set
        {
            // The filter is written through SetTrackedProperty with the backing field by
            // reference. The delegate requests a redraw, so a new filter shows on the next paint.
            SetTrackedProperty(ref CalculateSelectionFilter, value, delegate
            {
                SetRedrawRequired(true);
            }, "GradientFilter");
        }
    }

    [DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "WidthFactor", Order = 100)]
    public int WidthFactor
    {
        get
        {
            return 100;
        }
        set
        {
            clickCount = Math.Min(Math.Max(value, 0), 1000);
            SetRedrawRequired(true);
        }
    }

    [DataMember]
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "CalculateBasedSelection", Order = 110)]
    public bool CalculateBasedSelection
    {
        get
        {
            return calculateBasedSelection;
        }
        // Rebuilds the profile, but raises no OnChangeProperty, unlike the visible settings.
        set
        {
            calculateBasedSelection = value;
            UpdateCandle();
        }
    }

    /// <summary>
    /// Private and not serialised. It is toggled by the ProfilePeriod setter.
    /// </summary>
    [Browsable(false)]
    [Display(ResourceType = typeof(Strings), GroupName = "Profile", Name = "Realtimemode", Order = 120)]
    private bool RealtimeMode
    {
        get
        {
            return isPressing;
        }
        set
        {
            // A rebuild happens only on an off-to-on transition while in fixed mode with a custom
            // period. Turning it off, or setting the same value, does nothing.
            if (isPressing != value)
            {
                isPressing = value;
                if (IsFixedMode && profilePeriod == ProfilePeriods.Custom && isPressing)
                {
                    UpdateCandle();
                }
            }
        }
    }

    /// <summary>
    /// Not a DataMember: the profile colour lives in _color and is converted through
    /// CommonExtensions.To like the other colours.
    /// </summary>
    [Display(ResourceType = typeof(Strings), GroupName = "ColorsProfile", Name = "ProfileColor", Order = 130)]
    public System.Windows.Media.Color Color
    {
        get
        {
            return CommonExtensions.To(_color);
        }
        set
        {
            _color = CommonExtensions.To(value);
            SetRedrawRequired(true);
            OnChangeProperty("Color");
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "ColorsProfile", Name = "Bid", Order = 150)]
    public System.Windows.Media.Color BidColor
    {
        get
        {
            return CommonExtensions.To(bidColor2);
        }
        set
        {
            bidColor2 = CommonExtensions.To(value);
            SetRedrawRequired(true);
            OnChangeProperty("BidColor");
        }
    }

    [DataMember]
    [Display(ResourceType = typeof(Strings), GroupName = "ColorsProfile", Name = "Ask", Order = 160)]
    public System.Windows.Media.Color AskColor
    {
        get
        {
            return CommonExtensions.To(askColor2);
        }
        set
        {
            SetRedrawRequired(true);
            askColor2 = CommonExtensions.To(value);
            OnChangeProperty("AskColor");
        }
    }

    /// <summary>
    /// Draws one horizontal level as a filled strip RowsHeight tall at the given price, plus
    /// optional text. The strip's right end depends on the case: realtime, or bar equal to
    /// TotalCandles, ends at the chart's right edge and adds an axis label. Any other non-zero bar
    /// ends at that bar's x and may get a price label. With bar 0 and not realtime, the passed
    /// width is kept.
    /// </summary>
    private void DrawPriceLevel(RenderContext context, double maxPrice, double minPrice, int left, int width, int price, Color color, int bar, bool isRealtime, string label, Color textColor)
    {
        int lineWidth = width;
        int lineEnd = 0;
        bool drawAxisLabel = false;
        bool drawFinishedLabel = false;
        if (isRealtime)
        {
            drawAxisLabel = true;
            Point rightBottom = GetChartCoordinates().RightBottom;
            lineEnd = rightBottom.X;
        }
        else if (bar != 0)
        {
            if (bar == GetChartParameters().TotalCandles)
            {
                drawAxisLabel = true;
                Point rightBottom = GetChartCoordinates().RightBottom;
                lineEnd = rightBottom.X;
            }
            else
            {
                lineEnd = GetChartCoordinates().GetXByBar(bar, true);
                if (ShowLabelsOfFinishedLines)
                {
                    drawFinishedLabel = true;
                }
            }
        }
        // lineEnd stays 0 only in the bar-0, non-realtime case. Otherwise the width is measured
        // from left, e.g. left 200 and lineEnd 650 give 450.
        if (lineEnd != 0)
        {
            lineWidth = lineEnd - left;
        }
        // The strip starts one pixel below the price's y, and its height is at least one pixel
        // even when RowsHeight rounds to zero.
        int top = GetChartCoordinates().GetYByPrice(price, true) + 1;
        int bottom = System.Convert.ToInt32(top + GetChartParameters().RowsHeight);
        int height = Math.Max(1, Math.Abs(bottom - top));
        // Prices outside [minPrice, maxPrice] draw nothing, not even the axis label, although the
        // geometry above is already computed.
        if (!(price <= maxPrice && price >= minPrice))
        {
            return;
        }
        Rectangle rectangle = new Rectangle(left, top, lineWidth, height);
        // In fixed mode on the right with ExtendLines, the strip spans the whole chart area from x
        // = 0, overriding the lineEnd computed above.
        if (ExtendLines && IsFixedMode && ProfileLocation == ProfileLocations.Right)
        {
            rectangle.X = 0;
            rectangle.Width = GetChartCoordinates().ChartArea.Width;
        }
        context.FillRectangle(color, rectangle);
        // A fully transparent text colour suppresses both kinds of label. The axis label below is
        // still drawn.
        if (textColor.A != 0)
        {
            if (drawFinishedLabel)
            {
                string text = label + " " + FormatPrice(price);
                int halfTextHeight = System.Convert.ToInt32(GetChartParameters().TextHeightOnAxis / 2);
                Size size = context.MeasureString(text, GetChartParameters().Settings.Axisfont);
                // The box is right-aligned to the strip's end, vertically centred on the strip,
                // two pixels wider than the text, and filled with the level colour so the text
                // stays readable over bars.
                Rectangle labelRectangle = new Rectangle(rectangle.X + rectangle.Width - size.Width - 2, rectangle.Y + rectangle.Height / 2 - halfTextHeight, size.Width + 2, halfTextHeight * 2);
                context.FillRectangle(color, labelRectangle);
                context.DrawString(text, GetChartParameters().Settings.Axisfont, textColor, labelRectangle, DrawingObject.RenderRightNoWrapFormat);
            }
            else if (!string.IsNullOrWhiteSpace(label) && textColor.A != 0)
            {
                Size labelSize = context.MeasureString(label, GetChartParameters().Settings.Axisfont);
                int x = rectangle.X + rectangle.Width - labelSize.Width;
                int y = rectangle.Y - labelSize.Height;
                context.DrawString(label, GetChartParameters().Settings.Axisfont, textColor, x, y);
            }
        }
        if (drawAxisLabel)
        {
            string priceText = FormatPrice(price);
            // The axis label is centred on the strip's vertical middle and placed at the chart's
            // right edge.
            int axisY = rectangle.Y + rectangle.Height / 2;
            Point rightBottom = GetChartCoordinates().RightBottom;
            DrawAxisLabel(priceText, axisY, textColor, color, context, rightBottom.X, false, 1, false, DashStyle.Solid, null, false, 0);
        }
    }

    private void DrawSelectionHandles(RenderContext context, int chartHeight, bool drawBottom, bool drawTop, Rectangle bounds)
    {
        Rectangle rectangle = default(Rectangle);
        // Nothing is drawn and no hit rectangle is updated unless the element is selected or
        // hovered.
        if (base.Selected || base.MouseOver)
        {
            RenderPen pen = new RenderPen(_borderColor);
            if (IsFixedMode)
            {
                // In fixed mode only some handles exist for each side. A press on a handle kind
                // that the current location does not show is cleared, so a drag cannot continue on
                // an invisible handle.
                if (ProfileLocation == ProfileLocations.Left && (_pressedElement == Selection.Area || _pressedElement == Selection.ThirdRect))
                {
                    _pressedElement = Selection.NONE;
                }
                if (ProfileLocation == ProfileLocations.Right && (_pressedElement == Selection.SecondRect || _pressedElement == Selection.FourthRect))
                {
                    _pressedElement = Selection.NONE;
                }
                if (profilePeriod == ProfilePeriods.Custom)
                {
                    // The custom span is kept ordered, FirstPos ≤ SecondPos, by swapping in place
                    // during render. The "F" marker therefore always marks the earlier bar and "L"
                    // the later one.
                    if (FirstPos > SecondPos)
                    {
                        int position = SecondPos;
                        SecondPos = FirstPos;
                        FirstPos = position;
                    }
                    int firstBarX = GetChartCoordinates().GetXByBar(FirstPos, false);
                    int secondBarX = GetChartCoordinates().GetXByBar(SecondPos, false);
                    // Each period marker is drawn only when its bar's x lies strictly inside the
                    // chart width. It consists of a full-height line, a tag at the bottom, and an
                    // 8×8 drag square at mid-height whose bounds are kept in firstHandleRect or
                    // periodRectangle.
                    if (firstBarX > 0 && firstBarX < GetChartCoordinates().Width)
                    {
                        rectangle = GetChartCoordinates().ChartArea;
                        context.DrawLine(pen, firstBarX, 0, firstBarX, rectangle.Height);
                        Size size = context.MeasureString("F", GetChartParameters().Settings.Axisfont);
                        Rectangle rect = new Rectangle(firstBarX - size.Width - 5, rectangle.Height - size.Height, size.Width + 5, size.Height);
                        context.DrawRectangle(pen, rect);
                        context.DrawString("F", GetChartParameters().Settings.Axisfont, areaColorBlended, rect);
                        firstHandleRect = new Rectangle(firstBarX - 4, GetChartCoordinates().ChartArea.Height / 2 - 4, 8, 8);
                        context.FillRectangle(areaColorBlended, firstHandleRect);
                    }
                    if (secondBarX > 0 && secondBarX < GetChartCoordinates().Width)
                    {
                        context.DrawLine(pen, secondBarX, 0, secondBarX, GetChartCoordinates().ChartArea.Height);
                        Size size = context.MeasureString("L", GetChartParameters().Settings.Axisfont);
                        Rectangle rect = new Rectangle(secondBarX, GetChartCoordinates().ChartArea.Height - size.Height, size.Width + 5, size.Height);
                        context.DrawRectangle(pen, rect);
                        context.DrawString("L", GetChartParameters().Settings.Axisfont, areaColorBlended, rect);
                        periodRectangle = new Rectangle(secondBarX - 4, GetChartCoordinates().ChartArea.Height / 2 - 4, 8, 8);
                        context.FillRectangle(areaColorBlended, periodRectangle);
                    }
                    // The connector runs between the centres of the two 8×8 squares; the +4
                    // reaches the middle of each. It is drawn only when both stored squares lie
                    // inside the chart area.
                    if (firstHandleRect.X > 0 && firstHandleRect.X < GetChartCoordinates().ChartArea.Width && periodRectangle.X > 0 && periodRectangle.X < GetChartCoordinates().ChartArea.Width)
                    {
                        context.DrawLine(pen, firstHandleRect.X, firstHandleRect.Y + 4, periodRectangle.X, periodRectangle.Y + 4);
                    }
                }
            }
            // The direction decides on which side of each anchor x a handle sits, so handles stay
            // inside the box whether it was drawn left-to-right or right-to-left.
            bool isLeftToRight = secondX > firstX;
            context.DrawLine(pen, bounds.X, bounds.Y, bounds.X, bounds.Y + bounds.Height);
            context.DrawLine(pen, bounds.X + bounds.Width, bounds.Y, bounds.X + bounds.Width, bounds.Y + bounds.Height);
            if (drawTop)
            {
                context.DrawLine(pen, bounds.X, bounds.Y, bounds.X + bounds.Width, bounds.Y);
            }
            if (drawBottom)
            {
                context.DrawLine(pen, bounds.X, bounds.Y + bounds.Height, bounds.X + bounds.Width, bounds.Y + bounds.Height);
            }
            // A handle is produced only when its anchor is left of the chart's right edge and its
            // y lies within 0..chartHeight. Otherwise the rectangle is reset to default, so no
            // stale hit area remains.
            if (firstX < GetChartCoordinates().RightBottom.X && firstY >= 0 && firstY <= chartHeight)
            {
                if (IsFixedMode)
                {
                    // In fixed mode there is a single handle at mid-height (secondY / 2) from
                    // GetHandleRect. It sits at firstX for the Right location and at secondX for
                    // Left. The other rectangle is emptied.
                    if (ProfileLocation == ProfileLocations.Right)
                    {
                        firstRectBounds = GetHandleRect(firstX, secondY / 2);
                        this.RenderSelectionMarker(context, firstRectBounds);
                    }
                    else
                    {
                        firstRectBounds = default(Rectangle);
                    }
                }
                else
                {
                    // Outside fixed mode the first handle sits above the firstY corner. When the
                    // box runs right-to-left, it is shifted left by one handle width so it stays
                    // inside the box.
                    firstRectBounds = new Rectangle(new Point(isLeftToRight ? firstX : (firstX - DrawingObject.HandleSize.Width), firstY - DrawingObject.HandleSize.Height), DrawingObject.HandleSize);
                    this.RenderSelectionMarker(context, firstRectBounds);
                }
            }
            else
            {
                firstRectBounds = default(Rectangle);
            }
            if (secondX < GetChartCoordinates().RightBottom.X && secondY >= 0 && secondY <= chartHeight)
            {
                if (IsFixedMode)
                {
                    if (ProfileLocation == ProfileLocations.Left)
                    {
                        secondRectBounds = GetHandleRect(secondX, secondY / 2);
                        this.RenderSelectionMarker(context, secondRectBounds);
                    }
                    else
                    {
                        secondRectBounds = default(Rectangle);
                    }
                }
                else
                {
                    secondRectBounds = new Rectangle(new Point(isLeftToRight ? (secondX - DrawingObject.HandleSize.Width) : secondX, secondY), DrawingObject.HandleSize);
                    this.RenderSelectionMarker(context, secondRectBounds);
                }
            }
            else
            {
                secondRectBounds = default(Rectangle);
            }
            // The third and fourth handles exist only outside fixed mode and mark the other two
            // corners, (firstX, secondY) and (secondX, firstY).
            if (firstX < GetChartCoordinates().RightBottom.X && secondY >= 0 && secondY <= chartHeight && !IsFixedMode)
            {
                thirdRectBounds = new Rectangle(new Point(isLeftToRight ? firstX : (firstX - DrawingObject.HandleSize.Width), secondY), DrawingObject.HandleSize);
                this.RenderSelectionMarker(context, thirdRectBounds);
            }
            else
            {
                thirdRectBounds = default(Rectangle);
            }
            if (secondX < GetChartCoordinates().RightBottom.X && firstY >= 0 && firstY <= chartHeight && !IsFixedMode)
            {
                fourthRectBounds = new Rectangle(new Point(isLeftToRight ? (secondX - DrawingObject.HandleSize.Width) : secondX, firstY - DrawingObject.HandleSize.Height), DrawingObject.HandleSize);
                this.RenderSelectionMarker(context, fourthRectBounds);
            }
            else
            {
                fourthRectBounds = default(Rectangle);
            }
        }
    }

    /// <summary>
    /// Builds the display row for one price level. The raw value goes into Delta, its ratio to
    /// maxValue into TotalDelta, and the bar length in pixels into BidCount. For example, in Volume
    /// mode with Vol 300, maxValue 1200 and maxWidth 101, the ratio is 0.25 and BidCount is 0.25 ×
    /// 100 = 25.
    /// </summary>
    private CandleProfile CreateLevel(PriceInfo priceInfo, int maxWidth, decimal maxValue)
    {
        CandleProfile level = new CandleProfile
        {
            Volume = priceInfo.Vol
        };
        switch (Type)
        {
            case ProfileType.Volume:
                level.SetDelta(priceInfo.Vol);
                level.SetTotalDelta(priceInfo.Vol / maxValue);
                level.SetBidCount(System.Convert.ToInt32(level.GetTotalDelta() * (maxWidth - 1)));
                break;
            case ProfileType.BidAsk:
                level.SetDelta(priceInfo.Vol);
                level.SetTotalDelta(priceInfo.Vol / maxValue);
                level.SetBidCount(System.Convert.ToInt32(level.GetTotalDelta() * (maxWidth - 1)));
                // In BidAsk, AskCount holds the bid share's length on the same scale. For example,
                // Bid 120 with maxValue 1200 and maxWidth 101 gives 10, drawn inside the 25-pixel
                // volume bar.
                level.SetAskCount(System.Convert.ToInt32(priceInfo.Bid * (maxWidth - 1) / maxValue));
                level.Bid = priceInfo.Bid;
                level.Ask = priceInfo.Ask;
                break;
            case ProfileType.Trades:
                level.SetDelta(priceInfo.Ticks);
                level.SetTotalDelta(priceInfo.Ticks / maxValue);
                level.SetBidCount(System.Convert.ToInt32(level.GetTotalDelta() * (maxWidth - 1)));
                break;
            case ProfileType.Time:
                level.SetDelta((int)priceInfo.Time);
                level.SetTotalDelta((decimal)priceInfo.Time / maxValue);
                // Time ratios are clamped to the int range before conversion, so Convert.ToInt32
                // cannot overflow on a large scale factor.
                level.SetBidCount(System.Convert.ToInt32(Math.Min(Math.Max(level.GetTotalDelta() * (maxWidth - 1), int.MinValue), int.MaxValue)));
                break;
            case ProfileType.Delta:
                level.SetDelta(priceInfo.Delta);
                level.SetTotalDelta(priceInfo.Delta / maxValue);
                // Delta bars get half the width because they can extend in either direction.
                // BidCount keeps the sign, e.g. −0.5 × 49 ≈ −24 for maxWidth 100. TotalDelta is
                // then stored as an absolute value.
                level.SetBidCount(System.Convert.ToInt32(level.GetTotalDelta() * (maxWidth / 2 - 1)));
                level.SetTotalDelta(Math.Abs(level.GetTotalDelta()));
                break;
            case ProfileType.DeltaV2:
                level.SetDelta(priceInfo.Delta);
                level.SetTotalDelta(priceInfo.Delta / maxValue);
                // DeltaV2 scales the signed ratio over the full width instead of half.
                level.SetBidCount(System.Convert.ToInt32(level.GetTotalDelta() * maxWidth));
                level.SetTotalDelta(Math.Abs(level.GetTotalDelta()));
                break;
        }
        // Only the upper bound is clamped. When CustomProportion replaces the real maximum, ratios
        // can exceed 1: Vol 800 against a proportion of 500 gives 160, which is cut to maxWidth.
        // Negative delta lengths pass through unchanged.
        if (level.GetBidCount() > maxWidth)
        {
            level.SetBidCount(maxWidth);
        }
        return level;
    }

    /// <summary>
    /// Keeps the RGB channels and sets alpha to 255 × factor, capped at 255. For example, a factor
    /// of 0.4 gives alpha 102, and 1.3 gives 255.
    /// </summary>
    private Color ScaleColor(Color color, decimal factor)
    {
        return System.Drawing.Color.FromArgb(Math.Min(255, System.Convert.ToInt32(255m * factor)), color.R, color.G, color.B);
    }

    /// <summary>
    /// Volume and Time both show the profile's total Volume followed by a space. Trades shows the
    /// tick count with a looked-up suffix, and the three delta types show the profile's Delta after
    /// "Δ: ". Any other Type throws ArgumentOutOfRangeException.
    /// </summary>
    private string GetValueText()
    {
        switch (Type)
        {
            case ProfileType.Volume:
            case ProfileType.Time:
                return GetChartCoordinates().TryGetMinimizedVolumeString(profileCandle.Volume) + " ";
            case ProfileType.Trades:
                return GetChartCoordinates().TryGetMinimizedVolumeString(profileCandle.Ticks) + EmbeddedStringLoader.Lookup(1805323163);
            case ProfileType.Delta:
            case ProfileType.DeltaV2:
            case ProfileType.BidAsk:
                return "Δ: " + GetChartCoordinates().TryGetMinimizedVolumeString(profileCandle.Delta);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Picks the largest value of the measure that CreateLevel scales by. For the delta types this
    /// is the larger magnitude of the two extremes, e.g. +400 and −650 give 650, so both sides
    /// share one scale.
    /// </summary>
    private decimal GetMaxValue()
    {
        decimal maxValue = default(decimal);
        switch (Type)
        {
            case ProfileType.Volume:
                maxValue = profileCandle.MaxVolLevel.Vol;
                break;
            case ProfileType.BidAsk:
                maxValue = profileCandle.MaxVolLevel.Vol;
                break;
            case ProfileType.Trades:
                maxValue = profileCandle.MaxTickLevel.Ticks;
                break;
            case ProfileType.Time:
                maxValue = (int)profileCandle.MaxTimeLevel.Time;
                break;
            case ProfileType.Delta:
                maxValue = Math.Max(Math.Abs(profileCandle.MaxPositiveDeltaLevel.Delta), Math.Abs(profileCandle.MaxNegativeDeltaLevel.Delta));
                break;
            case ProfileType.DeltaV2:
                maxValue = Math.Max(Math.Abs(profileCandle.MaxPositiveDeltaLevel.Delta), Math.Abs(profileCandle.MaxNegativeDeltaLevel.Delta));
                break;
        }
        // An empty or all-zero profile would divide by zero in CreateLevel, so 1 is used instead.
        if (maxValue == 0)
        {
            maxValue = 1m;
        }
        // A non-zero CustomProportion overrides the computed maximum, giving a fixed scale
        // independent of this profile's data.
        if (CustomProportion != 0)
        {
            maxValue = CustomProportion;
        }
        return maxValue;
    }

    private RenderFont CreateFont(int width, decimal divider)
    {
        // The font size is proportional to the available width and clamped to 1..20 points. For
        // example, width 30 with divider 2 gives 30 × 0.74 / 2 = 11.1. A zero divider makes the
        // decimal division throw.
        decimal size = width * 0.74m / divider;
        size = Math.Max(1m, Math.Min(20m, size));
        return new RenderFont("Arial", (float)size, FontStyle.Regular);
    }

    /// <summary>
    /// Both bounds are inclusive: a candle with Low 100 and High 105 matches prices 100 and 105.
    /// </summary>
    private bool IsCandleAtPrice(int price, Candle bar)
    {
        if (bar.High < price)
        {
            return false;
        }
        return bar.Low <= price;
    }

    protected override void RenderSelectionMarker(RenderContext context, Rectangle rectangle)
    {
        // Markers are filled only for a selected element. On mere hover, DrawSelectionHandles
        // still computes and stores the handle rectangles but none are painted.
        if (Selected)
        {
            context.FillRectangle(_borderColor, rectangle);
        }
    }
}
