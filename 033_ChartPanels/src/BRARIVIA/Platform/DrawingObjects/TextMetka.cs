/*
 * Draws a text label anchored to a bar and a price, using the chart's axis font family at
 * TextSize, and lets the user place it, select it and drag it. While IsUnderCursor is set, nothing
 * is drawn, and a left click fixes Price, FirstPos and _firstTime and then calls
 * AddToDrawingObjects. OnRender measures the text to build _marker, which serves both as the box
 * the text is drawn into and as the hit area read by IsDoubleClickHandled, GetCursor, the mouse
 * handlers and GetHitDistance. A left press on a selected label sets Pressed, later moves
 * re-anchor it to the nearest point, and a release at the press position toggles Selected.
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
    public sealed class TextMetka : DrawingObject
    {
        /// <summary>
        /// Text box from the last render, starting as (0, 0, 0, 0); OnRender replaces it only when
        /// Text is non-empty and the label's row lies inside the chart area.
        /// </summary>
        private Rectangle _marker = new Rectangle();
        /// <summary>
        /// Press event stored by ProcessMouseDown and compared with the release in ProcessMouseUp.
        /// </summary>
        private RenderControlMouseEventArgs _firstMouseDown;

        /// <summary>
        /// Anchor bar index, -1 until placed, rebuilt from _firstTime in OnChartAttached.
        /// </summary>
        [DataMember]
        public int FirstPos = -1;
        [DataMember]
        public DateTime _firstTime;
        /// <summary>
        /// Anchor price, mapped to a row in OnRender and rescaled in OnChartAttached.
        /// </summary>
        [DataMember]
        public double Price;


        /// <summary>
        /// Default text color, with alpha 144.
        /// </summary>
        private System.Drawing.Color _color = System.Drawing.Color.FromArgb(144, 26, 127, 244);
        /// <summary>
        /// Font size passed to RenderFont as a float.
        /// </summary>
        private double _textSize = 9;
        /// <summary>
        /// Label text; when it is null or empty, OnRender draws nothing and _marker keeps its
        /// previous value.
        /// </summary>
        private string _Text;


        public TextMetka(ChartViewModel chart) : base(chart)
        {
            folderPath = EmbeddedStringLoader.Lookup(1805351164);
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextLabel), GroupName = nameof(Strings.Settings))]
        [ChartProperty]
        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
            }
        }

        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextSize), GroupName = nameof(Strings.Visualization))]
        public double TextSize
        {
            get
            {
                return _textSize;
            }
            set
            {
                _textSize = value;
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
            if (IsUnderCursor)
                return;

            Rectangle ChartArea = GetChartCoordinates().ChartArea;
            Color textColor = _color;
            int y = 0;
            // Only labels with no Panel are drawn.
            if (Panel == null)
            {
                y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false);

                if (y > ChartArea.Height || y < 0)
                    return;

                int x = GetChartCoordinates().GetXByBar(FirstPos, false);

                RenderFont font = null;
                if (!string.IsNullOrEmpty(Text))
                {
                    // A new font is built on each render from the axis font family and TextSize.
                    font = new RenderFont(GetChartParameters().Settings.Axisfont.FontFamily, (float)TextSize);

                    Size textSize = context.MeasureString(Text, font);

                    // Three pixels of padding: measured text of 40 by 12 at x 200, y 100 gives
                    // width 43, height 15 and _marker (179, 93, 43, 15), centred with integer
                    // halves.
                    int width = textSize.Width + 3;
                    int height = textSize.Height + 3;

                    _marker = new Rectangle(x - width / 2, y - height / 2, width, height);

                    // A box that runs past the right edge is narrowed: with RightBottom.X 210, the
                    // box above becomes 31 wide.
                    if (_marker.X + _marker.Width > GetChartCoordinates().RightBottom.X)
                    {
                        _marker.Width = GetChartCoordinates().RightBottom.X - _marker.X;
                    }
                    // A label lying wholly left of the chart, or starting right of its right edge,
                    // is not drawn, though _marker keeps the new box.
                    if (_marker.X + _marker.Width < 0 || _marker.Width < 0)
                        return;

                    context.DrawString(Text, font, textColor, _marker);

                    // A selected label gets a 2-pixel outline in the text color; a hovered,
                    // unselected one gets a thin outline at alpha 100.
                    if (Selected)
                        context.DrawRectangle(new RenderPen(textColor, 2), _marker);

                    if (MouseOver && !Selected)
                        context.DrawRectangle(new RenderPen(System.Drawing.Color.FromArgb(100, textColor.R, textColor.G, textColor.B)), _marker);
                }
            }
        }

        public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
        {
            return HandleDoubleClick(e);
        }

        public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
        {
            // Hit testing area is bigger, than "drawing rect", this helps to select/move drawing better
            if (e.Y >= _marker.Y - 3 && e.Y <= _marker.Y + _marker.Height + 3)
                if (e.X >= _marker.X - 3 && e.X <= _marker.X + _marker.Width + 3)
                    return true;
            // For _marker (179, 93, 43, 15), X from 176 to 225 and Y from 90 to 111 match, bounds
            // included.
            return false;
        }

        public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
        {
            // Records the scale at click time so OnChartAttached can rescale Price if the scale
            // changes.
            _lastScale = GetChartParameters().ChartScale;

            if (e.Button == RenderControlMouseButtons.Left)
            {
                if (IsUnderCursor)
                {
                    // A click on a chart panel is not consumed, and placement continues.
                    if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null)
                        return false;

                    IsUnderCursor = false;

                    // Update object properties
                    Price = GetChartParameters().CurrentPriceBelowMouse;
                    FirstPos = GetChartParameters().CurrentCandle;

                    _firstTime = GetBarTime(FirstPos, false);
                    // The label is registered only after its anchor fields are set.
                    AddToDrawingObjects();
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
            // Hand during placement; SizeAll only over a selected label's hit area.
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

            // Each left press outside placement is recorded for the click test on release.
            if (IsUnderCursor == false)
                _firstMouseDown = e;
            else
                return true;

            // move selected / unselected
            if (IsDoubleClickHandled(e) && Selected)
            {
                if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
                    isCreating = true;

                Pressed = true;
                return true;
            }

            // A press on an unselected label is consumed without starting a drag.
            if (IsDoubleClickHandled(e))
                return true;

            return base.ProcessMouseDown(e);
        }

        public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
        {
            // Some tools that extends this class has special objects that needs to know about MouseUp event
            lastCreated?.ProcessMouseUp(e);
            // Cleared after forwarding, so a stored object receives only one release.
            lastCreated = null;

            if (e.Button == RenderControlMouseButtons.Middle)
                return false;

            // A release after a drag reports handled even when selection does not toggle.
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
                // When TryFinishCreation handles the move, the anchor stays where it is.
                if (TryFinishCreation(e))
                    return true;

                int newFirstPos = GetChartParameters().CurrentCandle;
                double newPrice = GetValueAtMouse(e);

                // Cursor bar and price may be adjusted by FindNearestPoint before becoming the
                // anchor.
                FindNearestPoint(ref newPrice, ref newFirstPos);

                Price = newPrice;

                FirstPos = newFirstPos;

                // _firstTime tracks FirstPos so the label keeps its bar across re-attachment.
                _firstTime = GetBarTime(FirstPos, false);
                return true;
            }
            // Without a drag, the result is whether the hover state changed.
            return old != MouseOver;
        }

        public override void OnChartAttached(ChartViewModel chart)
        {
            base.OnChartAttached(chart);

            if (Panel == null)
            {
                // The bar index is recomputed from the saved bar time on attach.
                FirstPos = GetBarIndex(_firstTime);

                if (_lastScale != GetChartParameters().ChartScale)
                {
                    // A label placed at scale 3 and attached at scale 6 has Price 90 rescaled to
                    // 45.
                    double percent = (double)_lastScale / (double)GetChartParameters().ChartScale;
                    Price = Price * percent;
                    _lastScale = GetChartParameters().ChartScale;
                }
            }
        }

        public override string ToString()
        {
            return EmbeddedStringLoader.Lookup(1805351117);
        }

        public override double GetHitDistance(Point point)
        {
            // Returns -2 during placement; otherwise the distance from point to the centre of
            // _marker.
            if (IsUnderCursor)
                return -2;
            return GetDistance(point.X, point.Y, _marker.X + _marker.Width / 2, _marker.Y + _marker.Height / 2);
        }
    }
}
