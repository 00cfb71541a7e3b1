/*
 * Marks a price at a bar with a short horizontal tick that ends at the bar's x position, and draws
 * the formatted price to the tick's left. The mark is stored as a bar index, that bar's time and a
 * price. On attach, the index is rebuilt from the time and the price is rescaled if the chart
 * scale has changed since it was recorded. A placement click takes the price under the mouse and
 * the candle before the current one, and a drag moves the mark to a snapped bar and price. Hit
 * testing uses _rect, the handle rectangle at the tick's right end, which is set during the last
 * render.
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
using BarsType = SyveFen.BarsType;

namespace BRARIVIA.Platform.DrawingObjects
{
	[DataContract]
	[ChartKind(1)]
	[MarketKind(0)]
	public sealed class LeftPriceMetka : DrawingObject
	{
		/// <summary>
		/// Handle rectangle from GetHandleRect at the tick's end; it serves as the hit region for
		/// selection, the cursor and the hit distance.
		/// </summary>
		private Rectangle _rect;
		private RenderControlMouseEventArgs _e;

		[DataMember]
		public int FirstPos = -1;

		[DataMember]
		public DateTime _firstTime;

		[DataMember]
		public double Price;

		private Color _color = System.Drawing.Color.FromArgb(144, 26, 127, 244);
		private double _textSize = 9;

		public LeftPriceMetka(ChartViewModel chart) : base(chart)
		{
			folderPath = EmbeddedStringLoader.Lookup(1805352028);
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
			if (IsUnderCursor)
				return;

			var color = _color;
			if (Panel == null)
			{
				var price = FormatPrice(Price);
				//рисовать
				var pen = new RenderPen(color);
				var y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false);
				// The tick ends one pixel left of the bar's x position; for Line bars it moves a
				// further half bar width to the left.
				var x = GetChartCoordinates().GetXByBar(FirstPos, false) - 1;
				if (GetChartParameters().BarsType == BarsType.Line)
					x -= (int) GetChartParameters().BarsWidth / 2;

				if (y > GetChartCoordinates().ChartArea.Height || y < 0)
					return;
				// The tick length equals the bar width with a floor of 5 px, so a BarsWidth of 3
				// gives 5.
				var size = (int) GetChartParameters().BarsWidth;
				if (size < 5)
					size = 5;

				var font = new RenderFont(GetChartParameters().Settings.Axisfont.FontFamily, (float) TextSize);
				var textsz = context.MeasureString(price, font);
				var height = textsz.Height + 3;
				var width = textsz.Width + 3;
				// Drawing is skipped when the text's left edge, x - size - width, lies past the
				// right-bottom corner.
				if (x - size - width > GetChartCoordinates().RightBottom.X)
					return;

				if (x < 0)
					return;
				context.DrawLine(pen, x - size, y, x, y);
				_rect = GetHandleRect(x, y);
				// The text box ends where the tick starts, at x - size, and is centred vertically
				// on y.
				var rect = new Rectangle(x - size - width, y - height / 2, width, height);
				context.DrawString(price, font, color, rect);

				if (Selected)
					context.DrawRectangle(new RenderPen(color, 2), _rect);

				// The selection marker is drawn on hover or when selected.
				if (MouseOver || Selected)
					RenderSelectionMarker(context, _rect);
			}
		}

		public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
		{
			return HandleDoubleClick(e);
		}

		public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
		{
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
					Price = GetChartParameters().CurrentPriceBelowMouse;
					// The mark is placed on the candle before the current one, and that bar's time
					// is recorded for later attaches.
					FirstPos = GetChartParameters().CurrentCandle - 1;
					_firstTime = GetBarTime(FirstPos, false);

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
			lastCreated?.ProcessMouseUp(e);
			lastCreated = null;

			if (e.Button == RenderControlMouseButtons.Middle)
				return false;

			var pressed = Pressed;
			Pressed = false;

			if (e.Button == RenderControlMouseButtons.Left)
			{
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
			MouseOver = IsDoubleClickHandled(e);

			if (Pressed)
			{
				if (TryFinishCreation(e))
					return true;

				var firstPos = GetChartParameters().CurrentCandle;
				var price = GetValueAtMouse(e);
				FindNearestPoint(ref price, ref firstPos);

				// Dragging writes the snapped price and bar directly and refreshes the stored bar
				// time.
				Price = price;

				FirstPos = firstPos;
				_firstTime = GetBarTime(FirstPos, false);

				return true;
			}

			return prev != MouseOver;
		}

		public override void OnChartAttached(ChartViewModel chart)
		{
			base.OnChartAttached(chart);
			if (Panel == null)
			{
				// The index is rebuilt from the stored time, so the mark stays on the same bar
				// when the loaded bar set differs.
				FirstPos = GetBarIndex(_firstTime);
				if (_lastScale != GetChartParameters().ChartScale)
				{
					// The price is multiplied by old scale / new scale; for example, moving from
					// scale 2 to 4 gives div 0.5, and a price of 100 becomes 50.
					var div = (double) _lastScale / GetChartParameters().ChartScale;
					Price *= div;
					_lastScale = GetChartParameters().ChartScale;
				}
			}
		}

		public override string ToString()
		{
			return EmbeddedStringLoader.Lookup(1805351991);
		}

		public override double GetHitDistance(Point point)
		{
			// In placement mode the distance is -2; otherwise it is measured to the centre of the
			// handle rectangle.
			if (IsUnderCursor)
				return -2;

			var x = point.X;
			var y = point.Y;
			return GetDistance(x, y, _rect.X + _rect.Width / 2, _rect.Y + _rect.Height / 2);
		}
	}
}
