/*
 * Draws a square marker anchored to a bar and a price, and lets the user place it, select it and
 * drag it with the mouse. While IsUnderCursor is set, OnRender draws nothing, and a left click
 * fixes Price, FirstPos and _firstTime from the chart's cursor values. OnRender rebuilds _marker,
 * the hit rectangle that IsDoubleClickHandled, GetCursor, the mouse handlers and GetHitDistance
 * read, so every hit test depends on the last render. A left press on a selected marker sets
 * Pressed, later moves re-anchor it to the nearest point, and a release at the press position
 * toggles Selected.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Rendering;
using System.ComponentModel.DataAnnotations;

namespace BRARIVIA.Platform.DrawingObjects
{
    [DataContract]
    [ChartKind(1)]
    [MarketKind(0)]
    public sealed class Square : DrawingObject
    {
        /// <summary>
        /// Hit-test rectangle from the last render. It is empty until the marker is drawn on
        /// screen, and hit tests do not match while it is empty.
        /// </summary>
        private Rectangle _marker = new Rectangle();
        /// <summary>
        /// Press event stored by ProcessMouseDown; ProcessMouseUp compares its coordinates with the
        /// release to tell a click from a drag.
        /// </summary>
        private RenderControlMouseEventArgs _firstMouseDown;

        /// <summary>
        /// Bar index of the anchor, -1 until placed; OnChartAttached rebuilds it from _firstTime,
        /// so _firstTime is updated wherever FirstPos changes.
        /// </summary>
        [DataMember]
        public int FirstPos = -1;
        [DataMember]
        public DateTime _firstTime;
        [DataMember]
        public double Price;

        private System.Drawing.Color _color = System.Drawing.Color.Gray;
        /// <summary>
        /// Half the side of the marker in pixels; the hit rectangle is 2 * Sizee wide and high.
        /// </summary>
        private int _sizee = 6;

        public Square(ChartViewModel chart) : base(chart)
        {
            folderPath = EmbeddedStringLoader.Lookup(1805350943);
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Size), GroupName = nameof(Strings.Visualization))]
        public int Sizee
        {
            get
            {
                return _sizee;
            }
            set
            {
                _sizee = value;
            }
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Visualization))]
        public System.Windows.Media.Color Color
        {
            get
            {
                return _color.To();
            }
            set
            {
                _color = value.To();
            }
        }

        protected override void OnRender(RenderContext context)
        {
            // While the marker is being placed, nothing is drawn and _marker keeps its previous
            // value.
            if (IsUnderCursor)
                return;

            Rectangle ChartArea = GetChartCoordinates().ChartArea;
            // Reset before the visibility checks so that each early return below leaves the marker
            // with no hit area.
            _marker = Rectangle.Empty;

            int y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false);

            // Markers whose row falls outside the chart area are skipped, and _marker stays empty.
            if (y > ChartArea.Height || y < 0)
                return;

            Color fillColor = _color;

            int x = GetChartCoordinates().GetXByBar(FirstPos, false);

            // An off-screen marker is skipped and has no hit area.
            if (x > GetChartCoordinates().RightBottom.X)
                return;

            if (x < 0)
                return;

            // Hit testing area, this rectangle is bigger, than drawing area for easier moving
            _marker = new Rectangle(x - Sizee, y - Sizee, Sizee * 2, Sizee * 2);

            // drawing rectangle
            Rectangle r = new Rectangle(x - Sizee + 1, y - Sizee + 1, Sizee * 2 - 2, Sizee * 2 - 2);

            // With Sizee 6 at x 100, y 50, _marker is (94, 44, 12, 12) and r is (95, 45, 10, 10),
            // one pixel inside it on every side.
            context.FillRectangle(fillColor, r);

            // A selected marker gets a 2-pixel outline in its own color; a hovered, unselected one
            // gets a thin outline at alpha 100.
            if (Selected)
                context.DrawRectangle(new RenderPen(fillColor, 2), _marker);

            if (MouseOver && !Selected)
                context.DrawRectangle(new RenderPen(System.Drawing.Color.FromArgb(100, fillColor.R, fillColor.G, fillColor.B)), _marker);
        }

        public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
        {
            return HandleDoubleClick(e);
        }

        public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
        {
            // Nothing matches before a successful render or after the marker was skipped as
            // off-screen.
            if (_marker.IsEmpty)
                return false;
            // Hit testing area is bigger, than "drawing rect", this helps to select/move drawing better
            if (e.Y >= _marker.Y - 3 && e.Y <= _marker.Y + _marker.Height + 3)
                if (e.X >= _marker.X - 3 && e.X <= _marker.X + _marker.Width + 3)
                    return true;
            // For _marker (94, 44, 12, 12), X from 91 to 109 and Y from 41 to 59 match, bounds
            // included.
            return false;
        }

        public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
        {
            // Records the current scale so that OnChartAttached can later rescale Price by the
            // ratio of this scale to the new one.
            _lastScale = GetChartParameters().ChartScale;

            if (e.Button == RenderControlMouseButtons.Left)
            {
                if (IsUnderCursor)
                {
                    // A click that lands on a chart panel is not consumed, and the marker stays in
                    // placement mode.
                    if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null)
                        return false;

                    IsUnderCursor = false;

                    // Update object properties
                    Price = GetChartParameters().CurrentPriceBelowMouse;
                    FirstPos = GetChartParameters().CurrentCandle;

                    _firstTime = GetBarTime(FirstPos, false);
                    return true;
                }
            }
            else if (e.Button == RenderControlMouseButtons.Right)
            {
                // A right click is handled only when HandleDoubleClick reports it handled.
                if (HandleDoubleClick(e))
                    return true;
            }
            return false;
        }

        public override StdCursor GetCursor(RenderControlMouseEventArgs e)
        {
            // Hand during placement; SizeAll only while the cursor is over a selected marker's hit
            // area.
            if (IsUnderCursor)
                return StdCursor.Hand;

            if (Selected)
                if (IsDoubleClickHandled(e))
                    return StdCursor.SizeAll;
            return base.GetCursor(e);
        }

        public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
        {
            if (e.Button != RenderControlMouseButtons.Left)
                return false;

            if (IsUnderCursor)
                return true;

            // Every left press outside placement is recorded, even one off the marker, so the
            // release can be compared with it.
            if (IsUnderCursor == false)
                _firstMouseDown = e;
            else
                return true;

            // move selected / unselected
            if (IsDoubleClickHandled(e) && Selected)
            {
                // A press made while a key is held and being processed also sets isCreating for
                // this drag.
                if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                    isCreating = true;

                Pressed = true;
                return true;
            }

            // A press on an unselected marker is consumed without starting a drag; selection
            // changes on release.
            if (IsDoubleClickHandled(e))
                return true;

            // Presses outside the hit area fall through to the base handling.
            return base.ProcessMouseDown(e);
        }

        public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
        {
            // Some tools that extends this class has special objects that needs to know about MouseUp event
            lastCreated?.ProcessMouseUp(e);
            lastCreated = null;

            if (e.Button == RenderControlMouseButtons.Middle)
                return false;

            // A release after a drag reports handled even when it does not toggle selection.
            bool returnValue = Pressed;

            Pressed = false;

            if (e.Button == RenderControlMouseButtons.Left)
            {
                // Detect that the mouse cursor is on the same position - it is click, select/unselect the object
                if (_firstMouseDown != null && _firstMouseDown.X == e.X && _firstMouseDown.Y == e.Y && IsDoubleClickHandled(e))
                {
                    Selected = !Selected;
                    return true;
                }
            }

            return returnValue;
        }

        public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
        {
            bool old = MouseOver;

            MouseOver = IsDoubleClickHandled(e);

            if (Pressed)
            {
                // TryFinishCreation gets the first chance at each drag move; when it returns true
                // the anchor is left unchanged.
                if (TryFinishCreation(e))
                    return true;

                int newFirstPos = GetChartParameters().CurrentCandle;
                double newPrice = GetValueAtMouse(e);

                // The cursor's bar and price may both be adjusted by FindNearestPoint before they
                // become the new anchor.
                FindNearestPoint(ref newPrice, ref newFirstPos);

                Price = newPrice;

                FirstPos = newFirstPos;

                _firstTime = GetBarTime(FirstPos, false);
                return true;
            }
            // Without a drag, the result is whether the hover state changed on this move.
            return old != MouseOver;
        }

        public override void OnChartAttached(ChartViewModel chart)
        {
            base.OnChartAttached(chart);

            if (Panel == null)
            {
                // The bar index is recomputed from the saved bar time instead of reusing the
                // serialized FirstPos.
                FirstPos = GetBarIndex(_firstTime);

                if (_lastScale != GetChartParameters().ChartScale)
                {
                    // Placed at scale 2 and attached at scale 4: percent is 0.5, Price 100 becomes
                    // 50, and _lastScale becomes 4.
                    double percent = (double)_lastScale / (double)GetChartParameters().ChartScale;
                    Price = Price * percent;
                    _lastScale = GetChartParameters().ChartScale;
                }
            }
        }

        public override string ToString()
        {
            return EmbeddedStringLoader.Lookup(1805351155);
        }

        public override double GetHitDistance(Point point)
        {
            // Returns -2 during placement; otherwise the distance to the centre of _marker, for
            // example (100, 50) for (94, 44, 12, 12).
            if (IsUnderCursor)
                return -2;
            return GetDistance(point.X, point.Y, _marker.X + _marker.Width / 2, _marker.Y + _marker.Height / 2);
        }
    }
}
