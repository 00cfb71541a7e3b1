/*
 * Draws and edits a three-point price channel on a chart. Two anchors set a base line, a third
 * point sets a parallel outer line through it, a dashed midline sits halfway between them, and the
 * band is filled. Placement is driven by _clicks: the first click fixes the first anchor, moves
 * track the second anchor until the next click, then moves track the third until a final click.
 * After that, mouse down, move and up drag a handle or the whole channel. OnRender turns bar
 * indices and prices into pixels and caches slope, intercept, offset, segments and handle boxes,
 * which GetNearestSelection reuses, so hit tests follow the last render.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Runtime.Serialization;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using Color = System.Windows.Media.Color;
using Point = System.Drawing.Point;


#endregion

namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// The bar positions are rebuilt from the stored bar times in OnChartAttached, so the persisted
    /// times are what carry the anchors across chart changes.
    /// </summary>
    [DataContract]
    [ChartKind(1)]
    [MarketKind(0)]
    sealed class PriceChannel : DrawingObject
    {
        
        /// <summary>
        /// Fill colour for the band; the AreaColor and AreaOpacility setters replace it with a copy
        /// passed through SetTransparencyLevel using brushAlpha.
        /// </summary>
        private System.Drawing.Color areaColor = System.Drawing.Color.FromArgb(80, 59, 59, 254);
        /// <summary>
        /// Transparency level handed to SetTransparencyLevel; AreaOpacility keeps it within 0 to
        /// 10.
        /// </summary>
        private int brushAlpha = 9;

        /// <summary>
        /// Bar indices of the three anchors; -1 until placed.
        /// </summary>
        private int _thirdPos = -1;
        private int _secondPos = -1;
        private int _firstPos = -1;

        /// <summary>
        /// Base line in screen pixels as y = _k * x + _b, recomputed on every render and reused by
        /// GetPoints and GetNearestSelection. Example: anchors (100, 200) and (300, 100) give _k =
        /// -0.5 and _b = 250.
        /// </summary>
        private double _k;
        private double _b;
        /// <summary>
        /// Pixel offset from the base line to the third point at the third point's X; the outer
        /// line is the base line moved by this amount and the midline by half of it.
        /// </summary>
        private int _heightTranslate;

        /// <summary>
        /// Segments as last drawn: base line (extended when Ray is on), outer parallel line and
        /// midline.
        /// </summary>
        private LineSegment lineBarsPoints;
        private LineSegment firstBarPoints;
        private LineSegment secondBarPoints;

        /// <summary>
        /// Bar and price under the cursor at the previous step of a whole-channel drag; each move
        /// shifts the anchors by the change since these were stored.
        /// </summary>
        private int _mousePositionXBar;
        private double _mousePositionYPrice;
        /// <summary>
        /// Press event kept by ProcessMouseDown so ProcessMouseUp can tell a click that did not
        /// move from a drag.
        /// </summary>
        private RenderControlMouseEventArgs _mouseUp;

        /// <summary>
        /// Handle hit boxes around the three anchors, set in OnRender once the channel has its
        /// second point.
        /// </summary>
        private Rectangle _firstPriceRectangle;
        private Rectangle _secondPriceRectangle;
        private Rectangle _thirdPriceRectangle;

        /// <summary>
        /// Pixel coordinates of the anchors from the last render.
        /// </summary>
        private int _firstX;
        private int _secondX;
        private int _thirdX;
        private int _firstY;
        private int _secondY;

        private bool ray;

        /// <summary>
        /// Element grabbed on mouse down, NONE when nothing is dragged; set explicitly because the
        /// enum's default value is FirstRect.
        /// </summary>
        [DataMember] public Selection _pressedElement = Selection.NONE;
        /// <summary>
        /// Placement stage: 0 before the first click, 1 and 2 while the second and third points
        /// follow the cursor, 3 or more once complete.
        /// </summary>
        [DataMember] public int _clicks = 0;
        /// <summary>
        /// Times of the anchor bars, used to recover bar indices in OnChartAttached.
        /// </summary>
        [DataMember] public DateTime _firstTime;
        [DataMember] public DateTime _secondTime;
        [DataMember] public DateTime _thirdTime;

        [DataMember, ChartProperty] public double FirstPrice = 0;
        [DataMember, ChartProperty, Browsable(false)] public double SecondPrice = 0;
        [DataMember, ChartProperty] public double ThirdPrice = 0;
        
        [DataMember]
        [ChartProperty, Browsable(false)]
        public int ThirdPos
        {
            get => _thirdPos;
            set
            {
                // Clamps the value between the current first and second bars, so FirstPos and
                // SecondPos must be set before ThirdPos. Example: with first 10 and second 40,
                // setting 55 stores 40, setting 5 stores 10 and setting 25 stores 25. While both
                // are -1, any value stores -1.
                var max = Math.Max(_firstPos, _secondPos);
                var min = Math.Min(_firstPos, _secondPos);
                _thirdPos = value;
                if (ThirdPos > max)
                {
                    _thirdPos = max;
                    return;
                }
                if (ThirdPos < min)
                {
                    _thirdPos = min;
                    return;
                }
            }
        }
        
        [DataMember]
        [ChartProperty, Browsable(false)]
        public int SecondPos
        {
            get => _secondPos; 
            set => _secondPos = value;
        }
        
        [DataMember]
        [ChartProperty, Browsable(false)]
        public int FirstPos
        {
            get => _firstPos;
            set => _firstPos = value;
        }
        
        private PenSettings linePen = new PenSettings { Color = Color.FromArgb(0xff, 59, 59, 254), Width = 3 };
        private PenSettings middlePen = new PenSettings { Color = Color.FromArgb(0xff, 128, 0, 0), DashStyle = System.Drawing.Drawing2D.DashStyle.Dash, Width = 1};

        [DataMember, Display(ResourceType = typeof(Strings), GroupName = "Lines", Name = "LinePen", Order = 2)]
        public PenSettings LinePen
        {
            get => linePen;
            
            set => linePen = value;
        }
        
        [DataMember, Display(ResourceType = typeof(Strings), GroupName = "Lines", Name = "MiddlePen", Order = 4)]
        public PenSettings MiddlePen
        {
            get => middlePen;
            
            set => middlePen = value;
        }
        
        [DataMember, Display(ResourceType = typeof(Strings), GroupName = "Lines", Name = "AsRay", Order = 10)]
        public bool Ray
        {
            get => ray;
            set => ray = value;
        }
        
        [DataMember, Display(ResourceType = typeof(Strings), GroupName = "BackGround", Name = "AreaColor", Order = 10)]
        public Color AreaColor
        {
            get => areaColor.To();
            // The incoming colour goes through SetTransparencyLevel with the current brushAlpha,
            // and a later AreaOpacility change is applied on top of it.
            set => areaColor = value.SetTransparencyLevel(brushAlpha);
        }
        [DataMember, Display(ResourceType = typeof(Strings), GroupName = "BackGround", Name = "AreaTransparency", Order = 11)]
        public int AreaOpacility
        {
            get => brushAlpha;
            set
            {
                // Values below 0 become 0 and values above 10 become 10, then the stored fill
                // colour is re-derived with the new level.
                brushAlpha = Math.Min(Math.Max(value, 0), 10);
                areaColor = areaColor.SetTransparencyLevel(brushAlpha);
            }
        }
        

        public PriceChannel(ChartViewModel chartModel) : base(chartModel)
        {
            folderPath = EmbeddedStringLoader.Lookup(1805352622);
        }

        protected override void OnRender(RenderContext context)
        {
            // While the object still follows the cursor before its first click, nothing is drawn.
            if (IsUnderCursor)
                return;

            if (_clicks < 1)
                return;

            // Prices are rounded to int by Convert.ToInt32 before conversion to screen Y.
            _firstX = GetChartCoordinates().GetXByBar(FirstPos, false);
            _secondX = GetChartCoordinates().GetXByBar(SecondPos, false);
            _thirdX = GetChartCoordinates().GetXByBar(ThirdPos, false);
            _firstY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice), false, false);
            _secondY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(SecondPrice), false, false);
            var thirdY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(ThirdPrice), false, false);

            // When both anchors share an X, the slope is set to 0 to avoid dividing by zero, and
            // GetNearestSelection then switches to an X-distance test for that vertical case.
            _k = (_secondX - _firstX) != 0
                ? (double) (_secondY - _firstY) / (double) (_secondX - _firstX)
                :0;
            _b = _firstY - _k * _firstX;
            
            // GetPoints reads _k and _b, so they must be computed before this call; the
            // right-bottom corner bounds a ray.
            var p = GetChartCoordinates().RightBottom;
            lineBarsPoints = GetPoints(_firstX, _firstY, _secondX, _secondY, p.X, p.Y);
            // Offset equals the base line's Y at the third X minus the third Y. Example: with _k =
            // -0.5, _b = 250 and third point (200, 180), the base Y is 150 and the offset is -30.
            // The outer line then runs (100, 230) to (300, 130), and the midline, shifted by -30/2
            // = -15, runs (100, 215) to (300, 115).
            var x =  Convert.ToInt32(_k * _thirdX + _b) - thirdY;
            _heightTranslate = x; 
            firstBarPoints = new LineSegment(lineBarsPoints.X1, lineBarsPoints.Y1 - x, lineBarsPoints.X2, lineBarsPoints.Y2 - x);
            var renderPen = LinePen.RenderObject;
            // x/2 is integer division, truncating toward zero for odd offsets.
            secondBarPoints = new LineSegment(lineBarsPoints.X1, lineBarsPoints.Y1 - x/2, lineBarsPoints.X2, lineBarsPoints.Y2 - x/2);
            // Drawing is skipped when both base-line ends are left of, or both right of, the chart
            // area, or when base and outer lines lie wholly above or wholly below it. The segments
            // and offset computed above are still kept for hit testing.
            if (lineBarsPoints.X1 < 0 && lineBarsPoints.X2 < 0)
                return;
            
            if (lineBarsPoints.X1 > GetChartCoordinates().ChartArea.Width && lineBarsPoints.X2 > GetChartCoordinates().ChartArea.Width)
                return;
            
            if (lineBarsPoints.Y1 < 0 && lineBarsPoints.Y2 < 0 && firstBarPoints.Y1 < 0 && firstBarPoints.Y2 < 0)
                return;
            
            if (lineBarsPoints.Y1 > GetChartCoordinates().ChartArea.Height && lineBarsPoints.Y2 > GetChartCoordinates().ChartArea.Height &&
                firstBarPoints.Y1 > GetChartCoordinates().ChartArea.Height && firstBarPoints.Y2 > GetChartCoordinates().ChartArea.Height)
                return;

            context.DrawLine(renderPen, lineBarsPoints.X1, lineBarsPoints.Y1, lineBarsPoints.X2, lineBarsPoints.Y2);

            // After the first click only the base line is drawn; the outer line, fill, midline and
            // handles follow from the second click.
            if (_clicks < 2)
                return;
            
            
            context.DrawLine(renderPen, firstBarPoints.X1, firstBarPoints.Y1, firstBarPoints.X2, firstBarPoints.Y2);
            
            // The band is painted after both solid lines and before the midline, so the dashed
            // midline stays on top.
            fill(context, lineBarsPoints, firstBarPoints);
            
            context.DrawLine(MiddlePen.RenderObject, secondBarPoints.X1, secondBarPoints.Y1, secondBarPoints.X2, secondBarPoints.Y2);
            
            // Handle boxes are refreshed only here, so before the second click they keep their
            // previous or default values.
            _firstPriceRectangle = GetHandleRect(_firstX, _firstY);
            _secondPriceRectangle = GetHandleRect(_secondX, _secondY);
            _thirdPriceRectangle = GetHandleRect(_thirdX, thirdY);
            
            if (Selected || MouseOver)
            {
                
                // A marker is drawn only for an anchor left of the right edge and within the chart
                // area's vertical range.
                if (_firstX < GetChartCoordinates().RightBottom.X && _firstY >= 0 && _firstY <= GetChartCoordinates().ChartArea.Height)
                    RenderSelectionMarker(context, _firstPriceRectangle);

                if (_secondX < GetChartCoordinates().RightBottom.X && _secondY >= 0 && _secondY <= GetChartCoordinates().ChartArea.Height)
                    RenderSelectionMarker(context, _secondPriceRectangle);

                if (_thirdX < GetChartCoordinates().RightBottom.X && thirdY >= 0 && thirdY <= GetChartCoordinates().ChartArea.Height)
                    RenderSelectionMarker(context, _thirdPriceRectangle);
            }
        }


        public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
        {
            // Remembers the scale at each click so OnChartAttached can rescale prices if the chart
            // scale later differs.
            _lastScale = GetChartParameters().ChartScale;

            // When FindPanel returns something at the click point, the click is left unconsumed.
            var parametr = GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType);
            if (parametr != null)
            {

                return false;
            }

            if (e.Button == RenderControlMouseButtons.Left)
            {
                // Each left click advances the placement stage; _clicks keeps counting past 3.
                _clicks++;
                if (_clicks == 1)
                {
                    Selected = true;
                }

                // On the first placement click, the first and second anchors and all three prices
                // start at the bar and price under the cursor, so the channel begins with zero
                // length and width.
                if (IsUnderCursor)
                {
                    IsUnderCursor = false;
                    FirstPos = SecondPos = GetChartParameters().CurrentCandle;
                    _firstTime = _secondTime =  GetBarTime(FirstPos, false);
                    FirstPrice = SecondPrice = ThirdPrice = GetChartParameters().CurrentPriceBelowMouse;
                    return true;
                }
            }
            else if (e.Button == RenderControlMouseButtons.Right && HandleDoubleClick(e))
                return true;
            return false;
        }
        public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
        {
            var mouseOver = MouseOver;
            // MouseOver is true when the cursor hits a handle or a line, as decided by
            // GetNearestSelection.
            MouseOver = IsDoubleClickHandled(e);
            IsDoubleClickHandled(e);
            // During placement the pending point follows the cursor. Stage 1 moves the second
            // anchor and keeps the third price equal to it. Stage 2 moves the third anchor, whose
            // bar the ThirdPos setter clamps between the first two.
            if (_clicks < 3)
            {
                if (_clicks == 1)
                {
                    SecondPos = GetChartParameters().CurrentCandle;
                    _secondTime = GetBarTime(SecondPos, false);
                    ThirdPrice = SecondPrice = GetChartParameters().CurrentPriceBelowMouse;

                }
                else if (_clicks == 2)
                {
                    ThirdPos = GetChartParameters().CurrentCandle;
                    _thirdTime = GetBarTime(ThirdPos, false);
                    ThirdPrice = GetChartParameters().CurrentPriceBelowMouse;
                }

            }

            if (_pressedElement != Selection.NONE)
            {
                // TryFinishCreation is tried before any drag handling; when it returns true the
                // drag ends here.
                if (TryFinishCreation(e))
                {
                    _pressedElement = Selection.NONE;
                    return true;
                }
                
                if (_pressedElement == Selection.FirstRect)
                {
                    var newBar1 = GetChartParameters().CurrentCandle;
                    double newPointPrice = GetChartParameters().CurrentPriceBelowMouse;
                    // FindNearestPoint may adjust the bar and price by reference before they are
                    // stored.
                    FindNearestPoint(ref newPointPrice, ref newBar1);

                    FirstPos = newBar1;
                    _firstTime = GetBarTime(FirstPos, false);
                    FirstPrice = newPointPrice;
                    // The ThirdPos setter clamps only when assigned, so after the first anchor
                    // moves the stored third bar may lie outside the new range; assigning it again
                    // pulls it back. Example: first 10, second 40, third 12; when first moves to
                    // 20, third becomes 20.
                    var max = Math.Max(_firstPos, _secondPos);
                    var min = Math.Min(_firstPos, _secondPos);

                    if (ThirdPos > max)
                    {
                        ThirdPos = max;    
                    }
                    else if (ThirdPos < min)
                    {
                        ThirdPos = min;
                    }
                    
                    return true;
                }

                if (_pressedElement == Selection.SecondRect)
                {
                    var newBar1 = GetChartParameters().CurrentCandle;
                    double newPointPrice = GetChartParameters().CurrentPriceBelowMouse;
                    FindNearestPoint(ref newPointPrice, ref newBar1);

                    SecondPos = newBar1;
                    _secondTime = GetBarTime(SecondPos, false);
                    SecondPrice = newPointPrice;
                    
                    // The same re-clamp as for the first anchor, now after the second anchor
                    // moved.
                    var max = Math.Max(_firstPos, _secondPos);
                    var min = Math.Min(_firstPos, _secondPos);
                    
                    if (ThirdPos > max)
                    {
                        ThirdPos = max;    
                    }
                    else if (ThirdPos < min)
                    {
                        ThirdPos = min;
                    }
                    
                    return true;
                }

                if (_pressedElement == Selection.ThirdRect)
                {
                    var newBar1 = GetChartParameters().CurrentCandle;
                    double newPointPrice = GetChartParameters().CurrentPriceBelowMouse;
                    FindNearestPoint(ref newPointPrice, ref newBar1);

                    // The setter clamps the dragged third bar between the first two, so this
                    // handle cannot leave their span.
                    ThirdPos = newBar1;
                    _thirdTime = GetBarTime(ThirdPos, false);
                    ThirdPrice = newPointPrice;
                    return true;
                }

                if (_pressedElement == Selection.Line)
                {
                    var mousePositionYPrice = GetChartParameters().CurrentPriceBelowMouse;
                    // Both deltas are old minus new, so subtracting them moves every anchor with
                    // the cursor. Example: the cursor goes from bar 50 at price 100 to bar 52 at
                    // price 103, giving barsDifferent = -2 and different = -3, so each anchor
                    // gains 2 bars and 3 in price.
                    var different = _mousePositionYPrice - mousePositionYPrice;
                    var barsDifferent = _mousePositionXBar - GetChartParameters().CurrentCandle;

                    // FirstPos and SecondPos shift before ThirdPos, so its setter clamps against
                    // the already moved bounds.
                    FirstPos -= barsDifferent;
                    SecondPos -= barsDifferent;
                    ThirdPos -= barsDifferent;

                    FirstPrice -= different;
                    SecondPrice -= different;
                    ThirdPrice -= different;
                    
                        var max = Math.Max(_firstPos, _secondPos);
                        var min = Math.Min(_firstPos, _secondPos);

                        if (ThirdPos > max)
                        {
                            ThirdPos = max;    
                        }
                        else if (ThirdPos < min)
                        {
                            ThirdPos = min;
                        }
                    // Times are refreshed so OnChartAttached restores the moved bars.
                    _firstTime = GetBarTime(FirstPos, false);
                    _secondTime = GetBarTime(SecondPos, false);
                    _thirdTime = GetBarTime(ThirdPos, false);

                    // The current cursor becomes the reference for the next move's delta.
                    _mousePositionYPrice = mousePositionYPrice;
                    _mousePositionXBar = GetChartParameters().CurrentCandle;

                    return true;
                }
            }
            // Once complete, a move without a drag reports a change only when the hover state
            // flipped; during placement every move is reported.
            if (_clicks >= 3)
            {
                return mouseOver != MouseOver;
            }
            
            return true;
        }

        public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
        {
            // Hit test: true whenever the location falls on a handle or a line.
            return GetNearestSelection(e.Location) != Selection.NONE;
        }

        public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
        {
            if (e.Button != RenderControlMouseButtons.Left)
                return false;

            if (IsUnderCursor)
            {
                return true;
            }

            // Only a completed channel reacts to a press; during placement the press is consumed
            // with no further action.
            if (_clicks >= 3)
                _mouseUp = e;
            else
                return true;

            // A drag can start only on an already selected channel; the cursor's bar and price are
            // stored as the reference for a whole-channel drag.
            if (IsDoubleClickHandled(e) && Selected)
            {
                if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                {
                    isCreating = true;
                }
                _pressedElement = GetNearestSelection(e.Location);
                _mousePositionYPrice = GetChartParameters().CurrentPriceBelowMouse;
                _mousePositionXBar = GetChartParameters().CurrentCandle;
            }
            // Any press that hits the channel is consumed, selected or not; other presses go to
            // the base class.
            if (IsDoubleClickHandled(e))
            {
                return true;
            }

            return base.ProcessMouseDown(e);
        }
        public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
        {

            // The release is forwarded to lastCreated, which is then cleared.
            if (lastCreated != null)
            {
                lastCreated.ProcessMouseUp(e);
            }

            lastCreated = null;

            if (e.Button == RenderControlMouseButtons.Middle)
            {
                return false;
            }
            // True when a drag was in progress; the grab is released in every case.
            var result = _pressedElement != Selection.NONE;
            _pressedElement = Selection.NONE;

            if (_clicks < 3)
                return true;

            // A release at exactly the press point on the channel toggles selection; a drag that
            // ended elsewhere does not.
            if (e.Button == RenderControlMouseButtons.Left && 
                _mouseUp != null &&
                _mouseUp.X == e.X && 
                _mouseUp.Y == e.Y &&
                IsDoubleClickHandled(e) )
            {
                Selected = !Selected;
                return true;
            }

            return result;
        }

        public override StdCursor GetCursor(RenderControlMouseEventArgs e)
        {
            // Cross cursor throughout placement; size cursors appear only over a selected
            // channel's handles or lines.
            if (IsUnderCursor || _clicks < 3)
            {
                return StdCursor.Cross;
            }

            if (Selected)
            {
                var selection = GetNearestSelection(e.Location);
                
                if (selection == Selection.Line)
                    return StdCursor.SizeAll;

                if (selection == Selection.FirstRect || selection == Selection.SecondRect || selection == Selection.ThirdRect)
                    return StdCursor.SizeNESW;
            }
            else if (MouseOver)
                return StdCursor.Cross;

            return base.GetCursor(e);
        }

        public override void OnChartAttached(ChartViewModel chartCore)
        {
            ChartCore = chartCore;
            // Bar indices are rebuilt from stored times in first, second, third order, which the
            // ThirdPos clamp needs.
            FirstPos = GetBarIndex(_firstTime);
            SecondPos = GetBarIndex(_secondTime);
            ThirdPos = GetBarIndex(_thirdTime);
            
            // Prices are rescaled only when Panel is null and the scale differs from the one saved
            // at the last click. The factor is old scale over new: with a saved scale of 100 and a
            // current scale of 10 the factor is 10, so a price of 5 becomes 50.
            if (Panel == null)
            if (_lastScale != GetChartParameters().ChartScale)
            {
                var epsilon = (double) _lastScale / GetChartParameters().ChartScale;
                FirstPrice *= epsilon;
                SecondPrice *= epsilon;
                ThirdPrice *= epsilon;
                _lastScale = GetChartParameters().ChartScale;
            }
        }

        public override double GetHitDistance(Point pickLocation)
        {
            // During placement every location returns -2. Handle hits return -1, and line hits and
            // misses use the base distance.
            if (IsUnderCursor || _clicks < 3)
            {
                return -2;
            }
            switch (GetNearestSelection(pickLocation))
            {
                case Selection.FirstRect:
                    return -1;
                case Selection.SecondRect:
                    return -1;
                case Selection.ThirdRect:
                    return -1;
                case Selection.NONE:
                case Selection.Line:
                    return base.GetHitDistance(pickLocation);
                // Reached only for values outside the enum's five members.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override string ToString()
        {
            return EmbeddedStringLoader.Lookup(1805352579);
        }
        
        #region private
        
        
        /// <summary>
        /// Builds the outline along the first segment, down the right edge, back along the second
        /// segment and up the left edge. With the example lines sharing X ends, the polygon is
        /// (100, 200), (300, 100), (300, 130), (100, 230).
        /// </summary>
        private void fill(RenderContext context, LineSegment first, LineSegment second)
        {
            Point firstStart, firstEnd, secondStart, secondEnd;
            List<Point> points;

            // Both segments are ordered left to right, judged by the first segment, or by the
            // second when the first is vertical.
            if (first.X2 > first.X1 || (first.X2 == first.X1 && second.X2 > second.X1))
            {
                firstStart = new Point(first.X1, first.Y1);
                firstEnd = new Point(first.X2, first.Y2);
                secondStart = new Point(second.X1, second.Y1);
                secondEnd = new Point(second.X2, second.Y2);
            }
            else
            {
                firstStart = new Point(first.X2, first.Y2);
                firstEnd = new Point(first.X1, first.Y1);
                secondStart = new Point(second.X2, second.Y2);
                secondEnd = new Point(second.X1, second.Y1);
            }

            

            // Corner points at minLeft and maxRight square off segment ends whose X differs; an
            // end already on that edge is not added twice.
            var minLeft = Math.Min(firstStart.X, secondStart.X);
            var maxRight = Math.Max(firstEnd.X, secondEnd.X);
            
            points = new List<Point>
            {
                new Point { X = minLeft, Y = firstStart.Y }
            };
            
            if (firstStart.X != minLeft)
                points.Add(firstStart);

            if (firstEnd.X != maxRight)
                points.Add(firstEnd);

            points.Add(new Point { X = maxRight, Y = firstEnd.Y });
            
            points.Add(new Point { X = maxRight, Y = secondEnd.Y });
            
            if (secondEnd.X != maxRight)
                points.Add(secondEnd);
            
            if (secondStart.X != minLeft)
                points.Add(secondStart);
            
            points.Add(new Point { X = minLeft, Y = secondStart.Y});
            
            context.FillPolygon(areaColor, points.ToArray());
        }
        private Selection GetNearestSelection(Point pickLocation)
        {
            
            // Locations right of the chart's right edge or outside its vertical range never hit.
            if (pickLocation.X > GetChartCoordinates().RightBottom.X || pickLocation.Y < 0 || pickLocation.Y> GetChartCoordinates().ChartArea.Height)
                return Selection.NONE;
            
            // Handles are tested before lines and in first, second, third order, so where boxes
            // overlap the earlier one wins.
            if (pickLocation.Y >= _firstPriceRectangle.Y && pickLocation.Y <= _firstPriceRectangle.Y + _firstPriceRectangle.Height  && pickLocation.X >= _firstPriceRectangle.X && pickLocation.X <= _firstPriceRectangle.X + _firstPriceRectangle.Width)
                return Selection.FirstRect;
            
            
            if (pickLocation.Y >= _secondPriceRectangle.Y && pickLocation.Y <= _secondPriceRectangle.Y + _secondPriceRectangle.Height  && pickLocation.X >= _secondPriceRectangle.X && pickLocation.X <= _secondPriceRectangle.X + _secondPriceRectangle.Width)
                return Selection.SecondRect;
            
            if (pickLocation.Y >= _thirdPriceRectangle.Y && pickLocation.Y <= _thirdPriceRectangle.Y + _thirdPriceRectangle.Height  && pickLocation.X >= _thirdPriceRectangle.X && pickLocation.X <= _thirdPriceRectangle.X + _thirdPriceRectangle.Width)
                return Selection.ThirdRect;

            // Each line is tested only when the cursor's Y lies within that line's vertical span,
            // widened by DefaultLabelHeight pixels on each side.
            // The distance check is then taken vertically against the line equation, within
            // DefaultLabelHeight pixels.
            if (lineBarsPoints != null &&
                pickLocation.Y >= Math.Min(lineBarsPoints.Y1, lineBarsPoints.Y2) - DefaultLabelHeight &&
                pickLocation.Y <= Math.Max(lineBarsPoints.Y1, lineBarsPoints.Y2) + DefaultLabelHeight)
            {
                // This is the base line's pixel Y at the cursor's X, compared with the cursor's Y.
                var curBarPrice = _k * pickLocation.X + _b;
                
                // A vertical base line has _k forced to 0, so the horizontal distance to the
                // anchors' X is tested instead.
                if (_secondX == _firstX)
                {
                    if (Math.Abs(_firstX - pickLocation.X) <= DefaultLabelHeight) return Selection.Line;
                }
                    
                if (Math.Abs(curBarPrice - pickLocation.Y) <= DefaultLabelHeight)
                    return Selection.Line;
            }

            if (firstBarPoints != null &&
                pickLocation.Y >= Math.Min(firstBarPoints.Y1, firstBarPoints.Y2) - DefaultLabelHeight &&
                pickLocation.Y <= Math.Max(firstBarPoints.Y1, firstBarPoints.Y2) + DefaultLabelHeight)
            {
                // The same equation moved by the offset used to draw the outer line.
                var curBarPrice = _k * pickLocation.X + _b - _heightTranslate; 

                
                if (_secondX == _firstX)
                {
                    if (Math.Abs(_firstX - pickLocation.X) <= DefaultLabelHeight) return Selection.Line;
                }
                    
                if (Math.Abs(curBarPrice - pickLocation.Y) <= DefaultLabelHeight)
                    return Selection.Line;
            }
            
            if (secondBarPoints != null &&
                pickLocation.Y >= Math.Min(secondBarPoints.Y1, secondBarPoints.Y2) - DefaultLabelHeight &&
                pickLocation.Y <= Math.Max(secondBarPoints.Y1, secondBarPoints.Y2) + DefaultLabelHeight)
            {
                // Midline equation, halving the offset in floating point.
                var curBarPrice = _k * pickLocation.X + _b - _heightTranslate/2d;

                if (_secondX == _firstX)
                {
                    if (Math.Abs(_firstX - pickLocation.X) <= DefaultLabelHeight) return Selection.Line;
                }
                if (Math.Abs(curBarPrice - pickLocation.Y) <= DefaultLabelHeight)
                    return Selection.Line;
            }
            


            return Selection.NONE;
        }
        /// <summary>
        /// The segment is returned unchanged unless Ray is on. Then the second end moves to the
        /// chart edge in the direction from the first anchor to the second, using this render's _k
        /// and _b. Example: _k = -0.5, _b = 250 and right edge X 800 give the end (800, -150).
        /// </summary>
        private LineSegment GetPoints(int x1, int first, int x2, int second, int x, int y)
        {
            if (Ray)
            {
                if (SecondPos > FirstPos)
                {
                    x2 = x;
                    second = Convert.ToInt32(_k * x2 + _b);
                }
                else if (SecondPos < FirstPos)
                {
                    x2 = 0;
                    second = Convert.ToInt32(_k * x2 + _b);
                }
                else if (FirstPrice > SecondPrice)
                {
                    second = y;
                    x2 = x1;
                }
                else if (FirstPrice < SecondPrice)
                {
                    second = 0;
                    x2 = x1;
                }
            }
            return new LineSegment(x1, first, x2, second);
        }
        [ChartKind(0)]
        private sealed class LineSegment
        {
            /// <summary>
            /// Pixel endpoints, fixed once built.
            /// </summary>
            public readonly int X1, Y1, X2, Y2;

            public LineSegment(int x1, int y1, int x2, int y2)
            {
                this.X1 = x1;
                this.Y1 = y1;
                this.X2 = x2;
                this.Y2 = y2;
            }
        }

        /// <summary>
        /// NONE is not the first member, so default(Selection) is FirstRect.
        /// </summary>
        public enum Selection
        {
            FirstRect,
            SecondRect,
            ThirdRect,
            NONE,
            Line
        }

        #endregion

    }
}
