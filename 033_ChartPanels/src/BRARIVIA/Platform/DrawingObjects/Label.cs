/*
 * Draws a text label inside the chart area and lets the user place, select and drag it. The label
 * is positioned in pixels by Location, and it also keeps Location as fractions of the chart area
 * so that it follows the chart when the area is resized. While IsUnderCursor is set the object is
 * in placement mode: it draws nothing, and a left click fixes its position and adds it to the
 * chart's drawing objects. After that, a press and release on the same pixel toggles selection,
 * and moving the mouse while Pressed drags the label to a snapped bar and price. OnRender stores
 * the drawn text bounds in _rect, and every hit test works from that last rendered rectangle.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Runtime.Serialization;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Platform.DrawingObjects
{
	[DataContract]
	[ChartKind(1)]
	[MarketKind(0)]
	public sealed class Label : DrawingObject
	{
		[DataMember]
		[ChartProperty]
		public Point Location;

		/// <summary>
		/// Location.X as a fraction of the chart area width; for example, a click at x = 300 in a
		/// 1200 px wide area stores 0.25.
		/// </summary>
		[DataMember]
		private double _relativeX;

		[DataMember]
		private double _relativeY;

		private string _text;
		private Rectangle _rect;
		/// <summary>
		/// Mouse-down arguments are kept so that ProcessMouseUp can tell a click on the same pixel
		/// from a drag.
		/// </summary>
		private RenderControlMouseEventArgs _e;
		/// <summary>
		/// Chart area size at the last repositioning, compared on every render to detect a resize.
		/// </summary>
		private int _lastWidth;
		private int _lastHeight;

		private double _textSize = 9;
		private Color _color = System.Drawing.Color.FromArgb(144, 26, 127, 244);

		public Label(ChartViewModel chart) : base(chart)
		{
			folderPath = EmbeddedStringLoader.Lookup(1805352061);

			// These are zero when chart coordinates are not yet available, so the first render
			// with stored fractions will see a size change and reposition the label.
			_lastWidth = GetChartCoordinates() == null ? 0 : GetChartCoordinates().ChartArea.Width;
			_lastHeight = GetChartCoordinates() == null ? 0 : GetChartCoordinates().ChartArea.Height;
		}

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextLabel), GroupName = nameof(Strings.Settings))]
		[ChartProperty]
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextSize), GroupName = nameof(Strings.Visualization))]
		public double TextSize
		{
			get { return _textSize; }
			set { _textSize = value; }
		}

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Visualization))]
		public System.Windows.Media.Color Color
		{
			get { return _color.To(); }
			set { _color = value.To(); }
		}

		protected override void OnRender(RenderContext context)
		{
			// Location is rebuilt from the fractions only when both are nonzero and the area size
			// has changed; for example, fractions 0.25 and 0.5 in an area resized to 800x400 give
			// Location (200, 200).
			if (_relativeX != 0 && _relativeY != 0)
			{
				var rect = GetChartCoordinates().ChartArea;
				if (_lastWidth != rect.Width || _lastHeight != rect.Height)
				{
					rect = GetChartCoordinates().ChartArea;
					Location = new Point((int) (rect.Width * _relativeX), (int) (rect.Height * _relativeY));
					_lastWidth = rect.Width;
					_lastHeight = GetChartCoordinates().ChartArea.Height;
				}
			}

			// In placement mode nothing is drawn.
			if (IsUnderCursor)
				return;

			var color = _color;
			if (Panel == null)
			{
				var locationY = Location.Y;
				//сначала проверки, не входит ли в видимую область
				if (locationY > GetChartCoordinates().ChartArea.Height || locationY < 0)
					return;

				var locationX = Location.X;

				if (_text != string.Empty)
				{
					var font = new RenderFont(GetChartParameters().Settings.Axisfont.FontFamily, (float) TextSize);
					var textsz = context.MeasureString(_text, font);
					var height = textsz.Height + 3;
					var width = textsz.Width + 3;
					if (locationX > GetChartCoordinates().ChartArea.Width)
						return;
					if (locationX < 0)
						return;
					// The text box is centred on Location and then clamped into the area; with a
					// box width of 60 and Location.X 1190 in a 1200 px area, min(1160, 1140) gives
					// 1140, and with Location.X 10, max(-20, 0) gives 0.
					var rectX = Math.Min(locationX - width / 2, GetChartCoordinates().ChartArea.Width - width);
					rectX = Math.Max(rectX, 0);
					var rectY = Math.Min(locationY - height / 2, GetChartCoordinates().ChartArea.Height - height);
					rectY = Math.Max(rectY, 0);
					_rect = new Rectangle(rectX, rectY, width, height);
					context.DrawString(_text, font, color, _rect);

					// A selected label gets a 2 px border, and a hovered label that is not
					// selected gets a fainter one with alpha 100.
					if (Selected)
						context.DrawRectangle(new RenderPen(color, 2), _rect);

					if (MouseOver && !Selected)
						context.DrawRectangle(new RenderPen(System.Drawing.Color.FromArgb(100, color.R, color.G, color.B)), _rect);
				}
			}
		}

		public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
		{
			return HandleDoubleClick(e);
		}

		public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
		{
			// The hit region is _rect widened by 3 px on each side, with its edges included.
			if (e.Y >= _rect.Y - 3 && e.Y <= _rect.Y + _rect.Height + 3 && e.X >= _rect.X - 3 && e.X <= _rect.X + _rect.Width + 3)
				return true;

			return false;
		}

		public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
		{
			_lastScale = GetChartParameters().ChartScale;
			if (e.Button == RenderControlMouseButtons.Left)
			{
				if (IsUnderCursor)
				{
					//если под мышкой другой цено-временной объект, то невозможно создать
					if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null)
						return false;

					IsUnderCursor = false;
					Location = e.Location;

					// The fractions are taken from the click point so that later resizes can
					// rescale Location.
					_relativeX = (double) Location.X / (double) GetChartCoordinates().ChartArea.Width;
					_relativeY = (double) Location.Y / (double) GetChartCoordinates().ChartArea.Height;

					AddToDrawingObjects();

					return true;
				}
			}
			else if (e.Button == RenderControlMouseButtons.Right && HandleDoubleClick(e))
				return true;

			return false;
		}

		public override StdCursor GetCursor(RenderControlMouseEventArgs e)
		{
			if (IsUnderCursor)
				return StdCursor.ArrowCursor;

			if (Selected && IsDoubleClickHandled(e))
				return StdCursor.CrossCursor;

			return base.GetCursor(e);
		}

		public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
		{
			if (e.Button != RenderControlMouseButtons.Left)
				return false;

			if (IsUnderCursor)
				return true;

			if (!IsUnderCursor)
				_e = e;
			else
				return true;

			// A hit on a selected label starts a drag by setting Pressed, and isCreating is set
			// when a key is pressed and being processed; a hit on a label that is not selected is
			// consumed without starting a drag.
			if (IsDoubleClickHandled(e))
			{
				if (Selected)
				{
					// если цено-временной под мышкой, то возможно двинуть
					if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
						isCreating = true;

					Pressed = true;

					return true;
				}

				if (IsDoubleClickHandled(e))
					return true;
			}

			return base.ProcessMouseDown(e);
		}

		public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
		{
			// The pending lastCreated object receives the mouse-up and is cleared before any early
			// return.
			lastCreated?.ProcessMouseUp(e);
			lastCreated = null;

			if (e.Button == RenderControlMouseButtons.Middle)
				return false;

			// Pressed is cleared on every left or right release, and the method returns whether a
			// drag was in progress, unless the release toggles selection.
			var pressed = Pressed;
			Pressed = false;

			if (e.Button == RenderControlMouseButtons.Left)
			{
				// The release counts as a click only at the exact pixel of the stored mouse-down.
				if (_e != null && _e.X == e.X && _e.Y == e.Y && IsDoubleClickHandled(e))
				{
					Selected = !Selected;

					return true;
				}
			}

			return pressed;
		}

		public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
		{
			var prev = MouseOver;
			// MouseOver is refreshed on every move, and the method reports whether the hover state
			// changed.
			MouseOver = IsDoubleClickHandled(e);

			if (Pressed)
			{
				if (TryFinishCreation(e))
					return true;

				var firstPos = GetChartParameters().CurrentCandle;
				var price = GetValueAtMouse(e);
				// The mouse position is snapped to a bar and price, converted back to pixels, and
				// accepted only inside the chart area; outside positions keep the old Location,
				// but the move is still consumed.
				FindNearestPoint(ref price, ref firstPos);

				var x = GetChartCoordinates().GetXByBar(firstPos, false);
				var y = GetChartCoordinates().GetYByValue(price, false);
				if (x >= 0 && x <= GetChartCoordinates().ChartArea.Width && y >= 0 && y <= GetChartCoordinates().ChartArea.Height)
				{
					Location = new Point(x, y);
					_relativeX = (double) Location.X / GetChartCoordinates().ChartArea.Width;
					_relativeY = (double) Location.Y / GetChartCoordinates().ChartArea.Height;
				}

				return true;
			}

			return prev != MouseOver;
		}

		public override string ToString()
		{
			return EmbeddedStringLoader.Lookup(1805352016);
		}

		public override double GetHitDistance(Point point)
		{
			// In placement mode the distance is -2; otherwise it is measured to the centre of the
			// last drawn rectangle.
			if (IsUnderCursor)
				return -2;

			var x = point.X;
			var y = point.Y;
			return GetDistance(x, y, _rect.X + _rect.Width / 2, _rect.Y + _rect.Height / 2);
		}
	}
}
